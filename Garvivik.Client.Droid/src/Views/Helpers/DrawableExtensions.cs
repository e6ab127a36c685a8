/*
 * Makes an independent, mutable copy of a drawable, and renders a drawable into an ARGB_8888
 * bitmap sized by the caller or by the drawable's intrinsic size.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Garvivik.Client.Droid.Views.Helpers 
{
    public static class DrawableExtensions
    {
        /// <summary>
        /// Cloneメソッドが親フラグメントで多重に呼ばれると、毎回非同期でStateが取り直され落ちるため、明示版
        /// also https://stackoverflow.com/a/39327146
        /// </summary>
        public static Drawable Clone(this Drawable original)
        {
            // NewDrawable builds a fresh instance from the shared constant state, and Mutate
            // detaches it, so later tint or alpha changes stay off other drawables that share that
            // state.
            return original.GetConstantState().NewDrawable().Mutate();
        }
        
        public static Bitmap ToBitmap(this Drawable drawable, Size size = null)
        {
            size ??= new Size(drawable.IntrinsicWidth, drawable.IntrinsicHeight);
            var bitmap = Bitmap.CreateBitmap(size.Width, size.Height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            // The bounds cover the whole canvas, so a 48x48 drawable asked for at 96x96 is drawn
            // scaled up to fill it.
            drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            drawable.Draw(canvas);
            return bitmap;
        }
    }
}
