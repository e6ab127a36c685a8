/*
 * Adorner container that also keeps the id it was built from; its weeks are the 15-week block that
 * id lists.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Calendar
{
    public class IdBasedCalendarAdornerContainer : CalendarAdornerContainer
    {
        public CalendarAdornerContainerId Id { get; }

        public IdBasedCalendarAdornerContainer(CalendarAdornerContainerId id, int bandCapacityInCell) : base(id.Weeks, bandCapacityInCell)
        {
            Id = id;
        }
    }
}
