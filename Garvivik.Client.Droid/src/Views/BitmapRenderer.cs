/*
 * Draws a bitmap stretched to fill a target rectangle, optionally with a blurred drop shadow and
 * at half opacity. The constructor puts everything into one Paint whose BitmapShader has a matrix
 * that scales the bitmap to the rectangle's size and moves it to the rectangle's corner. Render
 * then only fills the rectangle with that paint. AddShadow returns a new bitmap in which a
 * blurred, offset silhouette is composited under the original.
 */
using System;
using Android.Graphics;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views
{
    public class BitmapRenderer : IRenderer
    {
        private readonly Paint _shaderPaint;

        private AdornerRect Position { get; }

        public BitmapRenderer([NotNull] Bitmap bitmap, AdornerRect position, bool hasShadow = false,
            bool translucent = false)
        {
            Position = position;
            var drawBitmap = bitmap;
            if (hasShadow)
            {
                // The blur radius is 2 dip converted to pixels. The target size passed in is the
                // bitmap's own size, so the shadowed bitmap keeps the original dimensions.
                var shadow = (int) ViewHelper.DipToPixels(2);
                drawBitmap = AddShadow(drawBitmap, drawBitmap.Width, drawBitmap.Height,
                    KnownColors.Black.ToAndroidColor(), shadow, 1, 1);
            }

            _shaderPaint = new Paint();

            // Clamp repeats the edge pixels of the bitmap if the shader is sampled outside the
            // bitmap's bounds.
            var shader = new BitmapShader(drawBitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp);
            shader.SetLocalMatrix(GetMatrix());

            _shaderPaint.SetShader(shader);
            if (translucent)
            {
                // 255 * 0.5 is 127.5, which rounds to 128 under the default rounding.
                _shaderPaint.Alpha = (int) Math.Round(255 * 0.5);
            }

            Matrix GetMatrix()
            {
                var matrix = new Matrix();
                // A zero-width or zero-height bitmap returns the identity matrix, which avoids
                // dividing by zero in the scale below.
                if (drawBitmap.Width == 0 || drawBitmap.Height == 0) return matrix;

                var rectSize = Position.Size;
                // The scale maps bitmap pixels onto the rectangle. For example, a 48×48 bitmap in
                // a 96×24 rectangle scales by 2 horizontally and 0.5 vertically. The translate is
                // applied after the scale, so it is in canvas pixels and is not scaled.
                matrix.PreScale((float) rectSize.Width / drawBitmap.Width, (float) rectSize.Height / drawBitmap.Height);

                var rectLocation = new AdornerLocation(Position.Left, Position.Top);
                matrix.PostTranslate(rectLocation.X, rectLocation.Y);

                return matrix;
            }
        }

        public void Render(Canvas canvas)
        {
            canvas.DrawRect(Position.Left, Position.Top, Position.Right, Position.Bottom, _shaderPaint);
        }

        public Bitmap AddShadow(Bitmap bm, int dstWidth, int dstHeight, Android.Graphics.Color color, int size, float dx, float dy)
        {
            // Alpha8 stores only coverage. The mask holds the shadow's shape, and the color is
            // applied later through the paint.
            var mask = Bitmap.CreateBitmap(dstWidth, dstHeight, Bitmap.Config.Alpha8);

            var scaleToFit = new Matrix();
            var src = new RectF(0, 0, bm.Width, bm.Height);
            // The destination is shrunk by dx and dy so the copy offset by (dx, dy) still fits
            // inside the output bitmap.
            var dst = new RectF(0, 0, dstWidth - dx, dstHeight - dy);
            scaleToFit.SetRectToRect(src, dst, Matrix.ScaleToFit.Center);

            var dropShadow = new Matrix(scaleToFit);
            dropShadow.PostTranslate(dx, dy);

            var maskCanvas = new Canvas(mask);
            var paint = new Paint(PaintFlags.AntiAlias);
            maskCanvas.DrawBitmap(bm, scaleToFit, paint);

            // SrcOut keeps the offset copy only where the unshifted copy drawn above has no alpha.
            // The mask ends up as the part of the silhouette that sticks out past the original
            // along the offset edges.
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcOut));
            maskCanvas.DrawBitmap(bm, dropShadow, paint);

            var blurFilter = new BlurMaskFilter(size, BlurMaskFilter.Blur.Normal);
            paint.Reset();
            paint.AntiAlias = true;
            paint.Color = color;
            paint.SetMaskFilter(blurFilter);
            paint.FilterBitmap = true;

            var ret = Bitmap.CreateBitmap(dstWidth, dstHeight, Bitmap.Config.Argb8888);
            var retCanvas = new Canvas(ret);
            // The mask is drawn through the blur filter in the shadow color, then the scaled
            // original is drawn on top. The mask is recycled once it has been copied into the
            // result.
            retCanvas.DrawBitmap(mask, 0, 0, paint);
            retCanvas.DrawBitmap(bm, scaleToFit, null);
            mask.Recycle();

            return ret;
        }
    }
}
