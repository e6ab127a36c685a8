/*
 * Common base for platform system notifiers, tying each notifier to a NotificationQueue that
 * receives entries from it. The queue gets this instance as its entry provider, so the abstract
 * enumeration methods here are what it draws from. Start runs the queue first, then the subclass's
 * StartCore, and only then raises IsStarted. Disposal disposes the queue.
 */
using System.Reactive.Linq;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Client.Reactive.Linq;
using System.Collections.Generic;
using System;
using System.Reactive.Disposables;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Notifications
{
    public abstract class SystemNotifierBase<TEntry> : ISystemNotifier, IDisposable, INotificationEntryProvider<TEntry> where TEntry : NotificationEntry
    {
        /// <summary>
        /// Read-only view of the backing property, which stays false until Start completes both
        /// startup steps.
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsStarted => _isStarted;

        private readonly ReactiveProperty<bool> _isStarted = new ReactiveProperty<bool>(false);

        public abstract void Initialize();

        public NotificationQueue<TEntry> Queue { get; }

        protected SystemNotifierBase()
        {
            // The notifier passes itself as the entry provider, so the queue calls back into the
            // abstract enumerate methods.
            Queue = new NotificationQueue<TEntry>(this);
        }

        public void Start()
        {
            Queue.Start();
            StartCore();
            // Raised last, so observers see true only after both the queue and StartCore have
            // started.
            _isStarted.Value = true;
        }
        protected abstract void StartCore();

        public abstract void PrepareForForeground();
        public abstract void PrepareForBackground();

        public abstract NotificationEntryRule GetEntryRule(NotificationEntryRuleSource source);

        public abstract IEnumerable<TEntry> EnumerateNotificationEntries(CalendarDay day);
        public abstract IEnumerable<TEntry> EnumerateFillerNotificationEntries(UserDateTime now, UserDate rangeEnd, int maxCount);

        /// <summary>
        /// Disposing the queue is the only cleanup here; the disposing flag is not consulted.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Queue . Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
