using System;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using Android.Widget;
using Java.Interop;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/BackToToday")]
public partial class BackToToday : FrameLayout
{
    private partial class AnimationListener
        : Java.Lang.Object
        , global::Android.Animation.Animator.IAnimatorListener
    {
        /// <summary>
        /// Cancel and repeat are deliberately ignored, because the listener only reacts to the
        /// other animator events.
        /// </summary>
        public void OnAnimationCancel(Animator animation)
        {
        }

        public void OnAnimationRepeat(Animator animation)
        {
        }
    }
}
