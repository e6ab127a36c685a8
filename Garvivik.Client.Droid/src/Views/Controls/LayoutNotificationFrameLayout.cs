/*
 * Frame layout that publishes its own bounds, in its parent's coordinates, each time it is laid
 * out. Consumers observe them through CurrentRect. The backing property starts as null, and every
 * constructor filters that null out, so subscribers only see real rectangles.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/LayoutNotificationFrameLayout")]
    public class LayoutNotificationFrameLayout : FrameLayout, ICleanable
    {
        public IReadOnlyReactiveProperty<Rect> CurrentRect { get; }

        /// <summary>
        /// Starts as null and holds the last laid-out bounds.
        /// </summary>
        private readonly ReactiveProperty<Rect> _currentRect = new ReactiveProperty<Rect>(null);

        protected LayoutNotificationFrameLayout(
            IntPtr javaReference, 
            JniHandleOwnership transfer) 
            : base(javaReference, transfer)
        {
            CurrentRect = _currentRect.WhereNotNull().ToReadOnlyReactiveProperty();
        }

        public LayoutNotificationFrameLayout(Context context) : base(context)
        {
            CurrentRect = _currentRect.WhereNotNull().ToReadOnlyReactiveProperty();
        }

        public LayoutNotificationFrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            CurrentRect = _currentRect.WhereNotNull().ToReadOnlyReactiveProperty();
        }

        public LayoutNotificationFrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            CurrentRect = _currentRect.WhereNotNull().ToReadOnlyReactiveProperty();
        }

        public LayoutNotificationFrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            CurrentRect = _currentRect.WhereNotNull().ToReadOnlyReactiveProperty();
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Uses this view's own Left, Top, Right and Bottom after the base layout, not the
            // method's parameters.
            var rect = new Rect(Left, Top, Right, Bottom);
            _currentRect.Value = rect;
        }

        /// <summary>
        /// Empty here. ICleanable is satisfied, and subclasses can override it.
        /// </summary>
        public virtual void Cleanup()
        {

        }
    }
}
