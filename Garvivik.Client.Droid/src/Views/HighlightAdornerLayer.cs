/*
 * Outlines one highlighted date cell with a stroked rectangle in the theme's main color. Each
 * value from the supplied observable is stored and triggers a redraw, and a null value hides the
 * outline. OnDraw reads only the stored date, so nothing is drawn before the first emission.
 */
using System;
using Android.Graphics;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public class HighlightAdornerLayer: CalendarAdornerLayerBase
    {
        private readonly IObservable<UserDate?> _highlightDate;
        private readonly Paint _paint;
        private readonly Int32 _rectDelta;
        private UserDate? _targetDate;

        public HighlightAdornerLayer(ICalendarAdornerLayerSurface layerSurface,
            IAdornerSizeProvider sizeProvider,
            IObservable<UserDate?> highlightDate)
            : base(layerSurface, sizeProvider)
        {
            _highlightDate = highlightDate;

            var strokeWidth = SizeProvider.ResolveDimensionPixelSize(Resource.Dimension.highlight_edge_width);
            _paint = new Paint();
            _paint.Color = GarvivikApplication.Current.Theme.Current.MainColor.ToAndroidColor();
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.StrokeWidth = strokeWidth;

            // A stroke is centred on the rect edge, so insetting every side by half the width,
            // rounded up, keeps the outline inside the cell. Example: width 3 gives an inset of 2.
            _rectDelta = (Int32)Math.Ceiling(strokeWidth / 2.0);
        }

        protected override IDisposable RegisterListenersCore()
        {
            return _highlightDate.SubscribeWeakOnOriginalThread(x =>
            {
                _targetDate = x;
                RequestRedraw(true);
            });
        }

        protected override void OnDraw(Canvas canvas, UserTerm currentViewport)
        {
            if (!_targetDate.HasValue)
            {
                return;
            }

            var rect = SizeProvider.GetRect(_targetDate.Value);

            canvas.DrawRect(
                rect.Left + _rectDelta,
                rect.Top + _rectDelta,
                rect.Right - _rectDelta,
                rect.Bottom - _rectDelta,
                _paint);
        }
    }
}
