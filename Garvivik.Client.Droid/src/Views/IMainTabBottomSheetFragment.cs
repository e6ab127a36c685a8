/*
 * Bottom sheet content: the fragment to host, a stream of results, and the Material bottom sheet
 * callback it uses.
 */
using System;
using Android.Content;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views
{
    public interface IMainTabBottomSheetFragment
    {
        Fragment Fragment { get; }
        IObservable<IMainTabBottomSheetResult> OnResult { get; }

        BottomSheetBehavior.BottomSheetCallback GetCallback();
    }
}
