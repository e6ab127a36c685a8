using Android.Content;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.BottomSheet;
using Java.Lang;

namespace Garvivik.Client.Droid.Views;

[global::Android.Runtime.Register("jp/co/garvivik/views/MainTabBottomSheetBehavior")]
public partial class MainTabBottomSheetBehavior : BottomSheetBehavior
{
    /// <summary>
    /// This is the deprecated overload without a touch type. It is overridden as well so that
    /// neither entry point lets nested scrolling start.
    /// </summary>
    [Obsolete("This method was deprecated in API level 26.1.0.")]
    public override bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object? child, View? directTargetChild, View? target, int axes)
        => false;

    /// <summary>
    /// Returning false for every nested scroll means child scroll views never drag the sheet.
    /// </summary>
    public override bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object? child, View? directTargetChild, View? target, int axes, int type)
        => false;
}
