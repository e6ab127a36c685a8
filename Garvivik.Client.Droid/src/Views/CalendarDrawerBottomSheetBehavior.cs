/*
 * Connects a bottom sheet behavior to a coordinator layout under a fixed Java class name, with a
 * constructor that takes a context and attributes. It exposes the sheet state as a typed enum and
 * gives a static lookup that finds the behavior from a view's layout parameters.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.BottomSheet;
using Garvivik.Client.Droid.Views.Helpers;
using Java.Lang;

namespace Garvivik.Client.Droid.Views
{
    [Register("jp/co/garvivik/views/CalendarDrawerBottomSheetBehavior")]
    public class CalendarDrawerBottomSheetBehavior : BottomSheetBehavior
    {
        public BottomSheetState State
        {
            // The base class stores the state as an int, and these accessors cast it to and from
            // the enum.
            get => (BottomSheetState)base.State;
            set => base.State = (int)value;
        }

        public CalendarDrawerBottomSheetBehavior(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public static CalendarDrawerBottomSheetBehavior From(View view)
        {
            // Casting throws if the view's layout parameters are not CoordinatorLayout ones, or if
            // the attached behavior is not this type.
            var p = ((CoordinatorLayout.LayoutParams)view.LayoutParameters);
            return (CalendarDrawerBottomSheetBehavior)p.Behavior;
        }
    }
}
