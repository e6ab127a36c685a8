/*
 * Hands out snapshots of the local system time and tracks the machine's UTC offset.
 * UpdateUtcOffset, Start and Stop each call ResetDateChanged with a flag saying whether the user
 * date moved since the last known point. Stop drops the current subscription and records when it
 * stopped, and Start compares the current date against that record.
 */
namespace Garvivik.Client
{
    using System;
    using System.Reactive.Concurrency;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using Shared;

    public sealed partial class ClockProvider : IDisposable
    {
        /// <summary>
        /// Holds at most one subscription at a time. Assigning a new one disposes the previous one,
        /// and Stop clears it by assigning null.
        /// </summary>
        private readonly SerialDisposable _dateChangedObservable = new SerialDisposable();

        private readonly Subject<IClock> _dateChanged = new Subject<IClock>();

        /// <summary>
        /// Set by Stop and cleared by Start. While it is null the provider counts as running, so
        /// Start does nothing unless Stop ran first.
        /// </summary>
        private IClock _whenStopped;

        public TimeSpan Difference { get; } = TimeSpan.Zero;

        public TimeSpan UtcOffset { get; private set; } = DateTimeOffset.Now.Offset;

        internal ClockProvider()
        {
            ResetDateChanged(false);
        }

        public IObservable<IClock> DateChanged => this._dateChanged;

        public IClock Now() => new Clock(DateTimeOffset.Now);

        public IClock RealNow() => new Clock(DateTimeOffset.Now);

        /// <summary>
        /// Offset in whole minutes, truncated. For example, +09:00 gives 540.
        /// </summary>
        public int TimeZone => (int)UtcOffset.TotalMinutes;

        public (TimeSpan oldOffset, TimeSpan newOffset) UpdateUtcOffset()
        {
            var oldValue = this.UtcOffset;
            var oldDate = this.Now().UserDate;
            // Without clearing the cached zone data, DateTimeOffset.Now could keep using the old
            // offset after a system time-zone change.
            TimeZoneInfo.ClearCachedData();
            this.UtcOffset = DateTimeOffset.Now.Offset;
            this.ResetDateChanged(this.Now().UserDate != oldDate);

            return (oldValue, this.UtcOffset);
        }

        public void Start()
        {
            if (this._whenStopped == null) return;
            // The flag is true when the date rolled over while stopped, for example stopping at
            // 23:50 and starting again after midnight.
            this.ResetDateChanged(this.Now().UserDate != this._whenStopped.UserDate);
            this._whenStopped = null;
        }

        public void Stop()
        {
            this._dateChangedObservable.Disposable = null;
            this._whenStopped = this.Now();
        }

        public void Dispose()
        {
            this._dateChangedObservable.Dispose();
            this._dateChanged.Dispose();
        }

        private class Clock : IClock
        {
            internal Clock(DateTimeOffset now) => this.DateTimeOffset = now;

            public DateTime DateTime => this.DateTimeOffset.DateTime;

            public JstClientDateTime ClientDateTime => new JstClientDateTime(this.DateTimeOffset);

            public UserDateTime UserDateTime => new UserDateTime(this.DateTimeOffset.DateTime);

            public UserDate UserDate => new UserDate(this.DateTimeOffset.Year, this.DateTimeOffset.Month,
                this.DateTimeOffset.Day);

            public UserTime UserTime => new UserTime(this.DateTimeOffset.TimeOfDay);

            public DateTimeOffset DateTimeOffset { get; }
        }
    }
}
