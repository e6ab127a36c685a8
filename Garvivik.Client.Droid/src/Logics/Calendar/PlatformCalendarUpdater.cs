/*
 * Extends the shared calendar updater so that disposing an update requests a one-time widget
 * refresh, but only when the update touched something the widget depends on.
 */
using System.Collections.Immutable;
using System.Linq;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Logics.Calendar
{
    public class PlatformCalendarUpdater : CalendarUpdater
    {
        /// <summary>
        /// Item types whose change alone is enough to trigger a widget refresh.
        /// </summary>
        private static readonly ImmutableHashSet<CalendarUpdatedItemType> _widgetTargetTypes =
            new[]
            {
                CalendarUpdatedItemType.Task,
                CalendarUpdatedItemType.Schedule,
                CalendarUpdatedItemType.Routine,
                CalendarUpdatedItemType.ExternalItem,
            }.ToImmutableHashSet();
        
        public PlatformCalendarUpdater(Garvivik.Client.Logics.Domains.Calendar.Calendar calendar) : base(calendar)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            
            var updatedItemTypes = GetUpdatedItemTypes();
            // A refresh is requested on a forced full update, on any updated date, or when at
            // least one updated item type is in the widget set. An update that only touched other
            // item types, with no dates, queues no work.
            if (IsForceUpdateAll || UpdatedDates.Any() || updatedItemTypes.Intersect(_widgetTargetTypes).Any())
            {
                Workers.WidgetUpdateWorker.OneTimeRequest(Android.App.Application.Context, Workers.WidgetUpdateWorker.OneTimeRequestParameters.InAppDefault);
            }
        }

    }
}
