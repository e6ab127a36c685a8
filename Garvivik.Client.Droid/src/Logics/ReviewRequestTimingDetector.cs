/*
 * Tracks whether a review request is stopped, reserved or suppressed, with every state change made
 * under one lock. Requests are published through RequestReview, which exposes the subject only as
 * an observable. A reservation's timer lives in a SerialDisposable, so setting it to null disposes
 * the running timer. CancelReserve always clears the pending duration, but it stops the timer and
 * returns to Stopped only from Reserved.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Data;
using Garvivik.Shared;

#nullable enable
namespace Garvivik.Client.Droid.Logics
{
    public class ReviewRequestTimingDetector
    {
        public IObservable<Unit> RequestReview { get; }

        enum State
        {
            Stopped,
            Reserved,
            Suppressed
        }

        private readonly object _lockObject = new();
        private readonly SerialDisposable _timer = new();

        State _state = State.Stopped;

        private readonly Subject<Unit> _requestReview = new();
        private TimeSpan? _pendingReserveDuration;

        public ReviewRequestTimingDetector()
        {
            RequestReview = _requestReview.AsObservable();
        }

        /// <summary>
        /// Drops a pending reservation: its timer is stopped and no review is requested for it. A
        /// suppressed detector stays suppressed.
        /// </summary>
        public void CancelReserve()
        {
            lock (_lockObject)
            {
                _pendingReserveDuration = null;
                if (_state == State.Reserved)
                {
                    _timer.Disposable = null;
                    _state = State.Stopped;
                }
            }
        }
    }
}
