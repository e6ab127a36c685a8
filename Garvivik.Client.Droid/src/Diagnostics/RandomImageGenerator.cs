/*
 * Builds an ARGB bitmap filled with a repeating run of 29 random colours in row order, then forces
 * a garbage collection before returning it.
 */
using System;
using Android.Graphics;
using Garvivik.Shared;
using Color = Garvivik.Shared.Media.Color;

namespace Garvivik.Client.Droid.Diagnostics
{
    public class RandomImageGenerator
    {
        public static Bitmap Generate(int width, int height)
        {
            var pixels = new int[width * height];
            var palette = new int[29];
            var rgb = new byte[3];
            for (var i = 0; i < palette.Length; i++)
            {
                RandomUtil.Random.NextBytes(rgb);
                palette[i] = Color.FromRgb(rgb[0], rgb[1], rgb[2]).ToInt32();
            }

            var offset = 0;
            while (offset < pixels.Length)
            {
                // The palette is tiled across the pixel array; e.g. a 10 by 3 image has 30 pixels,
                // so one full copy of 29 entries and then a final copy of 1.
                var length = Math.Min(palette.Length, pixels.Length - offset);
                Array.Copy(palette, 0, pixels, offset, length);
                offset += length;
            }

            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            bitmap.SetPixels(pixels, 0, width, 0, 0, width, height);

            // 大きな配列を早めに解放する
            pixels = null;
            rgb = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            return bitmap;
        }
    }
}
