/*
 * Text view that hides itself as soon as it is constructed, through every constructor. It releases
 * its two listener fields when it is detached from the window.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using System.Reactive.Disposables;

namespace Garvivik.Client.Droid.Views.Controls
{
    [UsedImplicitly]
    [Register("jp/co/garvivik/views/controls/FrameRateView")]
    public class FrameRateView : TextView
    {
        /// <summary>
        /// Holds a single disposable at a time.
        /// </summary>
        private readonly SerialDisposable _frameRateListener = new SerialDisposable();
        private IDisposable _visibilityListener;

        protected FrameRateView(IntPtr javaReference, JniHandleOwnership transfer) : 
            base(javaReference, transfer)
        {
            BeginRecording();
        }

        public FrameRateView(Context context) : base(context)
        {
            BeginRecording();
        }

        public FrameRateView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            BeginRecording();
        }

        public FrameRateView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            BeginRecording();
        }

        public FrameRateView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            BeginRecording();
        }

        void BeginRecording()
        {
            // Starts as Gone, so the view takes no layout space until something makes it visible.
            Visibility = ViewStates.Gone;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // The visibility listener may never have been set, hence the null-conditional call.
            _visibilityListener?.Dispose();
            _frameRateListener.Dispose();
        }
    }
}
