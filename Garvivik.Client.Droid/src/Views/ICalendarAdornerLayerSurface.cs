/*
 * Drawing surface that streams canvases from draws and takes urgent or normal redraw requests.
 */
using System;
using Android.Graphics;

namespace Garvivik.Client.Droid.Views
{
    public interface ICalendarAdornerLayerSurface
    {
        bool RenderNodeEnabled { get; }
        IObservable<Canvas> OnDrawAsObservable { get; }

        void RequestRedraw(bool isUrgent);
    }
}
