/*
 * Layer contract: register listeners as a disposable, change the viewport term, collect, and map
 * an input at a location to an event or null.
 */
using System;
using System.Reactive;
using Android.Graphics;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public interface ICalendarAdornerLayer
    {
        IDisposable RegisterListeners();

        void ChangeViewport(UserTerm term);

        void Collect();

        ICalendarAdornerEvent? GetEventOrNull(AdornerInputType inputType, AdornerLocation location);
    }
}
