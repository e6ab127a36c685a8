/*
 * Draws a week's adorners on a transparent Android view by running a list of renderers on each
 * OnDraw. UpdateRenderers swaps in a new list and asks for a redraw. Each list comes with a
 * timestamp: a list stamped earlier than the last accepted one is refused unless forced, so a
 * late, stale update cannot overwrite newer adorners.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Garvivik.Client.Droid.Views
{
    public sealed class AdornerWeekView : View, ICalendarAdornerWeekSurface
    {
        private readonly object _timestampLock = new();

        private IReadOnlyList<IRenderer>? _renderers;
        private DateTimeOffset _timestamp = DateTimeOffset.MinValue;

        public AdornerWeekView(Context context) : base(context)
        {
            SetBackgroundColor(Color.Transparent);
            // Clears the will-not-draw flag so Android calls OnDraw for this view.
            SetWillNotDraw(false);
        }

        public bool UpdateRenderers(IReadOnlyList<IRenderer> renderers, DateTimeOffset timestamp, bool forceUpdate)
        {
            lock (_timestampLock)
            {
                // Only a strictly newer stored stamp blocks the update, so an equal timestamp is
                // accepted.
                if (!forceUpdate && _timestamp > timestamp)
                    return false;

                _timestamp = timestamp;
            }

            Interlocked.Exchange(ref _renderers, renderers);
            Invalidate();
            return true;
        }

        protected override void OnDraw(Canvas? canvas)
        {
            if (canvas == null)
                return;
            // Reads the field once so a concurrent swap cannot change the list during the loop.
            var renderers = _renderers;
            if (renderers == null)
                return;

            foreach (var renderer in renderers)
                renderer.Render(canvas);
        }
    }
}
