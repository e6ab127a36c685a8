/*
 * Turns raw touches on a calendar view into single-tap and long-tap events for whichever
 * IAdornerInputHandler is registered. OnTouch records each Down as a PreviousDown, which starts a
 * 200 ms timer. A Move beyond a 5 dp radius cancels that timer. An Up fires a single tap only if
 * the timer is still pending and the finger stayed inside the radius. If the timer fires first,
 * the long tap is reported and the pending state cleared, so the following Up reports nothing.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Views;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;

#nullable enable

namespace Garvivik.Client.Droid.Views
{
    #region Garvivik.Views.CalendarInputProvider

    public class CalendarAdornerInputProvider : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        private static readonly TimeSpan _longTapDuration = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// Squared radius in pixels, so distances are compared without a square root; at a density
        /// giving 10 px for 5 dp this is 100, and a move of (6, 8) px gives 36 + 64 = 100, still
        /// inside.
        /// </summary>
        private static readonly int _squareTolerance = (int) Math.Pow(5f.DipToPixels(), 2);

        private IAdornerInputHandler? _handler;

        private PreviousDown? _previousDown;

        public void RegisterHandler(IAdornerInputHandler handler)
        {
            _handler = handler;
        }

        public void UnregisterHandler()
        {
            _handler = null;
        }

        public bool OnTouch(View? v, MotionEvent? e)
        {
            switch (e?.Action)
            {
                case MotionEventActions.Up:
                    var upX = (int) e.GetX();
                    var upY = (int) e.GetY();

                    _previousDown?.SingleTapIfNeeded(upX, upY);
                    _previousDown = null;
                    return true;

                case MotionEventActions.Move:
                    var mx = (int) e.GetX();
                    var my = (int) e.GetY();
                    _previousDown?.CancelLongTapIfNeeded(mx, my);
                    return true;

                case MotionEventActions.Cancel:
                case MotionEventActions.Outside:
                    _previousDown?.CancelLongTap();
                    return true;

                case MotionEventActions.Down:
                    var downX = (int) e.GetX();
                    var downY = (int) e.GetY();

                    // Both callbacks read _handler when they run, not now, so a handler registered
                    // or removed between Down and the callback decides who sees it; both report
                    // the Down position, not the release position.
                    _previousDown = new PreviousDown(downX, downY,
                        () => _handler?.Handle(AdornerInputType.SingleTap, new AdornerLocation(downX, downY)),
                        () => _handler?.Handle(AdornerInputType.LogTap, new AdornerLocation(downX, downY)));
                    return true;

                default:
                    return false;
            }
        }

        private class PreviousDown
        {
            private readonly int _x;
            private readonly int _y;
            private readonly Action _onSingleTapped;
            private IDisposable? _longTapListener;

            public PreviousDown(int x, int y, Action onSingleTapped, Action onLongTapped)
            {
                _x = x;
                _y = y;
                _onSingleTapped = onSingleTapped;

                _longTapListener = Observable.Timer(_longTapDuration).SubscribeWeakWithLogging(_ =>
                {
                    onLongTapped();
                    CancelLongTap();
                });
            }

            public void CancelLongTap()
            {
                _longTapListener?.Dispose();
                _longTapListener = null;
            }

            public void CancelLongTapIfNeeded(int x, int y)
            {
                if (_longTapListener is null) return;

                var distance = (int) (Math.Pow(_x - x, 2) + Math.Pow(_y - y, 2));
                if (distance > _squareTolerance) CancelLongTap();
            }

            public void SingleTapIfNeeded(int x, int y)
            {
                // A null listener means the long tap already fired or a move cancelled it, and
                // either way the release is not a tap.
                if (_longTapListener is null) return;

                CancelLongTap();

                var distance = (int) (Math.Pow(_x - x, 2) + Math.Pow(_y - y, 2));
                if (distance <= _squareTolerance)
                {
                    _onSingleTapped();
                }
            }
        }
    }

    #endregion
}
