/*
 * A bottom sheet behavior that declines every nested scroll, so scrolling nested content never
 * drags the sheet. Everything else is inherited from BottomSheetBehavior, and the
 * context-and-attributes constructor lets layouts declare it as a behavior.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.BottomSheet;
using Java.Lang;

namespace Garvivik.Client.Droid.Views
{

    [global::Android.Runtime.Register ("jp/co/garvivik/views/MainTabBottomSheetBehavior")]
    public class MainTabBottomSheetBehavior : BottomSheetBehavior
    {
        public MainTabBottomSheetBehavior(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public static MainTabBottomSheetBehavior From(View view)
        {
            // Throws InvalidCastException unless the view sits in a CoordinatorLayout with this
            // behavior attached.
            return (MainTabBottomSheetBehavior) ((CoordinatorLayout.LayoutParams) view.LayoutParameters).Behavior;
        }

        #pragma warning disable CS0809
        [Obsolete("This method was deprecated in API level 26.1.0.")]
        public override bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View directTargetChild, View target, [Android.Runtime.GeneratedEnum] int axes)
        {
            return false;
        }
        #pragma warning restore CS0809

        public override bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View directTargetChild, View target, [Android.Runtime.GeneratedEnum] int axes, [Android.Runtime.GeneratedEnum] int type)
        {
            return false;
        }
    }
}
