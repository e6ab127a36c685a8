/*
 * Buffers in-app notification payloads while suspended and republishes them through an observable
 * once started. It begins suspended, so anything pushed before the first Start is queued rather
 * than lost. Start replays the queue in push order and then clears it. Stop only sets the flag
 * back, so later pushes queue again. PushInfo and PushCritical build payloads with line breaks
 * stripped and route them through the same Push gate.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Garvivik.Shared;

namespace Garvivik.Client.Notifications
{
    public sealed class GarvivikNotification : IDisposable
    {
        /// <summary>
        /// True from construction until Start; while true, Push appends to the buffer instead of
        /// emitting.
        /// </summary>
        private bool _isSuspended;

        private readonly List<InAppNotificationPayload> _suspendBuffer;

        private readonly Subject<InAppNotificationPayload> _notifier;

        public IObservable<InAppNotificationPayload> Notifier => _notifier;

        public GarvivikNotification()
        {
            _isSuspended = true;
            _suspendBuffer = new List<InAppNotificationPayload>();
            _notifier = new Subject<InAppNotificationPayload>();
        }

        public void Start()
        {
            // A second Start while already running returns here, so the buffer is not replayed
            // twice.
            if (!_isSuspended) return;

            // The flag is cleared before replaying so each Push call below emits immediately
            // instead of re-adding to the buffer it is iterating.
            _isSuspended = false;
            foreach (var payload in _suspendBuffer)
            {
                Push(payload);
            }
            _suspendBuffer.Clear();
        }

        public void Stop()
        {
            _isSuspended = true;
        }

        public void Push(InAppNotificationPayload payload)
        {
            if (_isSuspended)
            {
                _suspendBuffer.Add(payload);
                return;
            }
            // A Subject only reaches current subscribers, so a payload pushed while running with
            // no subscriber is not kept anywhere.
            _notifier.OnNext(payload);
        }

        public void PushInfo(string message)
        {
            var payload = new InAppNotificationPayload(NotificationLevel.Info, RemoveLineBreak(message));
            Push(payload);
        }

        public void PushCritical(string message)
        {
            var payload = new InAppNotificationPayload(NotificationLevel.Critical, RemoveLineBreak(message));
            Push(payload);
        }

        /// <summary>
        /// Breaks are deleted, not turned into spaces: "a\r\nb" becomes "ab". Null or empty input
        /// is returned unchanged.
        /// </summary>
        private static string RemoveLineBreak(string source)
        {
            if(string.IsNullOrEmpty(source)) return source;
            return source.Replace("\r", "").Replace("\n", "");
        }

        public void Dispose()
        {
            Stop();
            _notifier.Dispose();
        }
    }
}
