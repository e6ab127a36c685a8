/*
 * An ImageSpan that draws the span's text centered inside a rounded badge, which is itself
 * centered on the line's text height. GetSize and Draw both measure with GetBadgeSize, so the
 * reserved width matches what is drawn. When font metrics are passed in, GetSize also rewrites
 * them so the line is tall enough for the badge. The badge is tinted with the paint's color, and
 * the text is drawn with a copied paint that uses _textSize and _numberColor, so the caller's
 * paint is left unchanged.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Style;
using Android.Util;
using Garvivik.Client.Droid.Views.Helpers;
using System;

namespace Garvivik.Client.Droid.Views.Components
{
    public class NumericBadgeSpan : ImageSpan
    {
        private readonly float _radius;
        private readonly int _textSize;
        private readonly Color _numberColor;

        /// <summary>
        /// Horizontal space added on each side of the text inside the badge.
        /// </summary>
        private readonly int _padding = (int)ViewHelper.DipToPixels(3);
        /// <summary>
        /// Gap in front of the badge; GetSize adds it to the width and Draw shifts right by it.
        /// </summary>
        private readonly int _leading = (int)ViewHelper.SpToPixels(4);

        /// <summary>
        /// Held weakly so the span does not keep the drawable alive.
        /// </summary>
        private WeakReference<Drawable>? _drawableCache; // 使い回しは不可

        /// <summary>
        /// The base gets a white rounded rectangle of the given radius; Draw replaces its color
        /// with a tint.
        /// </summary>
        public NumericBadgeSpan(float radius, int textSize, Color numberColor) : base(ThemeHelper.CreateRoundRectDrawable(radius, Color.White))
        {
            _radius = radius;
            _textSize = textSize;
            _numberColor = numberColor;
        }

        public override int GetSize(Paint paint, Java.Lang.ICharSequence? text, int start, int end, Paint.FontMetricsInt? fm)
        {
            var metrics = paint.GetFontMetricsInt();

            var badgeSize = GetBadgeSize(text, start, end, paint);

            if (fm != null)
            {
                // The center is ascent plus half the height, relative to the baseline. With ascent
                // -20 and descent 5, height is 25 and the center is -8, so a 20 px badge gives
                // ascent -18 and descent 2.
                var height = metrics.Descent - metrics.Ascent;
                var baseline = metrics.Ascent + height / 2;

                fm.Ascent = baseline - badgeSize.Height / 2;
                fm.Top = fm.Ascent;

                fm.Bottom = baseline + badgeSize.Height / 2;
                fm.Descent = fm.Bottom;
            }

            return badgeSize.Width + _leading;
        }

        public override void Draw(Canvas canvas, Java.Lang.ICharSequence? text, int start, int end, float x, int top, int y, int bottom, Paint paint)
        {
            var drawable = GetDrawable();

            // 通常はリソースからの読み込みで問題ないが、後に色を変えることを考慮してinstanceをnewしている

            var badgeSize = GetBadgeSize(text, start, end, paint);

            // Baselineを中心に
            var metrics = paint.GetFontMetricsInt();
            var height = metrics.Descent - metrics.Ascent;
            // y is the baseline, so y + descent - height/2 is the center of the text box; with y
            // 100, descent 5 and height 25 it is 93.
            var baseline = y + metrics.Descent - height / 2;

            var drawableTop = baseline - badgeSize.Height / 2;

            canvas.Save();
            canvas.Translate(x + _leading, drawableTop);

            // Bounds start at 0,0 because the canvas is already translated to the badge's top
            // left.
            drawable.SetBounds(0, 0, badgeSize.Width, badgeSize.Height);
            drawable.SetTint((int)paint.Color);
            drawable.SetColorFilter(paint.ColorFilter);
            drawable.Draw(canvas);

            if (text != null)
            {
                var textPaint = GetTextPaint(paint);

                // V Align Middle
                var rect = new Rect();
                // Below API 29 Paint only measures a String range; API 29 and later accept the
                // CharSequence directly.
                if ((int)Build.VERSION.SdkInt < 29)
                {
                    textPaint.GetTextBounds(text.ToString(), start, end, rect);
                }
                else
                {
                    textPaint.GetTextBounds(text, start, end, rect);
                }

                // Align.Center places the text's middle at x. Subtracting the glyph bounds' center
                // from the badge center puts the glyph box in the middle: a 20 px badge with a
                // rect center of -7 draws at baseline 17.
                canvas.DrawText(text, start, end, drawable.Bounds.ExactCenterX(), drawable.Bounds.ExactCenterY() - rect.ExactCenterY(), textPaint);
            }

            canvas.Restore();
        }

        /// <summary>
        /// A fresh copy on each call, so the settings never leak into the caller's paint.
        /// </summary>
        private Paint GetTextPaint(Paint paint) => new Paint(paint)
        {
            TextAlign = Paint.Align.Center,
            TextSize = _textSize,
            Color = _numberColor
        };

        private Size GetBadgeSize(Java.Lang.ICharSequence? text, int start, int end, Paint paint)
        {
            var textPaint = GetTextPaint(paint);

            var rect = new Rect();
            if ((int)Build.VERSION.SdkInt < 29)
            {
                textPaint.GetTextBounds(text?.ToString() ?? "", start, end, rect);
            }
            else
            {
                textPaint.GetTextBounds(text ?? new Java.Lang.String(""), start, end, rect);
            }

            // Each side is at least the diameter. With radius 8, padding 3 and text 6 wide, the
            // width is max(12, 16) = 16, so a single digit gets a circle.
            return new Size(
                (int)Math.Max(rect.Width() + _padding * 2, _radius * 2),
                (int)Math.Max(rect.Height(), _radius * 2));
        }

        private Drawable GetDrawable()
        {
            // A drawable still alive is reused; otherwise the span's Drawable is read again and
            // stored weakly.
            if (_drawableCache != null && _drawableCache.TryGetTarget(out var drawable)) return drawable;

            var newDrawable = Drawable;
            if (_drawableCache == null)
            {
                _drawableCache = new WeakReference<Drawable>(newDrawable); // ここから先のDrawableにはタッチしない
            }
            else
            {
                _drawableCache.SetTarget(newDrawable); // ここから先のDrawableにはタッチしない
            }

            return newDrawable;
        }
    }
}
