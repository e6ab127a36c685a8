/*
 * Edits a start and end time of day from a digit keypad, one field at a time. Four integer
 * properties hold the start and end hours and minutes, and derived properties turn them into start
 * and end times and into display strings that can show a half-typed digit in place of the focused
 * field. InputTime sends each key to the focused field through TryConsumeInputAsHour or
 * TryConsumeInputAsMinute. Each key either gives a finished value or leaves a single pending
 * digit. Finished values move focus from start hours to start minutes, then end hours, then end
 * minutes, and then publish a Result on AutoCompleted. Each field change pushes the other end of
 * the range along so that the start does not compare later than the end.
 */
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Nito.AsyncEx;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Garvivik.Client.Logics.Domains
{
    /// <summary>
    /// 時間の範囲を編集するロジックを提供します。
    /// </summary>
    public class RangedTimeEditor : IDisposable
    {
        /// <summary>
        /// イベントのライフタイムです。
        /// </summary>
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        /// <summary>
        /// 終日か否かです。
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsAllday => _isAllday;

        /// <summary>
        /// 終日か否かです。
        /// </summary>
        private readonly ReactiveProperty<bool> _isAllday = new ReactiveProperty<bool>();

        /// <summary>
        /// 開始時刻の時です。
        /// </summary>
        private readonly ReactiveProperty<int> _startHours = new ReactiveProperty<int>();

        /// <summary>
        /// 開始時刻の分です。
        /// </summary>
        private readonly ReactiveProperty<int> _startMinutes = new ReactiveProperty<int>();

        /// <summary>
        /// 終了時刻の時です。
        /// </summary>
        private readonly ReactiveProperty<int> _endHours = new ReactiveProperty<int>();

        /// <summary>
        /// 終了時刻の分です。
        /// </summary>
        private readonly ReactiveProperty<int> _endMinutes = new ReactiveProperty<int>();

        /// <summary>
        /// 開始時刻です。
        /// </summary>
        private IReadOnlyReactiveProperty<UserTime> StartTime { get; }

        /// <summary>
        /// 終了時刻です。
        /// </summary>
        private IReadOnlyReactiveProperty<UserTime> EndTime { get; }

        /// <summary>
        /// 対象です。
        /// </summary>
        public IReadOnlyReactiveProperty<EditTarget> Target => _target;

        /// <summary>
        /// 自動決定の通知です。
        /// </summary>
        public IObservable<Result> AutoCompleted => _autoCompleted;

        /// <summary>
        /// 対象です。
        /// </summary>
        private readonly ReactiveProperty<EditTarget> _target = new ReactiveProperty<EditTarget>();

        /// <summary>
        /// 入力された値です。
        /// </summary>
        private readonly ReactiveProperty<int?> _incompletedValue = new ReactiveProperty<int?>();

        /// <summary>
        /// 自動決定の通知です。
        /// </summary>
        private readonly Subject<Result> _autoCompleted = new Subject<Result>();

        #region 表示用文字列

        /// <summary>
        /// 開始時刻の時です。
        /// </summary>
        public IReadOnlyReactiveProperty<string> StartHoursText { get; }

        /// <summary>
        /// 開始時刻の分です。
        /// </summary>
        public IReadOnlyReactiveProperty<string> StartMinutesText { get; }

        /// <summary>
        /// 終了時刻の時です。
        /// </summary>
        public IReadOnlyReactiveProperty<string> EndHoursText { get; }

        /// <summary>
        /// 終了時刻の分です。
        /// </summary>
        public IReadOnlyReactiveProperty<string> EndMinutesText { get; }

        #endregion

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        private RangedTimeEditor(bool isAllday, int startHours, int startMinutes, int endHours, int endMinutes, EditTarget target)
        {
            // The raw fields are assigned before the derived properties below are built, so those
            // combine the initial values. UpdateTarget here only sets the focus, because no digit
            // is pending yet.
            this._isAllday.Value = isAllday;
            this._startHours.Value = startHours;
            this._startMinutes.Value = startMinutes;
            this._endHours.Value = endHours;
            this._endMinutes.Value = endMinutes;
            UpdateTarget(target);

            // StartTime and EndTime are rebuilt from the hour and minute fields. The Update
            // methods read them right after setting a field to decide whether the other end of the
            // range must move.
            this.StartTime = Observable.CombineLatest(this._startHours, this._startMinutes, (hours, minutes) => new UserTime(new TimeSpan(hours, minutes, 0)))
                                       .ToReadOnlyReactiveProperty()
                                       .AddTo(_lifetimeDisposables);
            this.EndTime = Observable.CombineLatest(this._endHours, this._endMinutes, (hours, minutes) => new UserTime(new TimeSpan(hours, minutes, 0)))
                                     .ToReadOnlyReactiveProperty()
                                     .AddTo(_lifetimeDisposables);
            // Each of the four text properties follows the same rule. While its field is the
            // focused one and a digit is pending, the bare digit is shown (pending 1 gives "1").
            // Otherwise the committed value is zero-padded to two digits (7 gives "07").
            // DistinctUntilChanged drops repeats of the same string, for example when focus moves
            // between two other fields.
            this.StartHoursText = this._startHours
                .CombineLatest(
                    this._incompletedValue,
                    this._target.Select(x => x == EditTarget.StartHours),
                    (completedValue, incomplatedValue, isTarget) =>
                    {
                        if (isTarget && incomplatedValue.HasValue) { return incomplatedValue.Value.ToString(); }
                        else return completedValue.ToString("00");
                    })
                .DistinctUntilChanged()
                .ToReadOnlyReactiveProperty()
                .AddTo(_lifetimeDisposables);
            // Same display rule as StartHoursText, keyed to focus on start minutes.
            this.StartMinutesText = this._startMinutes
                .CombineLatest(
                    this._incompletedValue,
                    this._target.Select(x => x == EditTarget.StartMinutes),
                    (completedValue, incomplatedValue, isTarget) =>
                    {
                        if (isTarget && incomplatedValue.HasValue) { return incomplatedValue.Value.ToString(); }
                        else return completedValue.ToString("00");
                    })
                .DistinctUntilChanged()
                .ToReadOnlyReactiveProperty()
                .AddTo(_lifetimeDisposables);
            // Same display rule, keyed to focus on end hours.
            this.EndHoursText = this._endHours
                .CombineLatest(
                    this._incompletedValue,
                    this._target.Select(x => x == EditTarget.EndHours),
                    (completedValue, incomplatedValue, isTarget) =>
                    {
                        if (isTarget && incomplatedValue.HasValue) { return incomplatedValue.Value.ToString(); }
                        else return completedValue.ToString("00");
                    })
                .DistinctUntilChanged()
                .ToReadOnlyReactiveProperty()
                .AddTo(_lifetimeDisposables);
            // Same display rule, keyed to focus on end minutes.
            this.EndMinutesText = this._endMinutes
                .CombineLatest(
                    this._incompletedValue,
                    this._target.Select(x => x == EditTarget.EndMinutes),
                    (completedValue, incomplatedValue, isTarget) =>
                    {
                        if (isTarget && incomplatedValue.HasValue) { return incomplatedValue.Value.ToString(); }
                        else return completedValue.ToString("00");
                    })
                .DistinctUntilChanged()
                .ToReadOnlyReactiveProperty()
                .AddTo(_lifetimeDisposables);
        }

        /// <summary>
        /// <see cref="RangedTimeEditor"/> を作成します。
        /// </summary>
        public static RangedTimeEditor CreateDefined(bool isAllday, UserTime startTime, UserTime endTime, EditTarget target)
        {
            // A start later than the end is pulled back to the end, so the editor does not begin
            // with an inverted range. The end is never moved here.
            if (startTime > endTime) { startTime = endTime; }

            if (isAllday == true)
            {
                // target は無視する
            }
            else
            {
                // Outside all-day mode, focus on a minutes field moves to the hours field of the
                // same end, so EndMinutes becomes EndHours and typing begins with hours. In
                // all-day mode the target is passed on unchanged.
                switch (target)
                {
                    case EditTarget.StartMinutes:
                        target = EditTarget.StartHours;
                        break;
                    case EditTarget.EndMinutes:
                        target = EditTarget.EndHours;
                        break;
                }
            }
            // TimeSpan.Hours is only the hours component, so any whole days in the given times are
            // dropped (1 day 2 hours gives 2).
            var result = new RangedTimeEditor(isAllday, startTime.TimeSpan.Hours, startTime.TimeSpan.Minutes, endTime.TimeSpan.Hours, endTime.TimeSpan.Minutes, target);
            return result;
        }

        /// <summary>
        /// 結果を取得します。
        /// </summary>
        public Result GetResult()
        {
            // Only committed values are read. A digit pending in _incompletedValue is not included
            // unless CompleteIfNeeded ran first.
            var isAllday = IsAllday.Value;
            var startTime = StartTime.Value;
            var endTime = EndTime.Value;

            // The start is clamped again so that an inverted pair is reported with the start equal
            // to the end.
            if (startTime > endTime) { startTime = endTime; };
            var result = RangedTimeEditor.Result.Defined(isAllday, startTime, endTime);

            return result;
        }

        /// <summary>
        /// 時間指定の有無を更新します。
        /// </summary>
        public void UpdateIsAllday(bool isAllday)
        {
            // Setting the value it already has does nothing, so AutoCompleted does not fire and
            // focus is not reset.
            if (IsAllday.Value == isAllday)
            {
                // 何もしない
            }
            else
            {
                if (isAllday == true)
                {
                    _isAllday.Value = true;

                    // Switching to all-day ends editing at once. The current range is published
                    // without moving focus and without committing a pending digit.
                    _autoCompleted.OnNext(GetResult());
                }
                else
                {
                    _isAllday.Value = false;
                    // Switching all-day off restarts input at start hours. UpdateTarget first
                    // commits any digit pending on the old focus.
                    UpdateTarget(EditTarget.StartHours);
                }
            }
        }

        /// <summary>
        /// 開始時刻の時を更新します。
        /// </summary>
        private void UpdateStartHours(int startHours, bool updateTarget)
        {
            // The change is still applied after the warning.
            if (IsAllday.Value == true) { Logger.Warn("終日なのに時刻が変更されました。"); }

            _startHours.SetValueAndForceNotify(startHours);
            // Moving the start past the end drags the end along. For example, a start of 10:30
            // against an end of 09:00 sets the end to 10:30.
            if (StartTime.Value > EndTime.Value)
            {
                _endHours.Value = StartTime.Value.TimeSpan.Hours;
                _endMinutes.Value = StartTime.Value.TimeSpan.Minutes;
            }
            // Focus advances only on keypad completion (updateTarget true). CompleteIfNeeded
            // passes false, so committing a pending digit never moves focus.
            if (updateTarget) { UpdateTarget(EditTarget.StartMinutes); }
        }

        /// <summary>
        /// 開始時刻の分を更新します。
        /// </summary>
        private void UpdateStartMinutes(int startMinutes, bool updateTarget)
        {
            if (IsAllday.Value == true) { Logger.Warn("終日なのに時刻が変更されました。"); }

            _startMinutes.SetValueAndForceNotify(startMinutes);
            if (StartTime.Value > EndTime.Value)
            {
                _endHours.Value = StartTime.Value.TimeSpan.Hours;
                _endMinutes.Value = StartTime.Value.TimeSpan.Minutes;
            }
            // Finishing the start minutes moves focus to the end hours.
            if (updateTarget) { UpdateTarget(EditTarget.EndHours); }
        }

        /// <summary>
        /// 終了時刻の時を更新します。
        /// </summary>
        private void UpdateEndHours(int endHours, bool updateTarget)
        {
            if (IsAllday.Value == true) { Logger.Warn("終日なのに時刻が変更されました。"); }

            _endHours.SetValueAndForceNotify(endHours);
            // Moving the end before the start drags the start back. For example, an end of 08:00
            // against a start of 09:15 sets the start to 08:00.
            if (StartTime.Value > EndTime.Value)
            {
                _startHours.Value = EndTime.Value.TimeSpan.Hours;
                _startMinutes.Value = EndTime.Value.TimeSpan.Minutes;
            }
            if (updateTarget) { UpdateTarget(EditTarget.EndMinutes); }
        }

        /// <summary>
        /// 終了時刻の分を更新します。
        /// </summary>
        private void UpdateEndMinutes(int endMinutes, bool updateTarget)
        {
            if (IsAllday.Value == true) { Logger.Warn("終日なのに時刻が変更されました。"); }

            _endMinutes.SetValueAndForceNotify(endMinutes);
            if (StartTime.Value > EndTime.Value)
            {
                _startHours.Value = EndTime.Value.TimeSpan.Hours;
                _startMinutes.Value = EndTime.Value.TimeSpan.Minutes;
            }
            // Finishing the end minutes is the last step. Instead of moving focus, the whole range
            // is published on AutoCompleted.
            if (updateTarget) { _autoCompleted.OnNext(GetResult()); }
        }

        /// <summary>
        /// 対象を更新します。
        /// </summary>
        public void UpdateTarget(EditTarget target)
        {
            // The pending digit belongs to the old focus, so it is committed there before focus
            // changes. If these two lines were swapped, the digit would be written into the new
            // field.
            CompleteIfNeeded();
            _target.Value = target;
        }

        /// <summary>
        /// キーボードからの入力を入力します。
        /// </summary>
        public void InputTime(TimeKeyboardInput input)
        {
            // Each case tries to finish the focused field. If the key does not finish it but is a
            // digit, the digit becomes pending. Keys that do neither, such as 30 on an hours
            // field, reach break and are ignored, and any pending digit stays as it is.
            switch (Target.Value)
            {
                case EditTarget.StartHours:
                    if (RangedTimeEditor.TryConsumeInputAsHour(input, _incompletedValue.Value, out var startHoursValue))
                    {
                        // The pending digit is cleared before the update because UpdateStartHours
                        // moves focus through UpdateTarget. That call's CompleteIfNeeded would
                        // otherwise write the old digit back into start hours.
                        _incompletedValue.Value = default;
                        UpdateStartHours(startHoursValue, true);
                        return;
                    }
                    else
                    {
                        // This is reached only when no digit was pending, because a digit typed
                        // after a pending one is always consumed. So it starts a two-digit entry,
                        // for example 1 waiting for its second digit.
                        var inputedValue = RangedTimeEditor.InputToValue(input);
                        if (inputedValue.HasValue)
                        {
                            _incompletedValue.Value = inputedValue.Value;
                            return;
                        }
                    }
                    break;
                case EditTarget.StartMinutes:
                    if (RangedTimeEditor.TryConsumeInputAsMinute(input, _incompletedValue.Value, out var startMinutesValue))
                    {
                        _incompletedValue.Value = default;
                        UpdateStartMinutes(startMinutesValue, true);
                        return;
                    }
                    else
                    {
                        var inputedValue = RangedTimeEditor.InputToValue(input);
                        if (inputedValue.HasValue)
                        {
                            _incompletedValue.Value = inputedValue.Value;
                            return;
                        }
                    }
                    break;
                case EditTarget.EndHours:
                    if (RangedTimeEditor.TryConsumeInputAsHour(input, _incompletedValue.Value, out var endHoursValue))
                    {
                        _incompletedValue.Value = default;
                        UpdateEndHours(endHoursValue, true);
                        return;
                    }
                    else
                    {
                        var inputedValue = RangedTimeEditor.InputToValue(input);
                        if (inputedValue.HasValue)
                        {
                            _incompletedValue.Value = inputedValue.Value;
                            return;
                        }
                    }
                    break;
                case EditTarget.EndMinutes:
                    if (RangedTimeEditor.TryConsumeInputAsMinute(input, _incompletedValue.Value, out var endMinutesValue))
                    {
                        _incompletedValue.Value = default;
                        UpdateEndMinutes(endMinutesValue, true);
                        return;
                    }
                    else
                    {
                        var inputedValue = RangedTimeEditor.InputToValue(input);
                        if (inputedValue.HasValue)
                        {
                            _incompletedValue.Value = inputedValue.Value;
                            return;
                        }
                    }
                    break;
                default:
                    // A target outside the four members, such as the enum's zero default, ignores
                    // all input.
                    return;
            }
        }

        /// <summary>
        /// 必要に応じて入力を完了させます。
        /// </summary>
        public void CompleteIfNeeded()
        {
            // A lone pending digit is committed as the whole value. Pending 2 on StartHours gives
            // hour 2, and pending 5 on EndMinutes gives minute 5.
            if (_incompletedValue.Value.HasValue == false) { return; }

            var value = _incompletedValue.Value.Value;
            // The digit is cleared before the update so that the text properties stop showing the
            // bare digit and show the committed, padded value.
            _incompletedValue.Value = default;
            // Each case passes updateTarget false, so committing here never moves focus or
            // publishes AutoCompleted.
            switch (_target.Value)
            {
                case EditTarget.StartHours:
                    UpdateStartHours(value, false);
                    return;
                case EditTarget.StartMinutes:
                    UpdateStartMinutes(value, false);
                    return;
                case EditTarget.EndHours:
                    UpdateEndHours(value, false);
                    return;
                case EditTarget.EndMinutes:
                    UpdateEndMinutes(value, false);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// 入力を時として扱います。
        /// </summary>
        /// <param name="input">入力です。</param>
        /// <param name="incompletedValue">未完了の値です。</param>
        /// <param name="hourValue">時です。</param>
        /// <returns>入力を消費したか否か。</returns>
        private static bool TryConsumeInputAsHour(TimeKeyboardInput input, int? incompletedValue, out int hourValue)
        {
            // None carries no key, so passing it to InputTime ends in this exception whenever an
            // hours field has focus.
            if (input == TimeKeyboardInput.None)
            {
                throw new ArgumentOutOfRangeException(nameof(input), input, $"{TimeKeyboardInput.None} を入力することはできません。");
            }

            var result = false;
            var value = 0;

            var inputedValue = RangedTimeEditor.InputToValue(input);
            // With nothing pending, a digit above 2 cannot begin a two-digit hour, so it completes
            // at once (7 gives hour 7). The digits 0 to 2 fall through and are left to become
            // pending.
            if (incompletedValue.HasValue == false && inputedValue.HasValue && 2 < inputedValue.Value)
            {
                hourValue = inputedValue.Value;
                return true;
            }
            switch (input)
            {
                // The 30 key has no meaning for hours and is not consumed.
                case TimeKeyboardInput.Input30:
                    break;
                // 00 completes the hour as 0 and discards any pending digit.
                case TimeKeyboardInput.Input00:
                    {
                        value = 0;
                        result = true;
                    }
                    break;
                default:
                    {
                        // Only digit keys reach this point, since None throws above and the 30 and
                        // 00 keys have their own cases, so the cast has a value.
                        var num = (int)inputedValue;
                        if (incompletedValue.HasValue)
                        {
                            // The pending digit (0 to 2) is combined with the new one while the
                            // result stays within 0 to 23. For example, 1 then 7 gives 17 and 2
                            // then 3 gives 23. For 2 then 5, the new digit is dropped and the hour
                            // is 2.
                            value = incompletedValue.Value < 2 || num < 4 ? incompletedValue.Value * 10 + num : incompletedValue.Value;
                            result = true;
                        }
                    }
                    break;
            }

            hourValue = value;
            return result;
        }

        /// <summary>
        /// 入力を分として扱います。
        /// </summary>
        /// <param name="input">入力です。</param>
        /// <param name="incompletedValue">未完了の値です。</param>
        /// <param name="minuteValue">分です。</param>
        /// <returns>入力を消費したか否か。</returns>
        private static bool TryConsumeInputAsMinute(TimeKeyboardInput input, int? incompletedValue, out int minuteValue)
        {
            if (input == TimeKeyboardInput.None)
            {
                throw new ArgumentOutOfRangeException(nameof(input), input, $"{TimeKeyboardInput.None} を入力することはできません。");
            }

            var result = false;
            var value = 0;

            var inputedValue = RangedTimeEditor.InputToValue(input);
            // With nothing pending, the digits 6 to 9 cannot start a two-digit minute, so the
            // digit alone is the minute (8 gives 8). The digits 0 to 5 are left to become pending.
            if (incompletedValue.HasValue == false && inputedValue.HasValue && 5 < inputedValue.Value)
            {
                value = inputedValue.Value;
                result = true;
            }
            else
            {
                switch (input)
                {
                    // The 30 and 00 keys set the minute directly and discard any pending digit.
                    case TimeKeyboardInput.Input30:
                        {
                            value = 30;
                            result = true;
                        }
                        break;
                    case TimeKeyboardInput.Input00:
                        {
                            value = 0;
                            result = true;
                        }
                        break;
                    default:
                        {
                            var num = (int)inputedValue;
                            if (incompletedValue.HasValue)
                            {
                                // The pending digit is 0 to 5, so the combined minute lies within
                                // 0 to 59. For example, 4 then 5 gives 45.
                                value = incompletedValue.Value * 10 + num;
                                result = true;
                            }
                        }
                        break;
                }
            }

            minuteValue = value;
            return result;
        }

        /// <summary>
        /// 入力を値に変換します。
        /// </summary>
        private static int? InputToValue(TimeKeyboardInput input)
        {
            // Digit keys map to their digits. None and the 30 and 00 keys have no single digit and
            // give null, which the callers use to tell digits apart from the other keys.
            switch (input)
            {
                case TimeKeyboardInput.None:
                    return default;
                case TimeKeyboardInput.Input0:
                    return new int?(0);
                case TimeKeyboardInput.Input1:
                    return new int?(1);
                case TimeKeyboardInput.Input2:
                    return new int?(2);
                case TimeKeyboardInput.Input3:
                    return new int?(3);
                case TimeKeyboardInput.Input4:
                    return new int?(4);
                case TimeKeyboardInput.Input5:
                    return new int?(5);
                case TimeKeyboardInput.Input6:
                    return new int?(6);
                case TimeKeyboardInput.Input7:
                    return new int?(7);
                case TimeKeyboardInput.Input8:
                    return new int?(8);
                case TimeKeyboardInput.Input9:
                    return new int?(9);
                case TimeKeyboardInput.Input30:
                    return default;
                case TimeKeyboardInput.Input00:
                    return default;
                default:
                    // Any value outside the declared members throws.
                    throw new ArgumentOutOfRangeException(nameof(input), input, null);
            }
        }

        /// <summary>
        /// リソースを解放します。
        /// </summary>
        public void Dispose()
        {
            // Releases the derived time and text properties that the constructor registered with
            // AddTo.
            _lifetimeDisposables.Dispose();
        }

        /// <summary>
        /// 結果を表します。
        /// </summary>
        public class Result
        {
            /// <summary>
            /// 時刻が利用可能か。
            /// </summary>
            private readonly bool _isAvailable;

            /// <summary>
            /// 未定義か否か。
            /// </summary>
            private readonly bool _isUndefined;

            /// <summary>
            /// 終日か否か。
            /// </summary>
            public bool IsAllday { get; }

            /// <summary>
            /// 開始日時です。
            /// </summary>
            public UserTime StartTime { get; }

            /// <summary>
            /// 終了日時です。
            /// </summary>
            public UserTime EndTime { get; }

            /// <summary>
            /// インスタンスを初期化します。
            /// </summary>
            private Result(bool isAvailable, bool isUndefined, bool isAllday, UserTime startTime, UserTime endTime)
            {
                this._isAvailable = isAvailable;
                this._isUndefined = isUndefined;
                this.IsAllday = isAllday;
                this.StartTime = startTime;
                this.EndTime = endTime;
            }

            /// <summary>
            /// <see cref="Result"/> を作成します。
            /// </summary>
            /// <param name="isAllday">終日か。</param>
            /// <param name="startTime">開始時刻です。</param>
            /// <param name="endTime">終了時刻です。</param>
            public static Result Defined(bool isAllday, UserTime startTime, UserTime endTime)
            {
                // Results built here are always marked available and not undefined.
                var result = new Result(true, false, isAllday, startTime, endTime);
                return result;
            }
        }

        /// <summary>
        /// Numbering starts at 1, so default(EditTarget) matches no member. _target holds that
        /// default until the constructor's UpdateTarget runs, and the switches in InputTime and
        /// CompleteIfNeeded do nothing for it.
        /// </summary>
        public enum EditTarget
        {
            StartHours = 1,
            StartMinutes,
            EndHours,
            EndMinutes,
        }
    }
}
