/*
 * Starts or stops listening to an adorner container, optionally including its current source.
 */
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Calendar;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface IContainerListener
    {
        void Listen(CalendarAdornerContainer container, bool withCurrentSource);
        void Remove(CalendarAdornerContainer container);
    }
}
