/*
 * Takes renderers with a timestamp and force flag, returning a bool.
 */
using System;
using System.Collections.Generic;

namespace Garvivik.Client.Droid.Views
{
    public interface ICalendarAdornerWeekSurface
    {
        bool UpdateRenderers(IReadOnlyList<IRenderer> renderers, DateTimeOffset timestamp, bool forceUpdate);
    }
}
