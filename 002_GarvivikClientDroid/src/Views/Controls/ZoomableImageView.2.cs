using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/ZoomableImageView")]
public partial class ZoomableImageView : ImageView
{
    private class ZoomableImageViewGestureListener : GestureDetector.SimpleOnGestureListener
    {
        /// <summary>
        /// OnDown has to return true, or the later zoom and pan events never arrive.
        /// </summary>
        public override bool OnDown(MotionEvent? e) => true;
    }
}
