/*
 * Collects all stamps on the days of the given weeks and republishes the whole list when any day
 * changes. The constructor loads each week's days, takes an initial stamp list and subscribes to
 * every day's Updated stream. Current exposes the latest list as an Add event, and Updated streams
 * Update events.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
	public class StampAdornerSourceProvider : IAdornerSourceProvider<StampAdornerData>, IDisposable
	{
		public StampAdornerData Current { get => new StampAdornerData(this._weeks, CalendarAdornerContainerEvent.Add, this._stamps, false); }
		public IObservable<StampAdornerData> Updated => this._source.AsObservable();
		private static readonly TimeSpan _weeksUpdateDueTime = TimeSpan.FromMilliseconds(500);
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		private readonly IReadOnlyList<UserWeek> _weeks;
		private readonly IReadOnlyDictionary<UserDate, CalendarDay>[] _days;
		private readonly Subject<StampAdornerData> _source = new Subject<StampAdornerData>();
		private IReadOnlyList<Stamp> _stamps;
		public StampAdornerSourceProvider(IReadOnlyList<UserWeek> weeks)
		{
			this._weeks = weeks;
			this._days = weeks.Select(x => GarvivikApplication.Current.Calendar.GetDays(x.Term)).ToArray();
			this._stamps = this.GetStamps();

			// Non-urgent changes are throttled to one refresh after 500 ms of quiet, while each
			// urgent change refreshes at once. The boolean passed on marks whether the refresh is
			// urgent.
			var disposable = this._days
				.SelectMany(x => x.Values)
				.Select(x => x.Updated)
				.Merge()
				.GroupBy(x => x.IsUrgent)
				.SelectMany(
					xs => xs.Key == false
						? xs.Throttle(_weeksUpdateDueTime).Select(x => false)
						: xs.Select(x => true))
				.Subscribe(x => this.UpdateStamps(x));

			this._disposables.Add(disposable);
		}
		public StampAdornerData GetRemoveSource()
		{
			return new StampAdornerData(this._weeks, CalendarAdornerContainerEvent.Remove, null!, false);
		}
		private void UpdateStamps(bool isUrgent)
		{
			// Skips the refresh once Dispose has disposed the subject, because OnNext on a
			// disposed Subject throws.
			if (this._source.IsDisposed)
			{
				return;
			}

			// The whole list is rebuilt rather than patched, so Current returns the latest state
			// after each refresh.
			this._stamps = this.GetStamps();
			this._source.OnNext(new StampAdornerData(this._weeks, CalendarAdornerContainerEvent.Update, this._stamps, isUrgent));
		}
		private Stamp[] GetStamps()
		{
			return this._days.SelectMany(x => x.Values).SelectMany(x => x.Stamps).ToArray();
		}
		public void Dispose()
		{
			this._disposables.Dispose();
			this._source.Dispose();
		}
	}
}
