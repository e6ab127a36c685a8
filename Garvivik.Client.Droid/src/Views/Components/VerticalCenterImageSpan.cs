/*
 * An image span that centres its drawable on the vertical middle of the surrounding text instead
 * of setting it on the baseline. It widens the line's metrics when the image is taller than the
 * font. An optional callback sees the font metrics and the drawable before each measurement. The
 * drawable is read from the base span through a weak cache.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Garvivik.Client.Droid.Views.Components
{
    public class VerticalCenterImageSpan : ImageSpan
    {
        private readonly Action<Paint.FontMetricsInt, Drawable>? _onBeforeGetSize;
        private WeakReference<Drawable>? _drawableCache;

        public VerticalCenterImageSpan(Drawable drawable, Action<Paint.FontMetricsInt, Drawable>? onBeforeGetSize = null) : base(drawable)
        {
            _onBeforeGetSize = onBeforeGetSize;
        }

        public override int GetSize(Paint paint, ICharSequence? text, int start, int end, Paint.FontMetricsInt? fm)
        {
            var drawable = GetDrawable();
            var metrics = paint.GetFontMetricsInt();
            // Runs before the bounds are read, so bounds set by the callback are what gets
            // measured and drawn.
            _onBeforeGetSize?.Invoke(metrics, drawable);

            if (fm != null)
            {
                var fontHeight = metrics.Descent - metrics.Ascent;
                var imageHeight = drawable.Bounds.Bottom - drawable.Bounds.Top;

                // Ascent -40 and descent 10 give a font height of 50 and a centre of -15; a
                // 60-pixel image then sets ascent and top to -45, and bottom and descent to 15.
                var centerY = metrics.Ascent + fontHeight / 2;

                fm.Ascent = centerY - imageHeight / 2;
                fm.Top = fm.Ascent;
                fm.Bottom = centerY + imageHeight / 2;
                fm.Descent = fm.Bottom;
            }

            // Bounds.Right is the width when the bounds start at 0.
            return drawable.Bounds.Right;
        }

        public override void Draw(Canvas? canvas, ICharSequence? text, int start, int end, float x, int top, int y, int bottom, Paint? paint)
        {
            var drawable = GetDrawable();
            canvas!.Save();

            var fm = paint!.GetFontMetricsInt();

            var fontHeight = fm.Descent - fm.Ascent;
            var imageHeight = drawable.Bounds.Bottom - drawable.Bounds.Top;
            // The centre is measured from the baseline y: with y 100, descent 10 and font height
            // 50 it is 85, so a 60-pixel image is drawn from 55.
            var centerY = y + fm.Descent - fontHeight / 2;
            var positionY = centerY - imageHeight / 2;

            canvas.Translate(x, positionY);
            drawable.Draw(canvas);
            canvas.Restore();
        }

        private Drawable GetDrawable()
        {
            if (_drawableCache is not null)
            {
                if (_drawableCache.TryGetTarget(out var drawable))
                {
                    return drawable;
                }
            }

            var drawableFromBase = Drawable;

            if (_drawableCache is null)
            {
                // Held weakly, so a collected drawable is simply read again from the base
                // property.
                _drawableCache = new WeakReference<Drawable>(drawableFromBase);
            }
            else
            {
                _drawableCache.SetTarget(drawableFromBase);
            }

            return drawableFromBase;
        }
    }
}
