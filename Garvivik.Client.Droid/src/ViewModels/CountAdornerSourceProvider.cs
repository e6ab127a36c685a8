/*
 * Counts the schedules and tasks that match the display options on each day of the given weeks,
 * and publishes these counts as adorner data. The constructor loads the days, fills the initial
 * counts and subscribes to every day's Updated stream. Current gives a snapshot as an Add event,
 * Updated streams Update events with changed counts, and GetRemoveSource builds the Remove event.
 * Dispose ends the day subscription and disposes the subject.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Droid.Views.Calendar;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.ViewModels
{
	public partial class CountAdornerSourceProvider : IAdornerSourceProvider<CountAdornerData>, IDisposable
	{
		/// <summary>
		/// Days whose count is zero are left out of the snapshot dictionary, so a day with no
		/// matching items has no entry.
		/// </summary>
		public CountAdornerData Current { get => new CountAdornerData(this._weeks, CalendarAdornerContainerEvent.Add, this._counts.Where(x => x.Value > 0).ToDictionary(x => x.Key, x => x.Value), false); }
		public IObservable<CountAdornerData> Updated => this._source.AsObservable();
		private static readonly TimeSpan _updateDueTime = TimeSpan.FromMilliseconds(500);
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		private readonly IReadOnlyList<UserWeek> _weeks;
		private readonly CalendarDisplayOptions _options;
		private readonly IReadOnlyDictionary<UserDate, CalendarDay> _days;
		private readonly Dictionary<UserDate, int> _counts = new Dictionary<UserDate, int>();
		private readonly Subject<CountAdornerData> _source = new Subject<CountAdornerData>();
		public CountAdornerSourceProvider(IReadOnlyList<UserWeek> weeks, CalendarDisplayOptions? options = null)
		{
			this._weeks = weeks;
			this._options = options.GetValueOrDefault();
			this._days = weeks.SelectMany(x => GarvivikApplication.Current.Calendar.GetDays(x.Term)).ToDictionary(x => x.Key, x => x.Value);
			foreach (var day in this._days)
			{
				this._counts[day.Key] = this.CountEvents(day.Key);
			}
			// Changes are split by urgency: non-urgent ones are gathered into batches by
			// BufferCalm with a 500 ms due time, and each urgent one passes alone as a one-item
			// array. Each batch becomes an Update keyed by date through ToDistinctedDictionary,
			// and it is marked urgent if any item in it is urgent. TakeWhile ends the pipeline
			// once the subject has been disposed.
			this._disposables.Add(this._days.Select(x => x.Value.Updated).Merge().Select(x => new
			{
				day = x.Day,
				urgent = x.IsUrgent,
				count = this.CountEvents(x.Day.Date)
			}).GroupBy(x => x.urgent).SelectMany(x => x.Key == false
				? x.BufferCalm(_updateDueTime)
				: x.Select(xs => new[] { xs })
			).TakeWhile(x => this._source.IsDisposed == false).Select(x => new CountAdornerData(this._weeks, CalendarAdornerContainerEvent.Update, x.ToDistinctedDictionary(xs => xs.day.Date, xs => xs.count), x.Any(y => y.urgent))).Subscribe(x => this._source.OnNext(x)));
		}
		public CountAdornerData GetRemoveSource() => new CountAdornerData(this._weeks, CalendarAdornerContainerEvent.Remove, null!, false);
		private int CountEvents(UserDate date)
		{
			// A date outside the loaded weeks has no day entry and counts as zero.
			var day = this._days.GetValueOrDefault(date);
			if (day is null)
			{
				return 0;
			}

			return day.Schedules.Count(x => SchedulePredicate(x)) + day.Tasks.Count(x => TaskPredicate(x));
		}
		private bool SchedulePredicate(ISchedule x) => this._options.IsMatch(x);
		private bool TaskPredicate(ITermedTask x) => this._options.IsMatch(x);
		public void Dispose()
		{
			this._disposables.Dispose();
			this._source.Dispose();
		}
	}
}
