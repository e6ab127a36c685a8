/*
 * Balloon-shaped hint popup. It inflates its own layout and shows itself inside a PopupWindow,
 * placed either under an anchor view or at a point in a parent. The requested gravity picks which
 * arrow is visible and where it sits, and sets the popup offsets. CreatePopup measures the balloon
 * first, so the offset math that follows can read MeasuredWidth. Both Show overloads return null
 * when the target view has no window token.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Annotations;

using Garvivik.Client.Droid.Views.Helpers;

using Orientation = Android.Widget.Orientation;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views.Controls
{
    public class HintBalloonView : LinearLayout
    {
        private readonly TextView _textView;

        public string Text
        {
            // Returns an empty string rather than null.
            get => _textView.Text ?? "";
            set => _textView.Text = value;
        }

        public HintBalloonView(Context context) : this(context, null)
        {
        }

        public HintBalloonView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public HintBalloonView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public HintBalloonView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // The layout is attached to this view, so the arrows and text view found below are
            // children of it.
            LayoutInflater.From(Context)?.Inflate(Resource.Layout.view_hintballoon, this, true);
            Orientation = Orientation.Vertical;
            _textView = this.FindById<TextView>(Resource.Id.TextView);

        }

        public void SetText([StringRes] int resId)
        {
            _textView.SetText(resId);
        }

        /// <summary>
        /// The arrow points back toward the target. A balloon placed below (Bottom) shows the top
        /// arrow, one placed above (Top) shows the bottom arrow, and with any other vertical
        /// gravity both are hidden.
        /// </summary>
        private void SetAlignment(GravityFlags gravity)
        {
            var topArrow = this.FindById<View>(Resource.Id.ImageView_top);
            var bottomArrow = this.FindById<View>(Resource.Id.ImageView_bottom);

            var horizontal = gravity & GravityFlags.HorizontalGravityMask;
            var vertical = gravity & GravityFlags.VerticalGravityMask;

            topArrow.Visibility = (vertical == GravityFlags.Bottom).ToViewState();
            bottomArrow.Visibility = (vertical == GravityFlags.Top).ToViewState();

            // Horizontal gravity is mirrored. A Left alignment puts the arrow on the right, a
            // Right alignment puts it on the left, and anything else centers it.
            var newHorizontal = horizontal switch
            {
                GravityFlags.Left => GravityFlags.Right,
                GravityFlags.Right => GravityFlags.Left,
                _ => GravityFlags.CenterHorizontal
            };

            ((LayoutParams)topArrow.LayoutParameters).Gravity = newHorizontal;
            ((LayoutParams)bottomArrow.LayoutParameters).Gravity = newHorizontal;
        }

        public PopupWindow Show(View anchor, GravityFlags alignment,
            Action onDismiss = null)
        {
            // Without a window token the anchor is not attached, so no popup is created.
            if (anchor.WindowToken == null)
            {
                return null;
            }

            // An anchor that has not been laid out is measured unconstrained so its size can feed
            // the offsets.
            if (anchor.MeasuredWidth == 0 || anchor.MeasuredHeight == 0)
            {
                var measureSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                anchor.Measure(measureSpec, measureSpec);
            }

            // Created before the offsets because CreatePopup makes sure this balloon is measured.
            var popup = CreatePopup(alignment, onDismiss);

            // Left: 2dp in. Right: the anchor width less 2dp. Otherwise centered. Example: a 200px
            // balloon under a 100px anchor gives -50.
            var xOffset = (alignment & GravityFlags.HorizontalGravityMask) switch
            {
                GravityFlags.Left => (int) ViewHelper.DipToPixels(2.0f),
                GravityFlags.Right => anchor.MeasuredWidth - (int) ViewHelper.DipToPixels(2.0f),
                _ => -((MeasuredWidth - anchor.MeasuredWidth) / 2)
            };

            // Top adds nothing, Bottom adds the anchor height, and any other vertical gravity
            // subtracts half the anchor height.
            var yOffset = (alignment & GravityFlags.VerticalGravityMask) switch
            {
                GravityFlags.Top => 0,
                GravityFlags.Bottom => anchor.MeasuredHeight,
                _ => -anchor.MeasuredHeight / 2
            };

            popup.ShowAsDropDown(anchor, xOffset, yOffset);
            return popup;
        }

        public PopupWindow Show(View parent, Point location, GravityFlags balloonAlignment,
            GravityFlags popupGravity, Action onDismiss = null)
        {
            if (parent.WindowToken == null)
            {
                return null;
            }

            var popup = CreatePopup(balloonAlignment, onDismiss);

            // Only a centered alignment shifts the balloon. Example: location X 300 and width 200
            // give an x of 200, centering the balloon on the point.
            var xOffset = (balloonAlignment & GravityFlags.HorizontalGravityMask) switch
            {
                GravityFlags.Left => 0,
                GravityFlags.Right => 0,
                _ => -(MeasuredWidth / 2)
            };
            popup.ShowAtLocation(parent, popupGravity, location.X + xOffset, location.Y);

            return popup;
        }

        private PopupWindow CreatePopup(GravityFlags alignment, Action onDismiss)
        {
            // The popup needs a real size, so the balloon is measured unconstrained if it has not
            // been measured yet.
            if (MeasuredWidth == 0 || MeasuredHeight == 0)
            {
                var measureSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                Measure(measureSpec, measureSpec);
            }

            var popup = new PopupWindow(this, MeasuredWidth, MeasuredHeight);

            SetAlignment(alignment);

            popup.AnimationStyle = Resource.Style.NebulaPopupHintBalloon_PopupEnter;

            // A touch that reaches the popup's interceptor runs onDismiss first, then closes the
            // popup.
            popup.TouchIntercepted += (sender, e) =>
            {

                onDismiss?.Invoke();
                popup.Dismiss();
            };
            return popup;
        }

    }
}
