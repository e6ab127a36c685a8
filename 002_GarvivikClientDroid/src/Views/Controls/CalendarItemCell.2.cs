using System.Reactive.Disposables;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Garvivik.Client.Droid.Logics;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Utils.Extensions;
using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/CalendarItemCell")]
public partial class CalendarItemCell : FrameLayout, ICleanable
{
    private class GestureListener : GestureDetector.SimpleOnGestureListener
    {
        /// <summary>
        /// Returning true from OnDown is needed so the detector receives the rest of the gesture,
        /// such as taps and flings.
        /// </summary>
        public override bool OnDown(MotionEvent e) => true;
    }
}
