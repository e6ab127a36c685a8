/*
 * Converts between calendar geometry and dates: viewport rectangle to term, date to day rectangle,
 * location to date; also supplies width, a layout change signal and resource lookup.
 */
using System;
using System.Reactive;
using Android.Graphics.Drawables;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public interface IAdornerSizeProvider
    {
        IObservable<Unit> LayoutChanged { get; }

        int Width { get; }

        UserTerm GetTerm(AdornerRect viewport);

        DayRect GetRect(UserDate date);
        UserDate GetDate(AdornerLocation location);

        int ResolveDimensionPixelSize([DimenRes] int resourceId);
        Drawable? ResolveDrawable([DrawableRes] int resourceId);
    }
}
