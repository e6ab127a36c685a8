/*
 * Abstract base for one calendar perspective, whose subclasses push dates in through
 * SetCurrentDate. The date is held in a private reactive property and exposed as CurrentDate,
 * which lets through only dates between Calendar.FirstDate and Calendar.LastDate. CurrentMonth is
 * derived from that filtered stream. A parent view model can read CurrentDate, CurrentMonth and
 * DateForAnotherPerspective, and can call SetInitialDateAsync when switching perspectives.
 */
using System.Reactive.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Client.Diagnostics;
using JetBrains.Annotations;
using MessagePack;
namespace Garvivik.Client.Droid.ViewModels
{
    public abstract class CalendarPerspectiveViewModelBase<TSerializable> : MessagePackViewModelBase<TSerializable>, ICalendarPerspectiveViewModel

    {
        public abstract CalendarPerspectiveType PerspectiveType { get; }
        /// <summary>
        /// CalendarViewModel.RegisterCurrentChildAsync reads this from the outgoing perspective and
        /// passes it to the incoming one's SetInitialDateAsync.
        /// </summary>
        public abstract UserDate DateForAnotherPerspective { get; }
        public IReadOnlyReactiveProperty<UserDate> CurrentDate { get; }
        public IReadOnlyReactiveProperty<UserMonth> CurrentMonth { get; }
        /// <summary>
        /// Defaults to the Prepared state, so a perspective is showable once preparation completes
        /// unless a subclass overrides this.
        /// </summary>
        public virtual IReadOnlyReactiveProperty<bool> CanShow => Prepared;

        private readonly ReactiveProperty<UserDate> _currentDate;

        protected CalendarPerspectiveViewModelBase(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            _currentDate = new ReactiveProperty<UserDate>();
            // Out-of-range dates are dropped rather than clamped: setting a date after
            // Calendar.LastDate leaves CurrentDate at its last in-range value.
            CurrentDate = _currentDate.Where(x => Calendar.FirstDate <= x && x <= Calendar.LastDate).ToReadOnlyReactiveProperty();
            // Because it is built on the filtered CurrentDate, the month only changes when an
            // in-range date passes the filter.
            CurrentMonth = CurrentDate.Select(x => x.ToMonth()).ToReadOnlyReactiveProperty();
        }

        public virtual void OnEntered()
        {
        }

        public virtual void OnLeaving()
        {
        }

        public abstract Task SetInitialDateAsync(UserDate dateInterested);

        /// <summary>
        /// The only write path into the date, so every update goes through the range filter above.
        /// </summary>
        protected void SetCurrentDate(UserDate date)
        {
            _currentDate.Value = date;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // When called from a finalizer, managed reactive properties are left alone.
            if (!disposing)
                return;

            _currentDate.Dispose();
        }
    }
}
