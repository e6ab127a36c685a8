namespace Garvivik.Client
{
    using System;
    using System.Reactive.Concurrency;

    public sealed partial class ClockProvider
    {
        /// <summary>
        /// Schedules the next DateChanged for the coming local midnight, replacing any earlier
        /// schedule; with notifyNow the change is also published at once.
        /// </summary>
        private void ResetDateChanged(bool notifyNow)
        {
            if (notifyNow) this._dateChanged.OnNext(this.Now());

            var now = DateTimeOffset.Now;
            var nextMidnight = new DateTimeOffset(now.Date.AddDays(1), now.Offset);
            this._dateChangedObservable.Disposable =
                Scheduler.Default.Schedule(nextMidnight - now, () => this.ResetDateChanged(true));
        }
    }
}
