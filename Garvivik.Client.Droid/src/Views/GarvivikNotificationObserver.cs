/*
 * Delivers in-app notification payloads from the application's notifier to the current activity
 * when that activity implements INotificationReceiver, and queues payloads it could not show. The
 * queue is drained on the main thread whenever the current-activity stream emits a receiver. Start
 * wires both subscriptions, Stop drops them and discards queued payloads, and Dispose stops and
 * then releases the subscription holder.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Notifications;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views
{
    public class GarvivikNotificationObserver : IDisposable
    {
        private readonly SerialDisposable _subscriber = new SerialDisposable();
        private readonly ConcurrentQueue<InAppNotificationPayload> _cachedPayloads
            = new ConcurrentQueue<InAppNotificationPayload>();
        
        public void Start()
        {
            var notifierSubscription = GarvivikApplication.Current.GarvivikNotification.Notifier
                .Subscribe(Dispatch);
            var receiverSubscription = PlatformGarvivikApplication.Current.CurrentActivity
                .OfType<INotificationReceiver>()
                .ObserveOnMainThread()
                .Subscribe(x =>
                {
                    while (_cachedPayloads.TryDequeue(out var payload))
                    {
                        x.ShowInAppNotification(payload);
                    }
                });
            // Assigning to the SerialDisposable disposes any previous pair, so calling Start twice
            // leaves only one live notifier and receiver subscription.
            _subscriber.Disposable = StableCompositeDisposable.Create(notifierSubscription, receiverSubscription);
        }

        public void Stop()
        {
            // Setting null disposes the current subscriptions but keeps the holder usable, so
            // Start can be called again.
            _subscriber.Disposable = null;
            _cachedPayloads.Clear();
        }

        private void Dispatch(InAppNotificationPayload payload)
        {
            UIDispatcher.DispatchAndForget(() =>
            {
                // With no current activity, or one that is not a receiver, shown is false and the
                // payload waits in the queue.
                var shown = (PlatformGarvivikApplication.Current.CurrentActivity.Value as INotificationReceiver)
                        ?.ShowInAppNotification(payload)
                    ?? false;
                if (!shown)
                {
                    _cachedPayloads.Enqueue(payload);
                }
            });
        }
        
        public void Dispose()
        {
            Stop();
            _subscriber.Dispose();
        }
    }
}
