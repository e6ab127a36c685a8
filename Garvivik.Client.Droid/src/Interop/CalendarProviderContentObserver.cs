/*
 * Turns Android calendar-provider change signals into refreshes of the app's calendar data.
 * Changes under the Instances content URI and provider-changed broadcasts for the calendar
 * authority both enter OnChange and are pushed into one subject. External changes are batched by
 * BufferCalm over a 60-second interval and then trigger one refresh, while self changes refresh at
 * once. BeginUpdate returns a disposable that drops external notifications while it is held and
 * sends one self change when it is disposed. Register and UnRegister bracket the period in which
 * signals arrive, and Cleanup ends the subscriptions.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Interop;
using Garvivik.Client.Reactive.Linq;
using Garvivik.Shared.Disposables;
using Uri = Android.Net.Uri;

namespace Garvivik.Client.Droid.Interop {
    public class CalendarProviderContentObserver : ContentObserver, ICleanable {
        private readonly Context _context;
        private readonly Subject<(bool selfChange, Uri uri)> _subject = new Subject<(bool selfChange, Uri uri)>();
        private readonly BroadcastReceiver _broadcastReceiver;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Count of open UpdateSuppressor instances; above zero, external changes are dropped. It
        /// is changed only through Interlocked, so concurrent increments and decrements are not
        /// lost.
        /// </summary>
        private int _isUpdateLocked;
        private readonly int _intervalSeconds = 60;

        public CalendarProviderContentObserver([NotNull] Context context) : base(new Handler(Looper.MainLooper)) {
            _context = context;
            _broadcastReceiver = new ProviderChangedListener(this);
            Initialize();
        }

        public CalendarProviderContentObserver(Handler handler, [NotNull] Context context) : base(handler) {
            _context = context;
            _broadcastReceiver = new ProviderChangedListener(this);
            Initialize();
        }

        /// <summary>
        /// Used when the runtime wraps an existing Java handle. It takes the application context
        /// and, unlike the other constructors, does not call Initialize, so no refresh
        /// subscriptions exist on such an instance.
        /// </summary>
        public CalendarProviderContentObserver(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {
            _context = Android.App.Application.Context;
            _broadcastReceiver = new ProviderChangedListener(this);
        }

        private void Initialize() {
            // External changes: each batch released by BufferCalm produces a single Refresh,
            // however many notifications it holds.
            _subject
                .Where(x => !x.selfChange)
                .BufferCalm(TimeSpan.FromSeconds(_intervalSeconds))
                .Subscribe(
                      x => {
                          // ToLookup groups the batch by (uri, selfChange), so repeated
                          // notifications for one URI are logged once while Count gives the total;
                          // a null URI appears as an empty string.
                          Logger.Info(
                              $"Refreshing. OnChange args has {string.Join(", ", x.ToLookup(y => (y.uri?.ToString() ?? "", y.selfChange)).Select(y => $"Uri: {y.Key.Item1} / SelfChange: {y.Key.Item2}"))} (Count: {x.Count}) .");
                          Refresh();
                      })
                .AddTo(_disposables);

            // Self changes, such as the one UpdateSuppressor sends on dispose, are not batched and
            // refresh at once.
            _subject
                .Where(x => x.selfChange)
                .Subscribe(x => {
                    Logger.Info($"Refreshing. OnChange args has {$"Uri: {x.uri} / SelfChange: {x.selfChange}"} .");
                    Refresh();
                })
                .AddTo(_disposables);

            // Refreshes the calendar list for the current calendar set and reloads the set's items
            // only when that refresh reports a change; provider items are refetched in either
            // case. Exceptions are logged here, so they do not escape the subscriber into the
            // caller of OnNext.
            static void Refresh() {
                try {
                    if (PlatformGarvivikApplication.Current.CalendarProviderCalendarService.Calendars.Refresh(GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarSetId)) {
                        Logger.Info("Calendar set has been changed.");
                        GarvivikApplication.Current.Calendar.CalendarSetItems.Reload();
                    }
                    ExternalCalendarHelper.RefetchAllExternalItems<CalendarProviderCalendarItemProvider>();
                }
                catch (Exception e) {
                    Logger.Error(e);
                }
            }
        }

        public override void OnChange(bool selfChange, Uri uri) {
            // Non-self notifications are discarded while any suppressor is open; self
            // notifications always pass.
            if (!selfChange && _isUpdateLocked > 0) {
                return;
            }
            _subject.OnNext((selfChange, uri));
        }

        public void Register() {
            // notifyForDescendants is true, so changes under any child URI of the Instances table
            // also arrive.
            _context.ContentResolver.RegisterContentObserver(
                CalendarContract.Instances.ContentUri,
                true,
                this);
            // Provider-changed broadcasts for the calendar authority go through the same OnChange
            // path as external changes.
            var filter = new IntentFilter(Intent.ActionProviderChanged);
            filter.AddDataScheme("content");
            filter.AddDataAuthority("com.android.calendar", null);
            _context.RegisterReceiver(
                _broadcastReceiver,
                filter);
        }

        public void UnRegister() {
            _context.ContentResolver.UnregisterContentObserver(this);
            _context.UnregisterReceiver(_broadcastReceiver);
        }

        public void Cleanup() {
            _disposables.Dispose();
        }

        /// <summary>
        /// Lets the observer receive notifications caused by its own changes, which feed the
        /// immediate-refresh branch.
        /// </summary>
        public override bool DeliverSelfNotifications() => true;

        /// <summary>
        /// The returned suppressor must be disposed to release the lock; until then external
        /// changes are ignored.
        /// </summary>
        public UpdateSuppressor BeginUpdate() => new UpdateSuppressor(this);
        private void OnChangeLock() => Interlocked.Increment(ref _isUpdateLocked);
        private void OnChangeRelease() => Interlocked.Decrement(ref _isUpdateLocked);

        private class ProviderChangedListener : BroadcastReceiver {
            private readonly CalendarProviderContentObserver _calendarProviderContentObserver;

            public ProviderChangedListener(CalendarProviderContentObserver calendarProviderContentObserver) {
                _calendarProviderContentObserver = calendarProviderContentObserver;
            }

            /// <summary>
            /// A null intent is ignored; otherwise its Data, which may be null, is forwarded as an
            /// external change.
            /// </summary>
            public override void OnReceive(Context? context, Intent? intent) {
                if (intent is null) {
                    return;
                }
                _calendarProviderContentObserver.OnChange(false, intent.Data);
            }
        }

        public class UpdateSuppressor : IDisposable {
            private readonly CalendarProviderContentObserver _calendarProviderContentObserver;

            public UpdateSuppressor(CalendarProviderContentObserver calendarProviderContentObserver) {
                _calendarProviderContentObserver = calendarProviderContentObserver;
                _calendarProviderContentObserver.OnChangeLock();
            }

            public void Dispose() {
                // Subject delivers synchronously, so the immediate Refresh completes inside this
                // call, before the count drops and external notifications are accepted again.
                _calendarProviderContentObserver.OnChange(true, null);
                _calendarProviderContentObserver.OnChangeRelease();
            }
        }
    }
}
