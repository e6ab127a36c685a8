/*
 * Republishes every non-null drag event to the Dragging observable and always returns true, so the
 * view keeps receiving that drag's events.
 */
using Android.Views;
using System;
using System.Reactive.Subjects;
using static Android.Views.View;

namespace Garvivik.Client.Droid.Views.Components
{
    public class ObservableDragListener : Java.Lang.Object, IOnDragListener
    {
        private readonly Subject<DragEvent> _dragging = new Subject<DragEvent>();

        public IObservable<DragEvent> Dragging => _dragging;

        public bool OnDrag(View? v, DragEvent? e)
        {
            if (e is null) return true;
            _dragging.OnNext(e);
            return true;
        }
    }
}
