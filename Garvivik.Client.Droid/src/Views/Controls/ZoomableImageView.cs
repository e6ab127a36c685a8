/*
 * Image view for a pager page that supports pinch zoom, double-tap zoom steps, panning, and
 * tapping to toggle immersive full screen. OnTouchEvent hit-tests each touch against the image's
 * current bounds taken from ImageMatrix. Touches on the image go to a scale detector and a gesture
 * detector, and the pager's paging is enabled only when the image fits or rests at a horizontal
 * edge. The matrix at the first touch is kept as the baseline: zoom limits, double-tap scales and
 * Initialize all work from it. Both nested listeners edit ImageMatrix and clamp its translation
 * against Rect, the view bounds captured at first draw.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using System;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/ZoomableImageView")]
    public class ZoomableImageView : ImageView
    {
        private readonly GestureDetector _gestureDetector;
        private readonly ScaleGestureDetector _scaleGestureDetector;
        private readonly ZoomableImageViewGestureListener _gestureListener;
        /// <summary>
        /// Pager whose PagingEnabled flag is updated on touches on the image, so a zoomed image can
        /// be panned without the pager taking the swipe.
        /// </summary>
        private readonly LockableViewPager _pager;
        /// <summary>
        /// The nine matrix values at the first touch. This stays null until then, which makes
        /// Initialize, double tap and pinch do nothing.
        /// </summary>
        private float[] _initValue;

        /// <summary>
        /// View drawing bounds, used as the edge for every clamp and for the paging check.
        /// </summary>
        private Rect Rect { get; } = new Rect();
        private bool _firstDraw = true;

        protected ZoomableImageView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ZoomableImageView(Context context, LockableViewPager pager, IAttributeSet attrs = null, int defStyleAttr = 0, int defStyleRes = 0) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            _gestureListener = new ZoomableImageViewGestureListener(this);
            _gestureDetector = new GestureDetector(context, _gestureListener);
            var scaleListener = new ZoomableImageViewScaleGestureListener(this);
            _scaleGestureDetector = new ScaleGestureDetector(context, scaleListener);
            _pager = pager;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            if (!_firstDraw)
            {
                return;
            }

            // Taken only on the first draw; later size changes leave Rect as it was.
            GetDrawingRect(Rect);
            _firstDraw = false;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e == null)
            {
                return false;
            }

            float picWidth;
            float picHeight;
            float x;
            float y;
            // The matrix values follow Android's layout: indexes 0 and 4 are the x and y scales, 2
            // and 5 the x and y translations. Example: scale 1.5 and translation (-100, 40) on an
            // 800x600 drawable put the image at x -100 to 1100 and y 40 to 940.
            using (ArrayPool.Disposable<float> rent = ArrayPool.Rent(9, out float[] values))
            {
                ImageMatrix.GetValues(values);
                // The first touch stores the matrix the view has at that moment as the baseline
                // and restarts the double-tap cycle.
                if (_initValue == null)
                {
                    _initValue = new float[9];
                    ImageMatrix.GetValues(_initValue);
                    _gestureListener.Reset();
                }
                picWidth = Drawable.IntrinsicWidth * values[0];
                picHeight = Drawable.IntrinsicHeight * values[4];
                x = values[2];
                y = values[5];
            }

            float pointX = e.GetX();
            float pointY = e.GetY();
            // The touch counts as on the picture only inside the drawn image bounds, edges
            // included. Empty areas around a fitted image fall outside.
            bool isOnPic = (x <= pointX && pointX <= x + picWidth) &&
                           (y <= pointY && pointY <= y + picHeight);

            if (isOnPic)
            {
                _scaleGestureDetector.OnTouchEvent(e);
                // While a pinch is in progress, the gesture detector is not fed and the pager
                // setting is left unchanged. This keeps the pinch from also being read as a scroll
                // or tap.
                if (_scaleGestureDetector.IsInProgress)
                {
                    return true;
                }
                _gestureDetector.OnTouchEvent(e);
                // Re-evaluated after every gesture event, so panning the image to an edge
                // re-enables paging for the next swipe.
                _pager.PagingEnabled = CanPaging();
            }
            else if (e.ActionMasked == MotionEventActions.Up)
            {
                // A touch that lifts outside the image toggles full screen; other off-image events
                // are consumed with no effect.
                ChangeFullScreen();
            }

            return true;
        }

        /// <summary>
        /// Toggles between two SystemUiVisibility states on the activity's decor view, using the
        /// Fullscreen flag to test the current state. When the flag is set, only layout flags
        /// remain, so the bars return while content keeps its full-screen layout. When it is clear,
        /// the status and navigation bars are hidden in immersive mode. Nothing happens when no
        /// Garvivik activity window is reachable.
        /// </summary>
        private void ChangeFullScreen()
        {
            View rootView = Context == null ? null : ThemeHelper.GetGarvivikActivity(Context)?.Window?.DecorView;
            if (rootView == null)
            {
                return;
            }

            var visibility = (int)rootView.SystemUiVisibility;
            if ((visibility & (int)SystemUiFlags.Fullscreen) > 0)
            {
                visibility = (int)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen);
            }
            else
            {
                visibility = (int)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.Immersive | SystemUiFlags.Fullscreen | SystemUiFlags.HideNavigation);
            }

            rootView.SystemUiVisibility = (StatusBarVisibility)visibility;
        }

        /// <summary>
        /// Paging is allowed when the scaled image is no wider than the view, when its left edge is
        /// at or right of 0, or when its right edge is at or left of Rect.Right. Example: with view
        /// width 1000 and image width 2000, x 0 and x -1000 allow paging but x -500 does not.
        /// </summary>
        private bool CanPaging()
        {
            using (ArrayPool.Disposable<float> rent = ArrayPool.Rent(9, out float[] values))
            {
                ImageMatrix.GetValues(values);
                var width = Rect.Width();
                var currentWidth = Drawable.IntrinsicWidth * values[0];
                if (currentWidth <= width)
                {
                    return true;
                }

                return 0 <= values[2] || values[2] <= Rect.Right - currentWidth;
            }
        }

        /// <summary>
        /// Restores the baseline matrix and restarts the double-tap cycle. Before the first touch
        /// there is no baseline, so nothing changes.
        /// </summary>
        public void Initialize()
        {
            if (_initValue == null)
            {
                return;
            }
            ImageMatrix.SetValues(_initValue);
            Invalidate();
            _gestureListener.Reset();
        }

        /// <summary>
        /// Handles taps, double taps and drags on the image. _count indexes _scales: double taps
        /// step to 2x and then 3x of the baseline scale, and the third one returns to the baseline.
        /// </summary>
        private class ZoomableImageViewGestureListener : GestureDetector.SimpleOnGestureListener
        {
            private readonly ZoomableImageView _view;
            private int _count;
            private readonly float[] _scales = { 2, 3, 1 };
            public ZoomableImageViewGestureListener(ZoomableImageView view)
            {
                _view = view;
            }
            /// <summary>
            /// Returning true from OnDown lets GestureDetector go on to report scrolls and taps for
            /// this gesture.
            /// </summary>
            public override bool OnDown(MotionEvent e)
            {
                return true;
            }
            /// <summary>
            /// Fires only once a second tap is ruled out, so a double tap does not also toggle full
            /// screen.
            /// </summary>
            public override bool OnSingleTapConfirmed(MotionEvent e)
            {
                _view.ChangeFullScreen();
                return true;
            }
            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                using (ArrayPool.Disposable<float> rent = ArrayPool.Rent(9, out float[] values))
                {
                    _view.ImageMatrix.GetValues(values);
                    var picWidth = _view.Drawable.IntrinsicWidth * values[0];
                    var picHeight = _view.Drawable.IntrinsicHeight * values[4];
                    var x = values[2];
                    var y = values[5];
                    // GestureDetector reports distance as previous minus current position, so it
                    // is negated to give the finger's movement.
                    OnMove(-distanceX, -distanceY, x, y, picWidth, picHeight);
                    return true;
                }
            }
            /// <summary>
            /// Limits a drag so the image never opens a gap at an edge it already covers. If the
            /// left edge is inside the view (px &gt; 0, as with a narrow centered image),
            /// horizontal movement is dropped. A move that would pull the left edge past 0 stops at
            /// 0, and one that would pull the right edge inside Rect.Right stops there. Example:
            /// Rect.Right 1000, px -150, width 1200 and dx -100 give dx -50, leaving the right edge
            /// at 1000. The vertical axis follows the same rules with Rect.Bottom.
            /// </summary>
            private void OnMove(float dx, float dy, float px, float py, float width, float height)
            {
                if (0 < px)
                {
                    dx = 0;
                }
                else if (0 < px + dx)
                {
                    dx = -px;
                }
                else if (_view.Rect.Right <= px + width && px + dx + width < _view.Rect.Right)
                {
                    dx = _view.Rect.Right - px - width;
                }

                if (0 < py)
                {
                    dy = 0;
                }
                else if (0 < py + dy)
                {
                    dy = -py;
                }
                else if (_view.Rect.Bottom <= py + height && py + dy + height < _view.Rect.Bottom)
                {
                    dy = _view.Rect.Bottom - py - height;
                }

                _view.ImageMatrix.PostTranslate(dx, dy);
                _view.Invalidate();
            }

            public override bool OnDoubleTap(MotionEvent e)
            {
                if (e == null)
                {
                    return false;
                }

                // Without a baseline, set by the first touch, there is nothing to scale from.
                if (_view._initValue == null)
                {
                    return false;
                }

                Matrix matrix = _view.ImageMatrix;
                using (ArrayPool.Disposable<float> rent = ArrayPool.Rent(9, out float[] values))
                {
                    matrix.GetValues(values);

                    // Trace: _count 0 picks 2 and becomes 1; 1 picks 3 and becomes 2; 2 picks 1
                    // and becomes 3. Reaching _scales.Length resets _count to 0 and restores the
                    // baseline matrix instead of scaling.
                    float scale = _scales[_count];
                    _count++;
                    if (_scales.Length <= _count)
                    {
                        _count = 0;
                        matrix.SetValues(_view._initValue);
                        _view.Invalidate();
                        return true;
                    }

                    var x = e.GetX();
                    var y = e.GetY();
                    var width = _view.Rect.Width();
                    var height = _view.Rect.Height();

                    // The new scale is relative to the baseline, not the current zoom, so 3x is
                    // three times the baseline even when coming from 2x.
                    values[0] = _view._initValue[0] * scale;
                    values[4] = _view._initValue[4] * scale;
                    var picWidth = _view.Drawable.IntrinsicWidth * values[0];
                    var picHeight = _view.Drawable.IntrinsicHeight * values[4];

                    float picX;
                    if (width <= picWidth)
                    {
                        // A picture at least as wide as the view is offset using the tap point and
                        // the view center, then clamped so no gap shows at the left or right edge.
                        // A narrower picture is centered; for example, a view of 1000 and a
                        // picture of 800 give picX 100.
                        picX = values[2] - picWidth / scale / 2 + width / 2F - x;
                        if (0 < picX)
                        {
                            picX = 0;
                        }
                        else if (picX + picWidth < _view.Rect.Right)
                        {
                            picX = _view.Rect.Right - picWidth;
                        }
                    }
                    else
                    {
                        picX = (width - picWidth) / 2f;
                    }

                    float picY;
                    // Same placement vertically, using the view height and Rect.Bottom.
                    if (height <= picHeight)
                    {
                        picY = values[5] - picHeight / scale / 2 + height / 2F - y;
                        if (0 < picY)
                        {
                            picY = 0;
                        }
                        else if (picY + picHeight < _view.Rect.Bottom)
                        {
                            picY = _view.Rect.Bottom - picHeight;
                        }
                    }
                    else
                    {
                        picY = (height - picHeight) / 2f;
                    }

                    // Only the scale and translation entries change; the other matrix values keep
                    // their current contents.
                    values[2] = picX;
                    values[5] = picY;

                    matrix.SetValues(values);
                    _view.Invalidate();
                    return true;
                }
            }

            /// <summary>
            /// Restarts the cycle so the next double tap zooms to 2x.
            /// </summary>
            public void Reset()
            {
                _count = 0;
            }
            /// <summary>
            /// Points _count at the last slot, so the next double tap takes the final entry and
            /// returns to the baseline.
            /// </summary>
            public void SetMaxCount()
            {
                _count = _scales.Length - 1;
            }
        }

        /// <summary>
        /// Pinch zoom bounded between the baseline x scale and three times that scale. After each
        /// step the image is pinned to the view edges or centered.
        /// </summary>
        private class ZoomableImageViewScaleGestureListener : ScaleGestureDetector.SimpleOnScaleGestureListener
        {
            private readonly ZoomableImageView _view;

            public ZoomableImageViewScaleGestureListener(ZoomableImageView view)
            {
                _view = view;
            }

            public override bool OnScale(ScaleGestureDetector detector)
            {
                if (detector == null)
                {
                    return false;
                }

                if (_view._initValue == null)
                {
                    return false;
                }

                Matrix matrix = _view.ImageMatrix;
                using (ArrayPool.Disposable<float> rent = ArrayPool.Rent(9, out float[] values))
                {
                    matrix.GetValues(values);
                    // Both limits come from the baseline x scale. Example: a baseline of 0.5
                    // allows 0.5 to 1.5, so at 1.4 a factor of 1.1 would give 1.54 and the step is
                    // rejected.
                    float minScale = _view._initValue[0];
                    float maxScale = _view._initValue[0] * 3;
                    float scale = values[0] * detector.ScaleFactor;
                    if (scale < minScale || maxScale < scale)
                    {
                        // A rejected step leaves the matrix unchanged. Returning false tells the
                        // detector the event was not handled, so the factor keeps accumulating
                        // from the last accepted step.
                        return false;
                    }

                    // Scales about the pinch focus point. The translation is then re-clamped,
                    // because scaling about a point can open a gap at an edge.
                    matrix.PostScale(detector.ScaleFactor, detector.ScaleFactor, detector.FocusX, detector.FocusY);

                    matrix.GetValues(values);
                    var width = _view.Rect.Width();
                    var height = _view.Rect.Height();
                    var picWidth = _view.Drawable.IntrinsicWidth * values[0];
                    var picHeight = _view.Drawable.IntrinsicHeight * values[4];

                    var x = values[2];
                    var y = values[5];
                    // Same rule as a double tap: a picture at least the view's size is pinned so
                    // no gap shows at either edge, and a smaller one is centered. For example, a
                    // view height of 1600 and a picture height of 1200 give y 200.
                    if (width <= picWidth)
                    {
                        if (0 < x)
                        {
                            x = 0;
                        }
                        else if (x + picWidth < _view.Rect.Right)
                        {
                            x = _view.Rect.Right - picWidth;
                        }
                    }
                    else
                    {
                        x = (width - picWidth) / 2f;
                    }


                    if (height <= picHeight)
                    {
                        if (0 < y)
                        {
                            y = 0;
                        }
                        else if (y + picHeight < _view.Rect.Bottom)
                        {
                            y = _view.Rect.Bottom - picHeight;
                        }
                    }
                    else
                    {
                        y = (height - picHeight) / 2f;
                    }

                    values[2] = x;
                    values[5] = y;

                    matrix.SetValues(values);
                    _view.Invalidate();
                    return true;
                }
            }
            /// <summary>
            /// After a pinch, the next double tap returns to the baseline rather than zooming
            /// further.
            /// </summary>
            public override void OnScaleEnd(ScaleGestureDetector detector)
            {
                _view._gestureListener.SetMaxCount();
                base.OnScaleEnd(detector);
            }
        }
    }
}
