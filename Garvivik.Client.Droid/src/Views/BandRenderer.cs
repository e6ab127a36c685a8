/*
 * Builds and draws one calendar band onto an Android canvas. Create looks at the band's type,
 * whether it has a background, and whether its start and end fall on different dates. From that it
 * returns one of six private subclasses, with paints taken from the parameters. Each renderer
 * works out its rectangles once in its constructor, so Render only issues draw calls. Subclasses
 * that add a background or underline draw it first and then call the base Render, so the text and
 * check bitmap are painted over it.
 */
using System;
using Android.Graphics;
using Android.Text;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared.Media;
using Color = Garvivik.Shared.Media.Color;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Holds the band's color and rectangle and a text renderer placed inside that rectangle.
    /// Subclasses decide what is drawn around the text and in what order.
    /// </summary>
    public abstract class BandRenderer : IRenderer
    {
        [NotNull]
        protected TextPaint TextPaint { get; }

        /// <summary>
        /// Built once in the constructor and reused on every Render. Its origin is the top-left of
        /// the inset text rectangle, and it receives that rectangle's width as its clipping width.
        /// </summary>
        private SingleLineTextRenderer TextRenderer { get; }

        public Color BandColor { get; }

        public AdornerRect BandRect { get; }

        protected BandRenderer(string text, Color color, AdornerRect rect, AdornerMargin textMarginToRect,
            [NotNull] TextPaint textPaint)
        {
            BandColor = color;
            BandRect = rect;
            TextPaint = textPaint;

            // The text rectangle is the band rectangle shrunk by the text margin. Changing the
            // margin moves and narrows the text but leaves BandRect untouched.
            var textRect = GetRect(rect, textMarginToRect);
            TextRenderer = new SingleLineTextRenderer(text,
                new AdornerLocation(textRect.Left, textRect.Top), textPaint, clippingWidth: textRect.Width);
        }

        public abstract void Render(Canvas canvas);

        /// <summary>
        /// Insets the parent by the margin on all four sides: left and top move inward, and width
        /// and height lose both opposite margins. For example, parent (left 10, top 20, width 100,
        /// height 30) with margin left 4, top 2, right 4, bottom 2 gives (14, 22, 92, 26). Nothing
        /// here clamps the result, so margins wider than the parent produce a negative width or
        /// height.
        /// </summary>
        protected static AdornerRect GetRect(AdornerRect parent, AdornerMargin margin)
        {
            return new AdornerRect(parent.Left + margin.Left, parent.Top + margin.Top,
                parent.Width - margin.Left - margin.Right, parent.Height - margin.Top - margin.Bottom);
        }

        /// <summary>
        /// Bands with a background get white text and check paints over a fill in the band color.
        /// Bands without one use the band color for text, check and underline. Any band type other
        /// than the three handled cases throws ArgumentOutOfRangeException.
        /// </summary>
        public static BandRenderer Create(ICalendarBand band, AdornerRect rect, IAdornerBandParameters parameters)
        {
            switch (band.Type)
            {
                case CalendarBandType.Schedule:
                    // The background is checked first, so a schedule band with a background never
                    // gets an underline, even when it spans several dates.
                    if (band.HasBackground)
                    {
                        return new ScheduleBandWithBackgroundRenderer(band.Text, band.Color, rect,
                            parameters.ScheduleTextMarginToRect, parameters.GetTextPaint(KnownColors.White),
                            parameters.BackgroundMarginToRect, parameters.BackgroundCornerRadius,
                            parameters.GetFillPaint(band.Color));
                    }

                    // Only the Date parts are compared. A band from 09:00 to 17:00 on one day gets
                    // the plain renderer, while one ending the next day gets an underline filled
                    // with the band color.
                    if (band.Start.Date != band.End.Date)
                    {
                        return new ScheduleBandWithUnderlineRenderer(band.Text, band.Color, rect,
                            parameters.ScheduleTextMarginToRect, parameters.GetTextPaint(band.Color),
                            parameters.UnderlineMarginToRect, parameters.GetFillPaint(band.Color));
                    }
                    else
                    {
                        return new ScheduleBandRenderer(band.Text, band.Color, rect,
                            parameters.ScheduleTextMarginToRect, parameters.GetTextPaint(band.Color));
                    }

                case CalendarBandType.FinishedTask:
                case CalendarBandType.IncompletedTask:
                {
                    // A FinishedTask band shows the checked bitmap and an IncompletedTask band
                    // shows the unchecked one. Both types share the same layout.

                    var checkBitmap = band.Type == CalendarBandType.FinishedTask
                        ? parameters.CheckOnBitmap
                        : parameters.CheckOffBitmap;

                    // Same precedence as for schedules: background first, then the multi-date
                    // underline, then the plain task band. The check paint is white on a
                    // background and the band color otherwise.
                    if (band.HasBackground)
                    {
                        var checkPaint = parameters.GetCheckPaint(KnownColors.White);
                        return new TaskBandWithBackgroundRenderer(band.Text, band.Color, rect,
                            parameters.TaskTextMarginToRect, parameters.GetTextPaint(KnownColors.White), checkBitmap,
                            checkPaint, parameters.TaskCheckTranslate, parameters.BackgroundMarginToRect,
                            parameters.BackgroundCornerRadius, parameters.GetFillPaint(band.Color));
                    }
                    else
                    {
                        var checkPaint = parameters.GetCheckPaint(band.Color);
                        if (band.Start.Date != band.End.Date)
                        {
                            return new TaskBandWithUnderlineRenderer(band.Text, band.Color, rect,
                                parameters.TaskTextMarginToRect, parameters.GetTextPaint(band.Color), checkBitmap,
                                checkPaint, parameters.TaskCheckTranslate, parameters.UnderlineMarginToRect,
                                parameters.GetFillPaint(band.Color));
                        }
                        else
                        {
                            return new TaskBandRenderer(band.Text, band.Color, rect, parameters.TaskTextMarginToRect,
                                parameters.GetTextPaint(band.Color), checkBitmap, checkPaint,
                                parameters.TaskCheckTranslate);
                        }
                    }
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Draws only the text. It is also the base for the background and underline variants,
        /// which call this Render last so the text sits on top.
        /// </summary>
        private class ScheduleBandRenderer : BandRenderer
        {
            public ScheduleBandRenderer(string text, Color color, AdornerRect rect, AdornerMargin textMarginToRect,
                [NotNull] TextPaint textPaint) : base(text, color, rect, textMarginToRect, textPaint)
            {
            }

            public override void Render(Canvas canvas)
            {
                TextRenderer.Render(canvas);
            }
        }

        private class ScheduleBandWithBackgroundRenderer : ScheduleBandRenderer
        {
            private readonly int _backgroundCornerRadius;

            [NotNull]
            private readonly Paint _backgroundPaint;

            /// <summary>
            /// Derived from the band rectangle and the background margin, independently of the text
            /// margin, so the fill and the text can be inset by different amounts.
            /// </summary>
            private readonly AdornerRect _backgroundRect;

            public ScheduleBandWithBackgroundRenderer(string text, Color color, AdornerRect rect,
                AdornerMargin textMarginToRect, [NotNull] TextPaint textPaint, AdornerMargin backgroundMarginToRect,
                int backgroundCornerRadius, [NotNull] Paint backgroundPaint) : base(text, color, rect,
                textMarginToRect, textPaint)
            {
                _backgroundCornerRadius = backgroundCornerRadius;
                _backgroundPaint = backgroundPaint;
                _backgroundRect = GetRect(rect, backgroundMarginToRect);
            }

            /// <summary>
            /// The same radius is used on both axes, so the corners are circular arcs. The fill is
            /// drawn before base.Render so the text lands over it.
            /// </summary>
            public override void Render(Canvas canvas)
            {
                canvas.DrawRoundRect(_backgroundRect.Left, _backgroundRect.Top, _backgroundRect.Right,
                    _backgroundRect.Bottom, _backgroundCornerRadius, _backgroundCornerRadius, _backgroundPaint);

                base.Render(canvas);
            }
        }

        private class ScheduleBandWithUnderlineRenderer : ScheduleBandRenderer
        {
            private readonly Paint _underlinePaint;
            /// <summary>
            /// Computed from the band rectangle and the underline margin. The underline's thickness
            /// and position come entirely from that margin.
            /// </summary>
            private readonly AdornerRect _underlineRect;

            public ScheduleBandWithUnderlineRenderer(string text, Color color, AdornerRect rect,
                AdornerMargin textMarginToRect, [NotNull] TextPaint textPaint, AdornerMargin underlineMarginToRect,
                Paint underlinePaint) : base(text, color, rect, textMarginToRect, textPaint)
            {
                _underlinePaint = underlinePaint;
                _underlineRect = GetRect(rect, underlineMarginToRect);
            }

            public override void Render(Canvas canvas)
            {
                // A plain filled rectangle in the underline paint, drawn before the text so any
                // overlap shows the text on top.
                canvas.DrawRect(_underlineRect.Left, _underlineRect.Top, _underlineRect.Right, _underlineRect.Bottom,
                    _underlinePaint);

                base.Render(canvas);
            }
        }

        /// <summary>
        /// Draws a check bitmap and then the text. The check's position is tied to the band
        /// rectangle rather than to the text rectangle.
        /// </summary>
        private class TaskBandRenderer : BandRenderer
        {
            [NotNull]
            private readonly Bitmap _checkBitmap;

            private readonly AdornerLocation _checkTranslate;

            private readonly Paint _checkPaint;

            private readonly AdornerLocation _checkLocation;

            public TaskBandRenderer(string text, Color color, AdornerRect rect, AdornerMargin textMarginToRect,
                [NotNull] TextPaint textPaint, [NotNull] Bitmap checkBitmap, [NotNull] Paint checkPaint,
                AdornerLocation checkTranslate) : base(text, color, rect, textMarginToRect, textPaint)
            {
                _checkBitmap = checkBitmap;
                _checkTranslate = checkTranslate;
                _checkPaint = checkPaint;

                // The check is offset from the band's top-left, not from the text origin, so
                // changing the text margin does not move it. For example, a band at (10, 20) with
                // translate (4, 6) places the bitmap's top-left at (14, 26).
                _checkLocation = new AdornerLocation(BandRect.Left + _checkTranslate.X,
                    BandRect.Top + _checkTranslate.Y);
            }

            public override void Render(Canvas canvas)
            {
                // The bitmap is drawn at its own pixel size with no scaling. It is drawn before
                // the text, so overlapping text covers the check.
                canvas.DrawBitmap(_checkBitmap, _checkLocation.X, _checkLocation.Y, _checkPaint);

                TextRenderer.Render(canvas);
            }
        }

        /// <summary>
        /// Adds a rounded fill behind a task band. Render draws the fill, then the base draws the
        /// check and the text over it.
        /// </summary>
        private class TaskBandWithBackgroundRenderer : TaskBandRenderer
        {
            private readonly int _backgroundCornerRadius;

            [NotNull]
            private readonly Paint _backgroundPaint;

            private readonly AdornerRect _backgroundRect;

            public TaskBandWithBackgroundRenderer(string text, Color color, AdornerRect rect,
                AdornerMargin textMarginToRect, [NotNull] TextPaint textPaint, [NotNull] Bitmap checkBitmap,
                [NotNull] Paint checkPaint, AdornerLocation checkTranslate, AdornerMargin backgroundMarginToRect,
                int backgroundCornerRadius, [NotNull] Paint backgroundPaint) : base(text, color, rect, textMarginToRect,
                textPaint, checkBitmap, checkPaint, checkTranslate)
            {
                _backgroundCornerRadius = backgroundCornerRadius;
                _backgroundPaint = backgroundPaint;
                _backgroundRect = GetRect(rect, backgroundMarginToRect);
            }

            public override void Render(Canvas canvas)
            {
                canvas.DrawRoundRect(_backgroundRect.Left, _backgroundRect.Top, _backgroundRect.Right,
                    _backgroundRect.Bottom, _backgroundCornerRadius, _backgroundCornerRadius, _backgroundPaint);

                base.Render(canvas);
            }
        }

        /// <summary>
        /// Adds a filled underline to a task band. The underline is drawn first, then the base
        /// draws the check and the text.
        /// </summary>
        private class TaskBandWithUnderlineRenderer : TaskBandRenderer
        {
            private readonly Paint _underlinePaint;
            private readonly AdornerRect _underlineRect;

            public TaskBandWithUnderlineRenderer(string text, Color color, AdornerRect rect,
                AdornerMargin textMarginToRect, [NotNull] TextPaint textPaint, [NotNull] Bitmap checkBitmap,
                [NotNull] Paint checkPaint, AdornerLocation checkTranslate, AdornerMargin underlineMarginToRect,
                Paint underlinePaint) : base(text, color, rect, textMarginToRect, textPaint, checkBitmap, checkPaint,
                checkTranslate)
            {
                _underlinePaint = underlinePaint;
                _underlineRect = GetRect(rect, underlineMarginToRect);
            }

            public override void Render(Canvas canvas)
            {
                canvas.DrawRect(_underlineRect.Left, _underlineRect.Top, _underlineRect.Right, _underlineRect.Bottom,
                    _underlinePaint);

                base.Render(canvas);
            }
        }
    }
}
