/*
 * Keeps an editable start and end for a time range, plus an all-day flag, the field being edited
 * and a single pending digit typed on a time keypad. Hour and minute properties combine into
 * times, and each date plus its time combines into an instant. The four text properties show the
 * pending digit for the targeted field and a two-digit value for the others. InputTime turns keys
 * into values through TryConsumeInputAsHour or TryConsumeInputAsMinute, then calls an Update
 * method that moves or clamps the other end and advances the target. Changing the target first
 * commits any pending digit. AutoCompleted publishes a Result once the last field is entered.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Logics.Domains
{
	public class DateTimeEditor : IDisposable
	{
		/// <summary>
		/// Fields in edit order: keypad entry moves StartHours to StartMinutes to EndHours to
		/// EndMinutes, and all-day mode uses only StartDate and EndDate.
		/// </summary>
		public enum EditTarget
		{
			StartDate   = 1,
			StartHours  = 2,
			StartMinutes = 3,
			EndDate     = 4,
			EndHours    = 5,
			EndMinutes  = 6,
		}

		/// <summary>
		/// Immutable snapshot handed out by GetResult and AutoCompleted; when built by GetResult,
		/// StartsAt is never later than EndsAt.
		/// </summary>
		public class Result
		{
			public bool IsAllday { get; }
			public UserDateTime StartsAt { get; }
			public UserDateTime EndsAt { get; }
			
			public Result(bool isAllday, UserDateTime startsAt, UserDateTime endsAt)
			{
				IsAllday = isAllday;
				StartsAt = startsAt;
				EndsAt = endsAt;
			}
		}

		/// <summary>
		/// Owns the derived properties built in the constructor so Dispose tears down their
		/// subscriptions together.
		/// </summary>
		private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

		private readonly ReactiveProperty<bool>         _isAllday      = new ReactiveProperty<bool>();

		private readonly ReactiveProperty<UserDate>     _startDate     = new ReactiveProperty<UserDate>();
		private readonly ReactiveProperty<int>          _startHours    = new ReactiveProperty<int>();
		private readonly ReactiveProperty<int>          _startMinutes  = new ReactiveProperty<int>();

		private readonly ReactiveProperty<UserDate>     _endDate       = new ReactiveProperty<UserDate>();
		private readonly ReactiveProperty<int>          _endHours      = new ReactiveProperty<int>();
		private readonly ReactiveProperty<int>          _endMinutes    = new ReactiveProperty<int>();

		private readonly ReactiveProperty<EditTarget>   _target        = new ReactiveProperty<EditTarget>();
		/// <summary>
		/// Set only by CreateUndefined; together with _startDateChanged it lets an all-day end-date
		/// pick drag the start date along until the user sets a start explicitly.
		/// </summary>
		private readonly bool _startedFromUndefined;
		private bool _startDateChanged;

		/// <summary>
		/// First digit of a two-digit entry, held until a second key completes it or
		/// CompleteIfNeeded commits it alone; null when nothing is pending.
		/// </summary>
		private readonly ReactiveProperty<int?>         _incompletedValue
			= new ReactiveProperty<int?>();

		/// <summary>
		/// Fires from UpdateEndDate in all-day mode and from UpdateEndMinutes, in both cases only
		/// when updateTarget is true, signalling that entry is finished.
		/// </summary>
		private readonly Subject<Result>                _autoCompleted = new Subject<Result>();

		public IReadOnlyReactiveProperty<bool>      IsAllday    => _isAllday;

		public IReadOnlyReactiveProperty<UserDate>  StartDate   => _startDate;
		private IReadOnlyReactiveProperty<UserTime>     StartTime   { get; }
		private IReadOnlyReactiveProperty<UserDateTime> StartsAt    { get; }

		public IReadOnlyReactiveProperty<UserDate>  EndDate     => _endDate;
		private IReadOnlyReactiveProperty<UserTime>     EndTime     { get; }
		private IReadOnlyReactiveProperty<UserDateTime> EndsAt      { get; }

		public IReadOnlyReactiveProperty<EditTarget>    Target      => _target;
		public IObservable<Result>                      AutoCompleted => _autoCompleted;

		public IReadOnlyReactiveProperty<string> StartHoursText     { get; }
		public IReadOnlyReactiveProperty<string> StartMinutesText   { get; }
		public IReadOnlyReactiveProperty<string> EndHoursText       { get; }
		public IReadOnlyReactiveProperty<string> EndMinutesText     { get; }

		/// <summary>
		/// UpdateTarget runs before the derived properties exist; this works because the pending
		/// digit is still null, so CompleteIfNeeded never reaches the Update methods that read
		/// StartsAt or EndsAt.
		/// </summary>
		private DateTimeEditor(
			bool        isAllday,
			UserDate    startDate,
			int         startHours,
			int         startMinutes,
			UserDate    endDate,
			int         endHours,
			int         endMinutes,
			EditTarget  target,
			bool        startedFromUndefined = false)
		{
			this._isAllday.Value = isAllday;
			this._startDate.Value = startDate;
			this._startHours.Value = startHours;
			this._startMinutes.Value = startMinutes;
			this._endDate.Value = endDate;
			this._endHours.Value = endHours;
			this._endMinutes.Value = endMinutes;
			this._startedFromUndefined = startedFromUndefined;
			UpdateTarget(target);
			
			// StartTime and EndTime rebuild a UserTime whenever either the hour or the minute
			// changes; StartsAt and EndsAt then add that time to the matching date.
			StartTime = Observable
				.CombineLatest(_startHours, _startMinutes, (hours, minutes) => new UserTime(new TimeSpan(hours, minutes, 0)))
				.ToReadOnlyReactiveProperty()
				.AddTo(_lifetimeDisposables);
			StartsAt = Observable
				.CombineLatest(StartDate, StartTime, (date, time) => date.Add(time))
				.ToReadOnlyReactiveProperty()
				.AddTo(_lifetimeDisposables);

			EndTime = Observable
				.CombineLatest(_endHours, _endMinutes, (hours, minutes) => new UserTime(new TimeSpan(hours, minutes, 0)))
				.ToReadOnlyReactiveProperty()
				.AddTo(_lifetimeDisposables);
			EndsAt = Observable
				.CombineLatest(EndDate, EndTime, (date, time) => date.Add(time))
				.ToReadOnlyReactiveProperty()
				.AddTo(_lifetimeDisposables);

			// Shows the raw pending digit only while StartHours is the target: a pending 1
			// displays as "1", otherwise 9 displays as "09". DistinctUntilChanged drops repeated
			// identical strings.
			StartHoursText = Observable.CombineLatest(
					_startHours,
					_incompletedValue,
					Target.Select(x => x == EditTarget.StartHours),
					(completedValue, incomplatedValue, isTarget) =>
					{
						if (!isTarget || incomplatedValue == null)
							return completedValue.ToString("00");
						else
							return incomplatedValue.Value.ToString();
					})
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty()
				.AddTo(_lifetimeDisposables);
			StartMinutesText = Observable.CombineLatest(
					_startMinutes,
					_incompletedValue,
					Target.Select(x => x == EditTarget.StartMinutes),
					(completedValue, incomplatedValue, isTarget) =>
					{
						if (!isTarget || incomplatedValue == null)
							return completedValue.ToString("00");
						else
							return incomplatedValue.Value.ToString();
					})
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty()
				.AddTo(_lifetimeDisposables);
			EndHoursText = Observable.CombineLatest(
					_endHours,
					_incompletedValue,
					Target.Select(x => x == EditTarget.EndHours),
					(completedValue, incomplatedValue, isTarget) =>
					{
						if (!isTarget || incomplatedValue == null)
							return completedValue.ToString("00");
						else
							return incomplatedValue.Value.ToString();
					})
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty()
				.AddTo(_lifetimeDisposables);
			EndMinutesText = Observable.CombineLatest(
					_endMinutes,
					_incompletedValue,
					Target.Select(x => x == EditTarget.EndMinutes),
					(completedValue, incomplatedValue, isTarget) =>
					{
						if (!isTarget || incomplatedValue == null)
							return completedValue.ToString("00");
						else
							return incomplatedValue.Value.ToString();
					})
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty()
				.AddTo(_lifetimeDisposables);
		}

		/// <summary>
		/// Starts at the next full hour after the clock reading and ends one hour after that;
		/// all-day mode is on and EndDate is the target.
		/// </summary>
		public static DateTimeEditor CreateUndefined()
		{
			var nowDateTime = GarvivikApplication.Current.Clock.Now().UserDateTime;
			var startDate = nowDateTime.Date;
			var endDate = startDate;
			// At hour 23 no hour is added, which keeps the start within the same day: 14:35 gives
			// 15, but 23:10 gives 23.
			var startHours = nowDateTime.Hour + (nowDateTime.Hour < 23 ? 1 : 0);
			var startMinutes = 0;
			var endDateDide = startDate;
			// For example, a start of 15:00 gives an end of 16:00; AddInDay supplies the time of
			// day after adding one hour.
			var endDateTime = new UserTime(new TimeSpan(startHours, startMinutes, 0)).AddInDay(TimeSpan.FromHours(1));
			var endHours = endDateTime.TimeSpan.Hours;
			var endMinutes = endDateTime.TimeSpan.Minutes;
			var target = EditTarget.EndDate;

			return new DateTimeEditor(
				true,
				endDate,
				startHours,
				startMinutes,
				endDateDide,
				endHours,
				endMinutes,
				target,
				true);
		}

		/// <summary>
		/// If startsAt is later than endsAt, the start is clamped to the end. Minute targets become
		/// hour targets when not all-day, so time entry always begins at the hour.
		/// </summary>
		public static DateTimeEditor CreateDefined(
			bool isAllday,
			UserDateTime startsAt,
			UserDateTime endsAt,
			EditTarget target)
		{
			if (startsAt > endsAt)
				startsAt = endsAt;

			var startDate = startsAt.Date;
			var startTime = startsAt.TimeOfDay;
			var endDate = endsAt.Date;
			var endTime = endsAt.TimeOfDay;

			if (!isAllday)
			{
				if (target == EditTarget.StartMinutes)
					target = EditTarget.StartHours;
				if (target == EditTarget.EndMinutes)
					target = EditTarget.EndHours;
			}

			return new DateTimeEditor(
				isAllday,
				startDate,
				startTime.TimeSpan.Hours,
				startTime.TimeSpan.Minutes,
				endDate,
				endTime.TimeSpan.Hours,
				endTime.TimeSpan.Minutes,
				target);
		}

		/// <summary>
		/// Reads the combined instants without changing state, and clamps a later start to the end
		/// in the returned snapshot only.
		/// </summary>
		public Result GetResult()
		{
			var isAllday = IsAllday.Value;
			var startsAt = StartsAt.Value;
			var endsAt = EndsAt.Value;

			if (startsAt > endsAt)
				startsAt = endsAt;

			return new Result(isAllday, startsAt, endsAt);
		}

		/// <summary>
		/// Turning all-day on keeps the current target but maps it to a date target; turning it off
		/// restarts entry at StartHours.
		/// </summary>
		public void UpdateIsAllday(bool isAllday)
		{
			if (IsAllday.Value == isAllday)
				return;

			if (isAllday)
			{
				this._isAllday.Value = true;
				UpdateTarget(Target.Value);
			}
			else
			{
				this._isAllday.Value = false;
				UpdateTarget(EditTarget.StartHours);
			}
		}

		/// <summary>
		/// Moving the start date shifts the end date by the same number of days, which keeps the
		/// span. For example, moving the start from the 10th to the 12th moves an end on the 11th
		/// to the 13th.
		/// </summary>
		public void UpdateStartDate(UserDate startDate, bool updateTarget)
		{
			// The difference must be taken before the start is overwritten.
			var spanDays = startDate - StartDate.Value;
			this._startDate.Value = startDate;
			// Marks an explicit start choice, so later all-day end-date picks no longer drag the
			// start along.
			this._startDateChanged = true;
			if (spanDays != 0)
				this._endDate.Value = this._endDate.Value.AddDays(spanDays);

			if (updateTarget)
				UpdateTarget(IsAllday.Value ? EditTarget.EndDate : EditTarget.StartHours);
		}

		/// <summary>
		/// All-day: the start never stays after the end, and in an editor from CreateUndefined
		/// whose start was never touched, the start follows the end. Timed: a start later than the
		/// new end snaps to the end's date and time.
		/// </summary>
		public void UpdateEndDate(UserDate endDate, bool updateTarget)
		{
			if (IsAllday.Value)
			{
				this._endDate.Value = endDate;
				if (StartDate.Value > endDate)
					this._startDate.Value = endDate;
				if (_startedFromUndefined && !_startDateChanged)
					this._startDate.Value = endDate;
				if (updateTarget)
					_autoCompleted.OnNext(GetResult());
			}
			else
			{
				this._endDate.Value = endDate;
				var startsAt = StartDate.Value.Add(StartTime.Value);
				var endsAt = endDate.Add(EndTime.Value);
				if (startsAt > endsAt)
				{
					this._startDate.Value = endsAt.Date;
					var endTime = endsAt.TimeOfDay;
					this._startHours.Value = endTime.TimeSpan.Hours;
					this._startMinutes.Value = endTime.TimeSpan.Minutes;
				}

				if (updateTarget)
					UpdateTarget(EditTarget.EndHours);
			}
		}

		/// <summary>
		/// Changing the start hour moves the end by the same amount: going from 9 to 11 turns an
		/// end of 10:00 into 12:00. The hour delta is taken from the old value before it is
		/// overwritten, and EndsAt is read after the update.
		/// </summary>
		private void UpdateStartHours(int startHours, bool updateTarget)
		{
			if (IsAllday.Value)
				Logger.Warn($"終日なのに時刻が変更されました。");

			var spanTimeSpan = TimeSpan.FromHours(startHours - _startHours.Value);
			this._startHours.SetValueAndForceNotify(startHours);

			var endsAt = EndsAt.Value.Add(spanTimeSpan);
			// 終日じゃないのに d日0時0分0秒 にしてるなら自動で1分戻す
			if (endsAt.TimeOfDay == UserTime.Zero && spanTimeSpan.TotalMilliseconds > 0.0)
			{
				// Example: moving the start from 22 to 23 with an end of 23:00 lands on 00:00, so
				// the end becomes 23:59 instead. A negative delta that lands on midnight is left
				// as it is.
				endsAt = endsAt.Add(TimeSpan.FromMinutes(-1));
			}

			// Date, hour and minute are rewritten from the adjusted instant, so an end pushed past
			// midnight rolls into the next date.
			this._endDate.Value = endsAt.Date;
			this._endHours.Value = endsAt.TimeOfDay.TimeSpan.Hours;
			this._endMinutes.Value = endsAt.TimeOfDay.TimeSpan.Minutes;

			if (updateTarget)
				UpdateTarget(EditTarget.StartMinutes);
		}

		/// <summary>
		/// Same shift-the-end rule as UpdateStartHours, in minutes; with updateTarget it moves on
		/// to EndHours.
		/// </summary>
		private void UpdateStartMinutes(int startMinutes, bool updateTarget)
		{
			if (IsAllday.Value)
				Logger.Warn($"終日なのに時刻が変更されました。");

			var spanTimeSpan = TimeSpan.FromMinutes(startMinutes - _startMinutes.Value);
			this._startMinutes.SetValueAndForceNotify(startMinutes);

			var endsAt = EndsAt.Value.Add(spanTimeSpan);
			// 終日じゃないのに d日0時0分0秒 にしてるなら自動で1分戻す
			if (endsAt.TimeOfDay == UserTime.Zero && spanTimeSpan.TotalMilliseconds > 0.0)
			{
				endsAt = endsAt.Add(TimeSpan.FromMinutes(-1));
			}

			this._endDate.Value = endsAt.Date;
			this._endHours.Value = endsAt.TimeOfDay.TimeSpan.Hours;
			this._endMinutes.Value = endsAt.TimeOfDay.TimeSpan.Minutes;

			if (updateTarget)
				UpdateTarget(EditTarget.EndHours);
		}

		/// <summary>
		/// Changing the end time never moves the end; instead a start later than the new end is
		/// pulled back to it. The end instant is rebuilt from EndDate and the new hour, rather than
		/// read from EndsAt.
		/// </summary>
		private void UpdateEndHours(int endHours, bool updateTarget)
		{
			if (IsAllday.Value)
				Logger.Warn($"終日なのに時刻が変更されました。");

			this._endHours.SetValueAndForceNotify(endHours);

			var startsAt = StartsAt.Value;
			var endsAt = EndDate.Value.Add(new UserTime(new TimeSpan(endHours, this._endMinutes.Value, 0)));
			if (startsAt > endsAt)
			{
				this._startDate.Value = endsAt.Date;
				var startTime = endsAt.TimeOfDay;
				this._startHours.Value = startTime.TimeSpan.Hours;
				this._startMinutes.Value = startTime.TimeSpan.Minutes;
			}

			if (updateTarget)
				UpdateTarget(EditTarget.EndMinutes);
		}

		/// <summary>
		/// Final step of keypad entry: with updateTarget it publishes the result instead of moving
		/// to another target.
		/// </summary>
		private void UpdateEndMinutes(int endMinutes, bool updateTarget)
		{
			if (IsAllday.Value)
				Logger.Warn($"終日なのに時刻が変更されました。");

			this._endMinutes.SetValueAndForceNotify(endMinutes);

			var startsAt = StartsAt.Value;
			var endsAt = EndDate.Value.Add(new UserTime(new TimeSpan(this._endHours.Value, endMinutes, 0)));
			if (startsAt > endsAt)
			{
				this._startDate.Value = endsAt.Date;
				var startTime = endsAt.TimeOfDay;
				this._startHours.Value = startTime.TimeSpan.Hours;
				this._startMinutes.Value = startTime.TimeSpan.Minutes;
			}

			if (updateTarget)
				_autoCompleted.OnNext(GetResult());
		}

		/// <summary>
		/// CompleteIfNeeded runs while _target still holds the old field, so a pending digit is
		/// applied to the field it was typed for. In all-day mode any end target collapses to
		/// EndDate and everything else to StartDate.
		/// </summary>
		public void UpdateTarget(EditTarget target)
		{
			CompleteIfNeeded();

			if (IsAllday.Value)
			{
				switch (target)
				{
					case EditTarget.EndDate:
					case EditTarget.EndHours:
					case EditTarget.EndMinutes:
						this._target.Value = EditTarget.EndDate;
						break;
					default:
						this._target.Value = EditTarget.StartDate;
						break;
				}
			}
			else
			{
				this._target.Value = target;
			}
		}

		/// <summary>
		/// Keys are ignored when the target is a date. A consumed key clears the pending digit
		/// before the Update call; otherwise the Update call's own UpdateTarget would commit that
		/// digit a second time. An unconsumed digit becomes the pending digit, and an unconsumed 30
		/// or 00 key is dropped.
		/// </summary>
		public void InputTime(TimeKeyboardInput input)
		{
			switch (Target.Value)
			{
				// 時刻の変更
				case EditTarget.StartHours:
				{
					if (TryConsumeInputAsHour(input, _incompletedValue.Value, out var hourValue))
					{
						this._incompletedValue.Value = null;
						UpdateStartHours(hourValue, true);
					}
					else if (InputToValue(input) is int i2)
					{
						this._incompletedValue.Value = i2;
					}

					break;
				}
				
				case EditTarget.StartMinutes:
				{
					if (TryConsumeInputAsMinute(input, _incompletedValue.Value, out var minuteValue))
					{
						this._incompletedValue.Value = null;
						UpdateStartMinutes(minuteValue, true);
					}
					else if (InputToValue(input) is int i2)
					{
						this._incompletedValue.Value = i2;
					}

					break;
				}
				
				case EditTarget.EndHours:
				{
					if (TryConsumeInputAsHour(input, _incompletedValue.Value, out var hourValue))
					{
						this._incompletedValue.Value = null;
						UpdateEndHours(hourValue, true);
					}
					else if (InputToValue(input) is int i2)
					{
						this._incompletedValue.Value = i2;
					}

					break;
				}
				
				case EditTarget.EndMinutes:
				{
					if (TryConsumeInputAsMinute(input, _incompletedValue.Value, out var minuteValue))
					{
						this._incompletedValue.Value = null;
						UpdateEndMinutes(minuteValue, true);
					}
					else if (InputToValue(input) is int i2)
					{
						this._incompletedValue.Value = i2;
					}

					break;
				}
			}
		}

		/// <summary>
		/// Applies a lone pending digit as the whole value without advancing the target. For
		/// example, a pending 1 on StartHours sets the hour to 1.
		/// </summary>
		public void CompleteIfNeeded()
		{
			if (_incompletedValue.Value is int value)
			{
				_incompletedValue.Value = null;
				
				switch (_target.Value)
				{
					// 時刻の変更
					case EditTarget.StartHours:
					{
						UpdateStartHours(value, false);
						break;
					}

					case EditTarget.StartMinutes:
					{
						UpdateStartMinutes(value, false);
						break;
					}

					case EditTarget.EndHours:
					{
						UpdateEndHours(value, false);
						break;
					}

					case EditTarget.EndMinutes:
					{
						UpdateEndMinutes(value, false);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Returns true with a finished hour, or false when the key should wait as a pending digit
		/// or be ignored. Throws for None.
		/// </summary>
		private static bool TryConsumeInputAsHour(
			TimeKeyboardInput input,
			int? incompletedValue,
			out int hourValue)
		{
			if (input == TimeKeyboardInput.None)
				throw new ArgumentOutOfRangeException(nameof(input), input, $"{input} を入力することはできません。");

			bool consumed = false;
			int value = 0;
			var inputedValue = InputToValue(input);
			// Without a pending digit, 3 to 9 cannot begin a two-digit hour, so they complete at
			// once: 7 gives 07. Keys 0, 1 and 2 are not consumed and become pending.
			if (incompletedValue == null && inputedValue != null && 2 < inputedValue)
			{
				hourValue = inputedValue.Value;
				return true;
			}

			switch (input)
			{
				// The 30 key has no meaning for hours; it is not consumed, and because
				// InputToValue returns null for it, the caller ignores it.
				case TimeKeyboardInput.Input30:
				{
					break;
				}

				// The 00 key gives hour 0 and discards any pending digit.
				case TimeKeyboardInput.Input00:
				{
					value = 0;
					consumed = true;
					break;
				}

				default:
				{
					var inputValue = inputedValue.Value;

					if (incompletedValue != null)
					{
						// Examples: pending 1 then 8 gives 18, and pending 2 then 3 gives 23.
						// Pending 2 then 5 would exceed 23, so the second digit is dropped and the
						// hour becomes 2.
						value = (incompletedValue < 2 || inputValue < 4)
							? (incompletedValue.Value * 10 + inputValue)
							: incompletedValue.Value;
						consumed = true;
					}

					break;
				}
			}

			hourValue = value;
			return consumed;
		}

		/// <summary>
		/// Same contract as TryConsumeInputAsHour, for minutes.
		/// </summary>
		private static bool TryConsumeInputAsMinute(
			TimeKeyboardInput input,
			int? incompletedValue,
			out int minuteValue)
		{
			if (input == TimeKeyboardInput.None)
				throw new ArgumentOutOfRangeException(nameof(input), input, $"{input} を入力することはできません。");

			bool consumed = false;
			int value = 0;
			var inputedValue = InputToValue(input);
			// Without a pending digit, 6 to 9 cannot begin a valid two-digit minute, so they
			// complete at once as 06 to 09. Keys 0 to 5 become pending, which caps any two-digit
			// result at 59.
			if (incompletedValue == null && inputedValue != null && 5 < inputedValue)
			{
				value = inputedValue.Value;
				consumed = true;
			}
			else
			{
				switch (input)
				{
					// The 30 and 00 keys always complete, and they replace any pending digit.
					case TimeKeyboardInput.Input30:
					{
						value = 30;
						consumed = true;
						break;
					}

					case TimeKeyboardInput.Input00:
					{
						value = 0;
						consumed = true;
						break;
					}

					default:
					{
						var inputValue = inputedValue.Value;

						if (incompletedValue != null)
						{
							// Example: pending 4 then 5 gives 45.
							value = incompletedValue.Value * 10 + inputValue;
							consumed = true;
						}

						break;
					}
				}
			}

			minuteValue = value;
			return consumed;
		}

		/// <summary>
		/// Maps digit keys to 0 to 9. None, 30 and 00 give null, so callers treat them separately;
		/// any other value throws.
		/// </summary>
		private static int? InputToValue(TimeKeyboardInput input)
		{
			switch (input)
			{
				case TimeKeyboardInput.None:
					return null;

				case TimeKeyboardInput.Input0:
					return 0;

				case TimeKeyboardInput.Input1:
					return 1;

				case TimeKeyboardInput.Input2:
					return 2;

				case TimeKeyboardInput.Input3:
					return 3;

				case TimeKeyboardInput.Input4:
					return 4;

				case TimeKeyboardInput.Input5:
					return 5;

				case TimeKeyboardInput.Input6:
					return 6;

				case TimeKeyboardInput.Input7:
					return 7;

				case TimeKeyboardInput.Input8:
					return 8;

				case TimeKeyboardInput.Input9:
					return 9;

				case TimeKeyboardInput.Input30:
					return null;

				case TimeKeyboardInput.Input00:
					return null;

				default:
					throw new ArgumentOutOfRangeException(nameof(input), input, null);
			}
		}

		/// <summary>
		/// Disposes the derived properties; the ReactiveProperty fields and the AutoCompleted
		/// subject are not disposed here.
		/// </summary>
		public void Dispose()
		{
			_lifetimeDisposables.Dispose();
		}
	}
}
