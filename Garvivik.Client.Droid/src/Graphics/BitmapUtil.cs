/*
 * Creates a 1x1 ARGB bitmap filled with a single color, for use wherever a bitmap is required but
 * only a solid color is wanted.
 */
using Android.Graphics;

namespace Garvivik.Client.Droid.Graphics
{
    public class BitmapUtil
    {
        /// <summary>
        /// 指定された色のビットマップを返却する
        /// </summary>
        public static Bitmap BitmapWithColor(Color color)
        {
            // 1 x 1ドットのビットマップを作成
            var bitmap = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);

            // 指定した色で、塗りつぶす
            bitmap.SetPixel(0, 0, color);

            return bitmap;
        }
    }
}
