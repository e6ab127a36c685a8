/*
 * Defines five adorner event types, each holding the date, stamp or position a handler needs and
 * forwarding it to one handler method. DateSelectionEvent and StampDragStartEvent return the
 * handler's own ValueTask, so awaiting HandleAsync waits for that work. The other three call a
 * synchronous handler method and return an already completed ValueTask.
 */
using System.Threading.Tasks;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

#nullable enable

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Each event carries its own data and hands itself to the matching handler method when
    /// dispatched.
    /// </summary>
    public class DateSelectionEvent : ICalendarAdornerEvent
    {
        public UserDate Date { get; }

        public DateSelectionEvent(UserDate date)
        {
            Date = date;
        }

        public ValueTask HandleAsync(ICalendarAdornerEventHandler handler)
        {
            // The handler's ValueTask is passed back unchanged, so any error surfaces to whoever
            // awaits this event.
            return handler.SelectDateAsync(Date);
        }
    }

    public class ItemCreationEvent : ICalendarAdornerEvent
    {
        public UserDate Date { get; }

        public ItemCreationEvent(UserDate date)
        {
            Date = date;
        }

        /// <summary>
        /// This handler call is synchronous, so the event completes at once with a default
        /// ValueTask.
        /// </summary>
        public ValueTask HandleAsync(ICalendarAdornerEventHandler handler)
        {
            handler.ShowItemCreation(Date);
            return default;
        }
    }

    public class StampSelectionEvent : ICalendarAdornerEvent
    {
        public Stamp SelectedStamp { get; }
        /// <summary>
        /// Only the rectangle's Center reaches the handler; its size is not passed on.
        /// </summary>
        public AdornerRect StampPosition { get; }

        public StampSelectionEvent(Stamp selectedStamp, AdornerRect stampPosition)
        {
            SelectedStamp = selectedStamp;
            StampPosition = stampPosition;
        }

        public ValueTask HandleAsync(ICalendarAdornerEventHandler handler)
        {
            // The stamp is selected at the centre of its rectangle.
            handler.SelectStamp(SelectedStamp, StampPosition.Center);
            return default;
        }
    }

    /// <summary>
    /// Carries no data, because the handler call it makes takes no arguments.
    /// </summary>
    public class StampDeselectionEvent : ICalendarAdornerEvent
    {
        public ValueTask HandleAsync(ICalendarAdornerEventHandler handler)
        {
            handler.DeselectStamp();
            return default;
        }
    }

    public class StampDragStartEvent : ICalendarAdornerEvent
    {
        public Stamp SelectedStamp { get; }
        public AdornerLocation TapLocation { get; }

        public StampDragStartEvent(Stamp selectedStamp, AdornerLocation tapLocation)
        {
            SelectedStamp = selectedStamp;
            TapLocation = tapLocation;
        }

        public ValueTask HandleAsync(ICalendarAdornerEventHandler handler)
        {
            // Unlike stamp selection, the drag start passes the tap location itself, not the
            // centre of a rectangle.
            return handler.StartStampDraggingAsync(SelectedStamp, TapLocation);
        }
    }
}
