/*
 * Shows a start/end date-time editor and returns the user's choice as a DateTimePickerResult. The
 * caller builds Args, which are MessagePack-serialized and describe either an undefined state or
 * an all-day flag, start, end and edit target; InitializeViewModel hands them to
 * DateTimePickerViewModel. Start and end appear as tappable text views, and tapping one sets the
 * view model's Target. Target and IsAllday then decide which view is highlighted and which picker
 * fragment (calendar or time keyboard) fills the bottom container, and picker input flows back
 * into the view model. SetupView and the helpers rely on the text view fields assigned in
 * OnViewCreated, and every close path sets the activity result before finishing.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.Fragment.App;
using AndroidX.Transitions;
using Java.Lang;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using MessagePack;
using AndroidColor = Android.Graphics.Color;
using RunnableAction = Java.Lang.Runnable;
using EditTarget = Garvivik.Client.Logics.Domains.DateTimeEditor.EditTarget;
using EditorResult = Garvivik.Client.Logics.Domains.DateTimeEditor.Result;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 日付時刻入力画面
    /// </summary>
    [Activity(Theme = "@style/AppTheme.NoActionBar.TransparentBack",
        Label = "",
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Behind)]
    public class DateTimePickerActivity : ViewModelActivityBase<DateTimePickerActivity.Args, DateTimePickerViewModel>
    {
        /// <summary>引数</summary>
        [MessagePackObject(false)]
        public class Args : ActivityArgs<DateTimePickerActivity>
        {
            /// <summary>Undefinedの選択を許可する</summary>
            [Key(0)]
            public bool CanChooseUndefined { get; set; }

            /// <summary>Start/DueがUndefinedの状態か否か</summary>
            [Key(1)]
            public bool IsUndefined { get; set; }

            /// <summary>終日予定か</summary>
            [Key(2)]
            public bool IsAllday { get; set; }

            /// <summary>開始日</summary>
            [Key(3)]
            public UserDateTime StartsAt { get; set; }

            /// <summary>終了日</summary>
            [Key(4)]
            public UserDateTime EndsAt { get; set; }

            /// <summary>編集対象</summary>
            [Key(5)]
            public EditTarget Target { get; set; }

            /// <summary>Undefinedとしてインスタンスを作る</summary>
            /// <param name="canChooseUndefined">Undefinedを選択できるか</param>
            /// <returns></returns>
            public static Args CreateUndefined(bool canChooseUndefined)
            {
                // Only IsUndefined and CanChooseUndefined are set; InitializeViewModel reads
                // nothing else in this case, so the other properties keep their defaults.
                return new Args() { IsUndefined = true, CanChooseUndefined = canChooseUndefined };
            }

            /// <summary>開始日、終了日が設定されているとしてインスタンスを作る</summary>
            /// <param name="isAllday">終日予定状態</param>
            /// <param name="startsAt">開始日</param>
            /// <param name="endsAt">終了日</param>
            /// <param name="target">編集対象</param>
            /// <param name="canChooseUndefined">Undefinedを選択できるか</param>
            /// <returns></returns>
            public static Args CreateDefined(bool isAllday,
                UserDateTime startsAt,
                UserDateTime endsAt,
                EditTarget target,
                bool canChooseUndefined)
            {
                // IsUndefined is false here, which routes InitializeViewModel to the overload that
                // receives all-day, start, end and target.
                return new Args()
                {
                    IsUndefined = false,
                    CanChooseUndefined = canChooseUndefined,
                    IsAllday = isAllday,
                    StartsAt = startsAt,
                    EndsAt = endsAt,
                    Target = target
                };
            }

            /// <summary>
            /// アニメーションをしながらフラグメントを開く（引数は指定する位置まで移動したらスタートする）
            /// </summary>
            /// <param name="fragment">自分のフラグメント</param>
            /// <param name="targetViewId">基準となるViewのID</param>
            /// <param name="scrollY">基準となるスクロールの位置</param>
            /// <param name="additionalViewId">起動時にアニメーションを付与するView</param>
			public void StartActivityWithAnimation(GarvivikFragmentBase fragment,
				[IdRes] int targetViewId,
                int scrollY,
                [IdRes] int additionalViewId = 0)
            {
                // When the fragment is not attached nothing is animated and no activity is
                // started.
                if (!fragment.IsAttached("Fragment がアタッチされていません")) return;

                // SwipeLayoutありのFragmentごと移動
                var targetView = fragment.View!.FindById<View>(targetViewId);
                // The intent is built from these Args before the animation starts, so the end
                // action only has to launch it. The target's parent is shifted by scrollY -
                // targetView.Top over 80 ms; for example Top 300 and scrollY 100 give -200, which
                // moves the target view up to scrollY.
                var intent = ToIntent(fragment.RequireContext());

                ((View) targetView.Parent)!
                    .Animate()!
                    .SetDuration(80)
                    .TranslationY(scrollY - targetView.Top)
                    .WithLayer()
                    .WithStartAction(new RunnableAction(() =>
                    {
                        // 追加のアニメーションがあれば実施
                        if (additionalViewId == 0) return;

                        // The view is looked up when the animation starts, and the fragment's view
                        // may already be gone by then, hence the null-conditional; a missing view
                        // simply skips the extra animation.
                        var additionalView = fragment.View?.FindViewById<View>(additionalViewId);
                        if (additionalView == null) return;

                        // The same offset as the parent keeps the additional view moving in step
                        // with the target.
                        additionalView.Animate()!
                            .SetDuration(80)
                            .TranslationY(scrollY - targetView.Top)
                            .WithLayer()
                            .Start();
                    }))
                    .WithEndAction(new RunnableAction(()=>
                    {
                        // The picker activity starts only after the slide finishes, with request
                        // code 0 and a fade transition; if the fragment has lost its activity by
                        // then, nothing is started.
                        fragment.Activity?.StartActivityFromFragment(fragment, intent, 0);
                        fragment.Activity?.OverridePendingTransition(Android.Resource.Animation.FadeIn,
                            Android.Resource.Animation.FadeOut);
                    }))
                    .Start();
            }
        }

        /// <summary>予定画面から返ってくる結果</summary>
        [MessagePackObject(false)]
        public class DateTimePickerResult : ViewResult
        {
            /// <summary>閉じる時にキャンセルした</summary>
            [Key(0)]
            public bool IsCanceled { get; set; }

            /// <summary>入力の結果Undefinedと判定された</summary>
            [Key(1)]
            public bool IsUndefined { get; set; }

            /// <summary>終日予定</summary>
            [Key(2)]
            public bool IsAllday { get; set; }

            /// <summary>開始日時</summary>
            [Key(3)]
            public UserDateTime Start { get; set; }

            /// <summary>終了日時</summary>
            [Key(4)]
            public UserDateTime Due { get; set; }

            /// <summary>戻りのアニメーションをする</summary>
            /// <param name="view"></param>
            /// <param name="additionalView"></param>
			public void ResetAnimation(View view, View additionalView = null)
            {
                ((View) view.Parent!)
                    .Animate()!
                    .SetDuration(100)
                    .TranslationY(0)
                    .WithLayer()
                    .WithStartAction(new RunnableAction(() =>
                    {
                        // ResetAnimation moves the parent back to translation 0 over 100 ms, which
                        // undoes the offset applied by StartActivityWithAnimation; the additional
                        // view is optional and is reset in the start action.
                        if (additionalView == null) return;

                        additionalView.Animate()!
                            .SetDuration(100)
                            .TranslationY(0)
                            .WithLayer()
                            .Start();
                    }))
                    .Start();
            }
        }

        /// <summary>
        /// AllDayOn shows the large date views; AllDayOff shows the hour, separator and minute
        /// views instead (see ChangeVisibility).
        /// </summary>
        private enum DateTimePickMode
        {
            AllDayOn = 0,
            AllDayOff = 1
        }

        /// <summary>
        /// The int value of each kind becomes the fragment tag suffix, e.g. Time gives
        /// "DateTimePickerActivity_1"; OnViewCreated and SetupBottomArea must build tags the same
        /// way.
        /// </summary>
        private enum PickerKind
        {
            Date,
            Time,
        }

        #region フィールド

        /// <summary>
        /// The sub labels are always shown: in all-day mode they hold the day-of-week name,
        /// otherwise the short date with day, and in both modes they are tap targets for date
        /// editing.
        /// </summary>
        private TextView? _startSub;
        private TextView? _endSub;

        private TextView? _startDate;
        private TextView? _endDate;

        /// <summary>
        /// Hour and minute are separate views so that each can be its own edit target; the
        /// separator only mirrors their selection.
        /// </summary>
        private TextView? _startDateTimeHour;
        private TextView? _startDateTimeSeparator;
        private TextView? _startDateTimeMinute;

        private TextView? _endDateTimeHour;
        private TextView? _endDateTimeSeparator;
        private TextView? _endDateTimeMinute;

        private TextView? _allDayLabel;

        /// <summary>
        /// SetDateText reads this mode, so it must be updated (via ChangeAllDay) before the date
        /// texts are redrawn.
        /// </summary>
        private DateTimePickMode _pickMode;

        #endregion

        #region オーバーライド

        protected override int LayoutResource => Resource.Layout.activity_date_time_picker;

        protected override ToolbarType ToolbarType => ToolbarType.Back;
        protected override bool RequireApplicationStarted => true;

        protected override bool RequireReloadOnResumed => false;

        protected override DateTimePickerViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new DateTimePickerViewModel(lifecycle);

        protected override void InitializeViewModel(DateTimePickerViewModel viewModel, Args args)
        {
            // Null args throw; otherwise IsUndefined picks which InitializeAsync overload runs.
            if (args is null) throw new ArgumentException("引数なしは未対応");

            if (args.IsUndefined)
            {
                // The async initialization is not awaited; its values reach the screen through the
                // view model observables subscribed in SetupView.
                viewModel.InitializeAsync(args.CanChooseUndefined).Forget();
            }
            else
            {
                viewModel.InitializeAsync(args.IsAllday,
                    args.StartsAt,
                    args.EndsAt,
                    args.Target,
                    args.CanChooseUndefined).Forget();
            }
        }

        protected override void OnViewCreated()
        {
            // 閉じるボタン
            var closeButton = FindViewById<View>(Resource.Id.closeButton);
            // The close button takes the same cancel path as the back button.
            closeButton.ClickAsViewAction(this,
                () => CancelClose(),
                ExecutingViewState.KeepCurrent);

            // 終日スイッチ
            var allDaySwitch = FindViewById<ThemeSwitch>(Resource.Id.allDaySwitch);
            // Changes are applied only while IsRunning is true. The order matters: the view model
            // is updated first, then ChangeAllDay switches _pickMode, and only then are both dates
            // redrawn; redrawing earlier would format them in the old mode.
            allDaySwitch.CheckedChange += (s, e) =>
            {
                if (!IsRunning.Value) return;

                ViewModel.UpdateIsAllDay(e.IsChecked);
                ChangeAllDay(e.IsChecked);

                SetDateText(ViewModel.StartDate.Value, true);
                SetDateText(ViewModel.EndDate.Value, false);
            };

            // テキストビューを構成(見出しのできたデータはボタンを兼ねているのでクリックイベント)
            _startSub = FindViewById<TextView>(Resource.Id.startSub);
            _endSub = FindViewById<TextView>(Resource.Id.endSub);

            _startDate = FindViewById<TextView>(Resource.Id.startDate)!;
            _endDate = FindViewById<TextView>(Resource.Id.endDate)!;

            _startDateTimeHour = FindViewById<TextView>(Resource.Id.startDateTimeHour);
            // Only the hour and minute views are underlined as tappable; the separator gets no
            // underline and no click handler.
            _startDateTimeHour.PaintFlags |= PaintFlags.UnderlineText;
            _startDateTimeSeparator = FindViewById<TextView>(Resource.Id.startDateTimeSeparator);
            _startDateTimeMinute = FindViewById<TextView>(Resource.Id.startDateTimeMinute);
            _startDateTimeMinute.PaintFlags |= PaintFlags.UnderlineText;

            _endDateTimeHour = FindViewById<TextView>(Resource.Id.endDateTimeHour);
            _endDateTimeHour.PaintFlags |= PaintFlags.UnderlineText;
            _endDateTimeSeparator = FindViewById<TextView>(Resource.Id.endDateTimeSeparator);
            _endDateTimeMinute = FindViewById<TextView>(Resource.Id.endDateTimeMinute);
            _endDateTimeMinute.PaintFlags |= PaintFlags.UnderlineText;

            _allDayLabel = FindViewById<TextView>(Resource.Id.allDayLabel);

            // InitTextView compares views by reference and sets colors on each of them, so every
            // field above must be assigned first.
            InitTextView();

            // Pickers the fragment manager restored after recreation have none of this instance's
            // handlers, so they are removed and SetupBottomArea adds ones that have them.
            foreach (var kind in new[] { PickerKind.Date, PickerKind.Time })
            {
                var restoredPicker = SupportFragmentManager.FindFragmentByTag($"{nameof(DateTimePickerActivity)}_{(int) kind}");
                // CommitNow removes the fragment synchronously, so the FindFragmentByTag in
                // SetupBottomArea returns null and a new picker is created with this instance's
                // handlers.
                if (restoredPicker != null) SupportFragmentManager.BeginTransaction().Remove(restoredPicker).CommitNow();
            }
        }

        protected override void SetupView(DateTimePickerViewModel viewModel)
        {
            // 終日フラグ
            var allDayValue = viewModel.IsAllday.Value;
            var allDaySwitch = FindViewById<ThemeSwitch>(Resource.Id.allDaySwitch);
            // The switch is set from the view model, and ChangeAllDay is called explicitly so the
            // mode and visibility are right whether or not the CheckedChange handler acts on this
            // assignment.
            allDaySwitch.Checked = allDayValue;
            ChangeAllDay(allDayValue);

            // 開始・終了日時
            viewModel.StartDate.SubscribeWeakWithLogging(x => SetDateText(x, true)).AddTo(SetupViewCleanable);
            viewModel.EndDate.SubscribeWeakWithLogging(x => SetDateText(x, false)).AddTo(SetupViewCleanable);

            // 開始・終了日時時間
            viewModel.StartHoursText.SubscribeWeakWithLogging(x => _startDateTimeHour!.Text = x).AddTo(SetupViewCleanable);
            viewModel.EndHoursText.SubscribeWeakWithLogging(x => _endDateTimeHour!.Text = x).AddTo(SetupViewCleanable);
            viewModel.StartMinutesText.SubscribeWeakWithLogging(x => _startDateTimeMinute!.Text = x)
                .AddTo(SetupViewCleanable);
            viewModel.EndMinutesText.SubscribeWeakWithLogging(x => _endDateTimeMinute!.Text = x)
                .AddTo(SetupViewCleanable);

            // 編集対象反映
            viewModel.Target.CombineLatest(viewModel.IsAllday, (target, isAllDayValue) => (target, isAllDayValue))
                .SubscribeWeakWithLogging(x =>
                {
                    var (target, isAllDay) = x;
                    var pickMode = !isAllDay ? DateTimePickMode.AllDayOff : DateTimePickMode.AllDayOn;

                    SetSelected(GetTargetTextView(target, isAllDay), pickMode);
                    SetupBottomArea(GetPickerTarget(target));
                }).AddTo(SetupViewCleanable);

            // Auto-completion supplies its own EditorResult, so CompleteClose uses it instead of
            // asking the view model.
            viewModel.AutoCompleted.SubscribeWeakWithLogging(x => CompleteClose(x))
                .AddTo(SetupViewCleanable);
        }

        /// <summary>EditorEditTargetからクリックした編集ピッカーの対象を判定</summary>
        /// <param name="editTarget"></param>
        /// <returns></returns>
        private PickerKind GetPickerTarget(EditTarget editTarget)
        {
            // Date targets map to the calendar and hour or minute targets to the time keyboard;
            // any other value throws.
            switch (editTarget)
            {
                case EditTarget.StartDate:
                    return PickerKind.Date;
                case EditTarget.StartHours:
                    return PickerKind.Time;
                case EditTarget.StartMinutes:
                    return PickerKind.Time;
                case EditTarget.EndDate:
                    return PickerKind.Date;
                case EditTarget.EndHours:
                    return PickerKind.Time;
                case EditTarget.EndMinutes:
                    return PickerKind.Time;
                default:
                    throw new ArgumentException("未対応です");
            }
        }

        /// <summary>EditTarget からテキストビューを取得する</summary>
        /// <param name="editTarget"></param>
        /// <param name="isAllDay"></param>
        /// <returns></returns>
        private TextView GetTargetTextView(EditTarget editTarget, bool isAllDay)
        {
            // For date targets the highlighted view depends on the mode, because the large date
            // views are hidden when the event is not all-day and the sub label stands in for them.
            switch (editTarget)
            {
                case EditTarget.StartDate:
                    return isAllDay ? _startDate : _startSub;
                case EditTarget.StartHours:
                    return _startDateTimeHour;
                case EditTarget.StartMinutes:
                    return _startDateTimeMinute;
                case EditTarget.EndDate:
                    return isAllDay ? _endDate : _endSub;
                case EditTarget.EndHours:
                    return _endDateTimeHour;
                case EditTarget.EndMinutes:
                    return _endDateTimeMinute;
                default:
                    throw new ArgumentException("未対応です");
            }
        }

        /// <summary>
        /// 下部のエリアを構成する
        /// </summary>
        /// <param name="mode"></param>
        private void SetupBottomArea(PickerKind mode)
        {
            // The tag follows the same scheme used in OnViewCreated, so a picker created earlier
            // is found again here.
            var tag = $"{nameof(DateTimePickerActivity)}_{(int) mode}";
            var transaction = SupportFragmentManager.BeginTransaction();
            var fragment = SupportFragmentManager.FindFragmentByTag(tag);

            // PrimaryNavigationFragment marks the picker currently on screen. If it is already the
            // wanted one, only its selected date is refreshed and no transaction is committed; any
            // other shown picker is detached.
            if (SupportFragmentManager.PrimaryNavigationFragment != null)
            {
                if (SupportFragmentManager.PrimaryNavigationFragment == fragment)
                {
                    // 閉じたりしなくても良い場合
                    InitializeFragment(fragment, mode);
                    return;
                }

                // 別のものが表示されていたら隠す
                transaction.Detach(SupportFragmentManager.PrimaryNavigationFragment);
            }

            // A detached picker stays in the fragment manager with its subscriptions, so switching
            // back reattaches it rather than creating a new one.
            if (fragment == null)
            {
                // A new calendar starts from ViewModel.CalendarTargetDay through its Args, so
                // InitializeFragment is not called for it.
                var newFragment = CreateNewFragment(mode);
                transaction.Add(Resource.Id.pickerContainer, newFragment, tag);
                transaction.SetPrimaryNavigationFragment(newFragment);
            }
            else
            {
                transaction.Attach(fragment);
                transaction.SetPrimaryNavigationFragment(fragment);

                InitializeFragment(fragment, mode);
            }

            // Pending transactions run right away, so the next call sees the updated tag lookup
            // and primary fragment; without this, two quick Target changes could both add a
            // fragment for the same tag.
            transaction.Commit();
            SupportFragmentManager.ExecutePendingTransactions();
        }

        /// <summary>
        /// 新しいフラグメントを作る
        /// </summary>
        /// <param name="mode"></param>
        /// <exception cref="ArgumentException"></exception>
        private GarvivikFragmentBase CreateNewFragment(PickerKind mode)
        {
            switch (mode)
            {
                case PickerKind.Date:
                {
                    var fragment = DatePickerCalendarFragment.Args
                        .CreateForDateTimePicker(ViewModel.CalendarTargetDay, ViewModel.CanChooseUndefined)
                        .CreateFragment();

                    // Only Valid selections are applied, and they go to the start or end date
                    // according to the current Target; any other target ignores them. The
                    // subscription lives with the activity's lifetime because the fragment
                    // outlives any single SetupView.
                    fragment.DateSelected.SubscribeWeakWithLogging(x =>
                    {
                        if (x.Item1 != SelectDateValidateResult.Valid) return;

                        if (ViewModel.Target.Value == EditTarget.StartDate)
                        {
                            ViewModel.UpdateStartDate(x.Item2);
                            return;
                        }

                        if (ViewModel.Target.Value == EditTarget.EndDate)
                        {
                            ViewModel.UpdateEndDate(x.Item2);
                        }
                    }).AddTo(LifetimeCleanable);

                    // Completing from the calendar closes with the view model's current values.
                    fragment.OnCompleteClickAction = () => CompleteClose();

                    // The undefined action is registered only when undefined is allowed.
                    if (ViewModel.CanChooseUndefined)
                    {
                        fragment.OnUnconfiguredClickAction = () => UnConfigureClose();
                    }

                    return fragment;
                }

                case PickerKind.Time:
                {
                    // Same pattern as the calendar, but this fragment uses events instead of
                    // action properties.
                    var fragment = TimeKeyboardFragment.Args.Create(true, ViewModel.CanChooseUndefined).CreateFragment();

                    fragment.TimeSelected.SubscribeWeakWithLogging(x =>
                    {
                        var target = ViewModel.Target.Value;
                        if (target == EditTarget.StartHours
                            || target == EditTarget.StartMinutes
                            || target == EditTarget.EndHours
                            || target == EditTarget.EndMinutes)
                        {
                            // The emitted string is parsed as an int and cast to
                            // TimeKeyboardInput; int.Parse throws if the string is not numeric.
                            // Input is applied only while an hour or minute target is active.
                            var input = (TimeKeyboardInput) int.Parse(x);
                            ViewModel.InputTime(input);
                        }
                    }).AddTo(LifetimeCleanable);

                    fragment.OnCompleteClick += (s, e) => CompleteClose();

                    if (ViewModel.CanChooseUndefined)
                    {
                        fragment.OnUnconfiguredClick += (s, e) => UnConfigureClose();
                    }

                    return fragment;
                }
                default:
                    // Only Date and Time pickers exist; any other value throws.
                    throw new ArgumentException("未対応のPickModeです");
            }
        }

        /// <summary>
        /// 要求済みの予定を再構成する
        /// </summary>
        /// <param name="fragment"></param>
        /// <param name="mode"></param>
        private void InitializeFragment(AndroidX.Fragment.App.Fragment fragment, PickerKind mode)
        {
            // Only the calendar gets synced; a time keyboard is left as it is.
            if (mode == PickerKind.Date)
            {
                var typed = (DatePickerCalendarFragment) fragment;
                // StartDate is used when the target is StartDate and EndDate in every other case,
                // which covers EndDate because only date targets map to the calendar.
                var date = ViewModel.Target.Value == EditTarget.StartDate ? ViewModel.StartDate.Value : ViewModel.EndDate.Value;
                typed.ChangeSelectDate(date);
            }
        }

        /// <summary>
        /// モードに応じて表示を切り替える
        /// </summary>
        /// <param name="mode"></param>
        private void ChangeVisibility(DateTimePickMode mode)
        {
            // Exactly one of the two groups is visible at a time; the sub labels are not touched
            // and stay visible in both modes.
            var allDayState = (mode == DateTimePickMode.AllDayOn).ToViewState();
            var allDayOffState = (mode == DateTimePickMode.AllDayOff).ToViewState();

            _startDate!.Visibility = allDayState;
            _endDate!.Visibility = allDayState;

            _startDateTimeHour.Visibility = allDayOffState;
            _startDateTimeSeparator.Visibility = allDayOffState;
            _startDateTimeMinute.Visibility = allDayOffState;

            _endDateTimeHour.Visibility = allDayOffState;
            _endDateTimeMinute.Visibility = allDayOffState;
            _endDateTimeSeparator.Visibility = allDayOffState;
            _endDateTimeMinute.Visibility = allDayOffState;
        }

        /// <summary>
        /// テキストビューのタップできる対象を色を変えて作る
        /// </summary>
        private void InitTextView()
        {
            // Separators have no mapping, so the loop below skips them before calling this; any
            // other unknown view throws.
            EditTarget GetEditTarget(TextView textView)
            {
                if (textView == _startDate || textView == _startSub) return EditTarget.StartDate;
                if (textView == _endDate || textView == _endSub) return EditTarget.EndDate;
                if (textView == _startDateTimeHour) return EditTarget.StartHours;
                if (textView == _startDateTimeMinute) return EditTarget.StartMinutes;
                if (textView == _endDateTimeHour) return EditTarget.EndHours;
                if (textView == _endDateTimeMinute) return EditTarget.EndMinutes;

                throw new ArgumentException("不正なTarget");
            }

            // The first matching state wins: a selected view is drawn in black and an unselected
            // one in the second color, so the Selected property alone drives the highlight.
            var colorState = new ColorStateList(new[] {new[] {+global::Android.Resource.Attribute.StateSelected}, new[] {-global::Android.Resource.Attribute.StateSelected}},
                new int[] {KnownColors.Black.ToAndroidColor(), new Garvivik.Shared.Media.Color(0xd5d5d5).ToAndroidColor()});

            TextView[] targets =
            {
                _startSub!, _endSub!,
                _startDate!, _endDate!,
                _startDateTimeHour!, _startDateTimeSeparator!, _startDateTimeMinute!,
                _endDateTimeHour!, _endDateTimeSeparator!, _endDateTimeMinute!
            };

            foreach (var item in targets)
            {
                // Separators get the color list too, so they light up together with their hour or
                // minute.
                item.SetTextColor(colorState);

                if (item == _startDateTimeSeparator || item == _endDateTimeSeparator)
                {
                    // 「:」の部分には何もイベントを登録しない
                    continue;
                }

                var target = GetEditTarget(item);
                // Each iteration captures its own target, and a tap only updates Target; the
                // highlight and the picker follow through the CombineLatest subscription in
                // SetupView.
                item.ClickAsViewAction(this, () => ViewModel.UpdateTarget(target), ExecutingViewState.KeepCurrent);
            }
        }

        /// <summary>
        /// タップ対象のViewに対して選択色を付与する
        /// </summary>
        /// <param name="view">選択を図るTextView</param>
        /// <param name="mode">終日予定のモード状態を渡す</param>
        private void SetSelected(TextView view, DateTimePickMode mode)
        {
            // In all-day mode start and end are highlighted as pairs, and any view that is not a
            // start view counts as end. In timed mode only the exact view is selected and the
            // separator follows its side; tapping _endDateTimeMinute selects it and the end
            // separator and clears the rest. The hidden large date views are left as they are.
            if (mode == DateTimePickMode.AllDayOn)
            {
                var isStartSelected = view == _startDate || view == _startSub;
                _startDate!.Selected = isStartSelected;
                _startSub!.Selected = isStartSelected;
                _endSub!.Selected = !isStartSelected;
                _endDate!.Selected = !isStartSelected;

                return;
            }

            _startSub!.Selected = view == _startSub;
            _endSub!.Selected = view == _endSub;

            _startDateTimeHour!.Selected = view == _startDateTimeHour;
            _startDateTimeSeparator!.Selected = view == _startDateTimeHour || view == _startDateTimeMinute;
            _startDateTimeMinute!.Selected = view == _startDateTimeMinute;

            _endDateTimeHour!.Selected = view == _endDateTimeHour;
            _endDateTimeSeparator!.Selected = view == _endDateTimeHour || view == _endDateTimeMinute;
            _endDateTimeMinute!.Selected = view == _endDateTimeMinute;
        }

        /// <summary>
        /// 終日予定状態にする
        /// </summary>
        /// <param name="isAllday"></param>
        private void ChangeAllDay(bool isAllday)
        {
            // _pickMode is set before ChangeVisibility and before any later SetDateText call reads
            // it.
            _pickMode = isAllday ? DateTimePickMode.AllDayOn : DateTimePickMode.AllDayOff;
            ChangeVisibility(_pickMode);

            _allDayLabel!.Text = isAllday ? GetString(Resource.String.label_allday_on) : GetString(Resource.String.label_all_day_off);
        }

        /// <summary>  日付表示を作る </summary>
        /// <param name="date"></param>
        /// <param name="isStart"></param>
        private void SetDateText(UserDate date, bool isStart)
        {
            // In all-day mode the sub label shows the day-of-week name and the large view shows
            // the short date; otherwise only the sub label is written, with the short date and
            // day, because the large views are hidden.
            var subText = isStart ? _startSub! : _endSub!;
            if (_pickMode == DateTimePickMode.AllDayOn)
            {
                var text = isStart ? _startDate! : _endDate!;

                subText.Text = date.DayOfWeek.ToName();
                text.Text = date.ToShortString();
            }
            else
            {
                subText.Text = date.ToShortWithDayString();
            }
        }

        /// <summary>
        /// Up navigation goes through the same cancel path as back.
        /// </summary>
        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            return false;
        }

        public override void OnBackPressed()
        {
            // 戻るボタンで終了した時
            CancelClose();
        }

        /// <summary>キャンセルして戻る</summary>
        private void CancelClose()
        {
            // A canceled result carries no dates.
            var result = new DateTimePickerResult()
            {
                Result = Result.Canceled,
                IsCanceled = true
            };

            Close(result);
        }

        /// <summary>未登録として戻る</summary>
        private void UnConfigureClose()
        {
            // The result is Ok with IsUndefined set, and Start and Due are left at their defaults.
            var result = new DateTimePickerResult()
            {
                Result = Result.Ok,
                IsCanceled = false,
                IsUndefined = true
            };

            Close(result);
        }

        /// <summary>完了として戻る</summary>
        /// <param name="result">完了とみなすEditorResult</param>
        private void CompleteClose(EditorResult? result = null)
        {
            // An explicit result from auto-completion takes priority; otherwise the view model's
            // current values are snapshotted.
            var editorResult = result ?? ViewModel.GetEditorResult();

            var activityResult = new DateTimePickerResult()
            {
                Result = Result.Ok,
                IsCanceled = false,
                IsUndefined = false,
                IsAllday = editorResult.IsAllday,
                Start = editorResult.StartsAt,
                Due = editorResult.EndsAt
            };

            Close(activityResult);
        }

        /// <summary>画面を閉じる</summary>
        /// <param name="result"></param>
        private void Close(DateTimePickerResult result)
        {
            // The result is set before the animation, so it is in place whichever path ends up
            // calling Finish.
            var intent = result.ToIntent();
            SetResult(result.Result, intent);

            try
            {
                var containerView = FindViewById<FrameLayout>(Resource.Id.pickerContainer)!;
                // The picker container slides down by its own height over 200 ms, and FillAfter
                // keeps it there until the activity finishes; the finish uses no transition (0, 0)
                // because the slide already played. If anything throws, the activity finishes at
                // once without the animation.
                var animation = new TranslateAnimation(0, 0, 0, containerView.Height);
                animation.Duration = 200;
                animation.FillAfter = true;

                containerView.StartAnimation(animation);
                animation.AnimationEnd += (s, e) =>
                {
                    Finish();
                    OverridePendingTransition(0, 0);
                };
            }
            catch
            {
                Finish();
            }
        }

        #endregion
    }
}
