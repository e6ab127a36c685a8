/*
 * Turns presses on a time keypad into an hours-and-minutes value, editing one field at a time.
 * InputTime routes each press by the current target. A digit that cannot yet finish the field is
 * held as a pending value, and a completing press writes _hours or _minutes. Finishing the hours
 * moves the target to minutes, and finishing the minutes pushes a Result to AutoCompleted.
 * HoursText and MinutesText are built from the committed value, the pending value and the target,
 * so the field being typed shows the raw pending digit and the other shows two digits.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Logics.Domains
{
	public class SingleTimeEditor
	{
		/// <summary>
		/// Editing starts on the hours field. TimeSpan.Hours and Minutes are components, so a span
		/// of 1 day 2:30 gives 2 and 30.
		/// </summary>
		public static SingleTimeEditor Create(string timeTitle, UserTime time)
			=> new SingleTimeEditor(timeTitle, time.TimeSpan.Hours, time.TimeSpan.Minutes, EditTarget.Hours);

		private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

		private readonly ReactiveProperty<int> _hours = new ReactiveProperty<int>();

		private readonly ReactiveProperty<int> _minutes = new ReactiveProperty<int>();

		/// <summary>
		/// 現在の入力対象
		/// </summary>
		private readonly ReactiveProperty<EditTarget> _target = new ReactiveProperty<EditTarget>();
		public IReadOnlyReactiveProperty<EditTarget> Target => _target;

		/// <summary>
		/// 入力が完了していない値 入力対象が Hours の場合は時間、 Minutes の場合は分
		/// </summary>
		/// <remarks>
		/// 入力対象を切り替えるタイミングでクリアされます。
		/// </remarks>
		private readonly ReactiveProperty<int?> _incompletedValue = new ReactiveProperty<int?>(default(int?));

		/// <summary>
		/// Emits only when a minute press completes the field through InputTime, not when
		/// CompleteIfNeeded commits a pending minute.
		/// </summary>
		private readonly Subject<Result> _autoCompleted =new Subject<Result>();

		public IObservable<Result> AutoCompleted => _autoCompleted;

		public IReadOnlyReactiveProperty<string> HoursText { get; }

		public IReadOnlyReactiveProperty<string> MinutesText { get; }

		public string TimeTitle { get; }

		private IReadOnlyReactiveProperty<UserTime> Time { get; }

		private SingleTimeEditor(string timeTitle, int hours, int minutes, EditTarget target)
		{
			TimeTitle = timeTitle;

			_hours.Value = hours;
			_minutes.Value = minutes;

			// This runs CompleteIfNeeded first, but nothing is pending yet, so it only sets the
			// starting target.
			UpdateTarget(target);

			// Recomputed whenever either field changes, so GetResult reads the latest committed
			// hours and minutes. A pending digit is not included until it is committed.
			Time =
				Observable.CombineLatest(_hours, _minutes, (h, m) => new UserTime(new TimeSpan(h, m, 0)))
					.ToReadOnlyReactiveProperty()
					.AddTo(_lifetimeDisposables);

			HoursText = _hours.CombineLatest(
				_incompletedValue,
				_target.Select(x => x == EditTarget.Hours),
				(completedValue, incomplatedValue, isTarget) =>
				{
					// Example: with target Hours and pending 1 this shows "1"; otherwise hours 7
					// shows "07". DistinctUntilChanged drops repeats of the same text.
					if (!isTarget || !incomplatedValue.HasValue) return completedValue.ToString("00");
					return incomplatedValue.Value.ToString();
				}
			).DistinctUntilChanged().ToReadOnlyReactiveProperty().AddTo(_lifetimeDisposables);

			// Same rule as HoursText, applied when the target is Minutes.
			MinutesText = _minutes.CombineLatest(
				_incompletedValue,
				_target.Select(x => x == EditTarget.Minutes),
				(completedValue, incomplatedValue, isTarget) =>
				{
					if (!isTarget || !incomplatedValue.HasValue) return completedValue.ToString("00");
					return incomplatedValue.Value.ToString();
				}
			).DistinctUntilChanged().ToReadOnlyReactiveProperty().AddTo(_lifetimeDisposables);
		}

		public Result GetResult() => new Result(Time.Value);

		public enum EditTarget
		{
			Hours,
			Minutes,
		}

		private void UpdateHours(int hours, bool updateTarget)
		{
			_hours.SetValueAndForceNotify(hours);
			// InputTime passes true to move on to the minutes field, while CompleteIfNeeded passes
			// false so committing pending hours leaves the target alone.
			if (updateTarget) UpdateTarget(EditTarget.Minutes);
		}

		private void UpdateMinutes(int minutes, bool updateTarget)
		{
			_minutes.SetValueAndForceNotify(minutes);
			// Passing true raises AutoCompleted with the combined time; CompleteIfNeeded passes
			// false so committing never raises it.
			if (updateTarget) _autoCompleted.OnNext(GetResult());
		}

		public void UpdateTarget(EditTarget target)
		{
			// Must run before the target changes, because CompleteIfNeeded reads _target to pick
			// the field for the pending value; swapped, a pending hour digit would land in the
			// minutes.
			CompleteIfNeeded();

			_target.Value = target;
		}

		public void InputTime(TimeKeyboardInput input)
		{
			switch (Target.Value)
			{
				case EditTarget.Hours:
					// On a rejected press only a digit becomes the new pending value. In hours,
					// Input30 is rejected and has no digit value, so it changes nothing.
					if (TryConsumeInputAsHour(input, _incompletedValue.Value, out var hours))
					{
						_incompletedValue.Value = null; // 消費したのでクリア

						UpdateHours(hours, true);
					}
					else
					{
						var inputToValue = InputToValue(input);
						if (inputToValue.HasValue) _incompletedValue.Value = inputToValue.Value;
					}

					break;
				case EditTarget.Minutes:
					if (TryConsumeInputAsMinute(input, _incompletedValue.Value, out var minutes))
					{
						_incompletedValue.Value = null; // 消費したのでクリア

						UpdateMinutes(minutes, true);
					}
					else
					{
						var inputToValue = InputToValue(input);
						if (inputToValue.HasValue) _incompletedValue.Value = inputToValue.Value;
					}

					break;
			}
		}

		public void CompleteIfNeeded()
		{
			// Commits a pending digit as it stands, e.g. pending 2 in the hours field sets hours
			// to 2, without advancing the target.
			if (!_incompletedValue.Value.HasValue) return;

			var value = _incompletedValue.Value.Value;
			_incompletedValue.Value = null;

			switch (_target.Value)
			{
				case EditTarget.Hours:
					UpdateHours(value, false);
					break;
				case EditTarget.Minutes:
					UpdateMinutes(value, false);
					break;
			}
		}

		/// <summary>
		/// 指定した時間入力を、現在の入力値に対して消費しようと試みます。
		/// </summary>
		/// <param name="input">時間入力。 None の場合は例外を throw を行います。</param>
		/// <param name="incompletedValue">現在の入力値</param>
		/// <param name="hourValue">消費に成功した場合、入力値が設定されます。</param>
		/// <returns>消費に成功すると true 、そうでない場合は false となります。</returns>
		private static bool TryConsumeInputAsHour(TimeKeyboardInput input, int? incompletedValue, out int hourValue)
		{
			if (input == TimeKeyboardInput.None) throw new ArgumentOutOfRangeException(nameof(input), input, $"{TimeKeyboardInput.None} を入力することはできません。");

			var result = false;
			var value = 0;

			var inputToValue = InputToValue(input);

			// 3以上の数字が Input であれば、時間は2桁構成なので、 0時 が付与されます
			if (!incompletedValue.HasValue && inputToValue.HasValue && 2 < inputToValue.Value)
			{
				// A first digit of 3 to 9 cannot start a two-digit hour up to 23, so it completes
				// at once, e.g. 5 gives 5 hours.
				hourValue = inputToValue.Value;
				return true;
			}

			switch (input)
			{
				case TimeKeyboardInput.Input30:
					break;
				// Input00 completes the hours as 0 and discards any pending digit.
				case TimeKeyboardInput.Input00:
					value = 0;
					result = true;
					break;
				default:
				{
					// Only digit inputs reach here, since None throws and Input30 and Input00 have
					// their own cases, so the value is present.
					var inputValue = inputToValue.Value;

					// 現在値がない上に、ここまで到達できているならば、それは2以下の数字である
					if (incompletedValue.HasValue)
					{
						// Pending is 0, 1 or 2 here. 1 then 7 gives 17 and 2 then 3 gives 23, but
						// 2 then 5 would exceed 23, so the pending 2 is taken alone. This keeps
						// hours within 0 to 23.
						value = incompletedValue.Value < 2 || inputValue < 4
							? incompletedValue.Value * 10 + inputValue
							: incompletedValue.Value; // その場合は、依頼された通り現在値を値として扱う

						result = true;
					}

					break;
				}
			}

			hourValue = value;
			return result;
		}

		/// <summary>
		/// 指定した時間入力を、現在の入力値に対して消費しようと試みます。
		/// </summary>
		/// <param name="input">時間入力。 None の場合は例外を throw を行います。</param>
		/// <param name="incompletedValue">現在の入力値</param>
		/// <param name="minuteValue">消費に成功した場合、入力値が設定されます。</param>
		/// <returns>消費に成功すると true 、そうでない場合は false となります。</returns>
		private static bool TryConsumeInputAsMinute(TimeKeyboardInput input, int? incompletedValue, out int minuteValue)
		{
			if (input == TimeKeyboardInput.None) throw new ArgumentOutOfRangeException(nameof(input), input, $"{TimeKeyboardInput.None} を入力することはできません。");

			var result = false;
			var value = 0;

			var inputToValue = InputToValue(input);

			// 生成された値が6以上ならば、入力値をそのまま返す
			if (!incompletedValue.HasValue && inputToValue.HasValue && 5 < inputToValue.Value)
			{
				// A first digit of 6 to 9 cannot lead a two-digit minute, so it completes at once,
				// e.g. 7 gives 7 minutes.
				value = inputToValue.Value;
				result = true;
			}
			else
			{
				switch (input)
				{
					case TimeKeyboardInput.Input30:
						// Input30 and Input00 complete the minutes at 30 or 0 and discard any
						// pending digit.
						value = 30;
						result = true;
						break;
					case TimeKeyboardInput.Input00:
						value = 0;
						result = true;
						break;
					default:
					{
						var inputValue = inputToValue.Value;

						// 現在値がない上に、ここまで到達できているならば、それは5以下の数字である
						if (incompletedValue.HasValue)
						{
							// Pending is 0 to 5 because larger first digits complete above, so 4
							// then 5 gives 45 and minutes stay within 0 to 59. A first digit 0 to
							// 5 returns false, and InputTime stores it as pending.
							value = incompletedValue.Value * 10 + inputValue;
							result = true;
						}

						break;
					}
				}
			}

			minuteValue = value;
			return result;
		}

		/// <summary>
		/// 指定した入力を値にして返します。
		/// </summary>
		/// <param name="input">数字以外の入力の場合は null を返します。</param>
		private static int? InputToValue(TimeKeyboardInput input)
		{
			// None and the two fixed-value keys give null, so callers treat them as non-digits;
			// any other unlisted enum value throws.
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
				case TimeKeyboardInput.Input00:
					return null;
				default:
					throw new ArgumentOutOfRangeException(nameof(input), input, null);
			}
		}

		/// <summary>
		/// Carries the edited time; the public constructor always marks it as not canceled.
		/// </summary>
		public class Result
		{
			private static readonly Result Cancel = new Result(true, UserTime.Zero);

			private readonly bool _isCanceled;

			private Result(bool isCanceled, UserTime time)
			{
				_isCanceled = isCanceled;
				Time = time;
			}

			public Result(UserTime time) : this(false, time)
			{
			}

			public UserTime Time { get; }
		}
	}
}
