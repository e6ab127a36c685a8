/*
 * An event receives a handler in HandleAsync; the handler offers date selection, item creation,
 * and stamp select, deselect and drag, where two operations return ValueTask and three are
 * synchronous.
 */
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public interface ICalendarAdornerEvent
    {
        ValueTask HandleAsync(ICalendarAdornerEventHandler handler);
    }

    public interface ICalendarAdornerEventHandler
    {
        ValueTask SelectDateAsync(UserDate date);
        void ShowItemCreation(UserDate date);

        void SelectStamp(Stamp stamp, AdornerLocation stampLocation);
        void DeselectStamp();
        ValueTask StartStampDraggingAsync(Stamp stamp, AdornerLocation tapLocation);
    }
}
