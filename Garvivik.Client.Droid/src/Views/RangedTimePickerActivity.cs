/*
 * Runs a modal picker for editing a start and end time, with an all-day switch, and sends the
 * edited range back to the activity that opened it. The caller builds Args, and
 * StartActivityWithAnimation slides the caller's row into place before launching.
 * InitializeViewModel hands the args to the view model. OnViewCreated wires the views and taps,
 * and SetupView binds the view model's texts and edit target to the labels, the selection
 * highlight and a time keypad fragment. Keypad digits go to ViewModel.InputTime, and every exit
 * path ends in Close, which sets the activity result before finishing.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.Fragment.App;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains;
using static Garvivik.Client.Logics.Domains.RangedTimeEditor;
using Garvivik.Shared;
using MessagePack;
using Garvivik.Client.Droid.Infrastructures;
using EditorResult = Garvivik.Client.Logics.Domains.RangedTimeEditor.Result;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 日時および時間用の PickerActivity
    /// </summary>
    [Activity(Theme = "@style/AppTheme.NoActionBar.TransparentBack", ScreenOrientation = ScreenOrientation.Behind, Label = "")]
    public class RangedTimePickerActivity : ViewModelActivityBase<RangedTimePickerActivity.Args, RangedTimePickerViewModel>
    {
        /// <summary>
        /// Input carried to the activity by intent; the Key indexes fix the MessagePack layout, so
        /// each property needs a distinct key that both the sender and this activity read the same
        /// way.
        /// </summary>
        [MessagePackObject(false)]
        public class Args : ActivityArgs<RangedTimePickerActivity>
        {
            /// <summary>
            /// 終日モードか
            /// </summary>
            [Key(0)]
            public bool IsAllday { get; set; }

            /// <summary>
            /// 編集中の開始時間 ローカル時刻
            /// </summary>
            [Key(1)]
            public UserTime StartTime { get; set; }

            /// <summary>
            /// 編集中の終了時間 ローカル時刻
            /// </summary>
            [Key(2)]
            public UserTime EndTime { get; set; }

            /// <summary>
            /// 編集対象
            /// </summary>
            [Key(3)]
            public EditTarget Target { get; set; }

            /// <summary>
            /// Fills all four fields at once, so a caller cannot leave one at its default by
            /// accident.
            /// </summary>
            public static Args CreateDefined(bool isAllday, UserTime startTime, UserTime endTime, EditTarget target) =>
                new Args
                {
                    IsAllday = isAllday,
                    StartTime = startTime,
                    EndTime = endTime,
                    Target = target,
                };

            /// <summary>
            /// Slides the parent of targetViewId over 80 ms so the target's top lands at scrollY,
            /// then starts the picker; for example scrollY 300 and Top 120 move the parent down 180
            /// px.
            /// </summary>
            public void StartActivityWithAnimation(Activity activity, [IdRes] int targetViewId, int scrollY)
            {
                var targetView = activity.FindViewById<View>(targetViewId);

                // The intent is built before the animation starts, so the end action only has to
                // launch it.
                var intent = this.ToIntent(activity);
                ((View) targetView.Parent!)
                    .Animate()
                    .SetDuration( 80 ) /*ms*/
                    .TranslationY( scrollY - targetView.Top ) /*offset*/
                    .WithLayer()
                    .WithEndAction( new Java.Lang.Runnable( () =>
                        {
                            // The request code is default, i.e. 0; the fade pair replaces the
                            // platform's usual opening transition.
                            activity.StartActivityForResult( intent, default);
                            activity.OverridePendingTransition( global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut );
                        } ) )
                    .Start();
            }

            /// <summary>
            /// Same slide-then-launch as the Activity overload, but launched through the fragment
            /// so the result is delivered to it.
            /// </summary>
            public void StartActivityWithAnimation(GarvivikFragmentBase fragment, [IdRes] int targetViewId, int scrollY)
            {
                // fragment.View and RequireContext are used only after this check, because a
                // detached fragment has no view or context to read.
                if (!fragment.IsAttached()) return;
                
                var targetView = fragment.View!.FindViewById<View>(targetViewId);

                var intent = this.ToIntent(fragment.RequireContext());
                ((View) targetView.Parent!)
                    .Animate()
                    .SetDuration( 80 ) /*ms*/
                    .TranslationY( scrollY - targetView.Top ) /*offset*/
                    .WithLayer()
                    .WithEndAction( new Java.Lang.Runnable( () =>
                        {
                            // The host activity is checked again because it can go away during the
                            // 80 ms animation; in that case nothing is launched.
                            fragment.Activity?.StartActivityFromFragment( fragment, intent, default );
                            fragment.Activity?.OverridePendingTransition( global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut );
                        } ) )
                    .Start();
            }

        }

        /// <summary>
        /// Result sent back to the caller; when IsCanceled is true, IsAllday stays false and Start
        /// and Due stay null.
        /// </summary>
        [MessagePackObject(false)]
        public class RangedTimePickerResult : ViewResult
        {
            /// <summary>
            /// キャンセルされたか
            /// </summary>
            [Key(0)]
            public bool IsCanceled { get; set; }

            /// <summary>
            /// 終日モードか
            /// </summary>
            [Key(1)]
            public bool IsAllday { get; set; }

            /// <summary>
            /// 開始時間
            /// </summary>
            [Key(2)]
            public UserTime? Start { get; set; }

            /// <summary>
            /// 終了時間
            /// </summary>
            [Key(3)]
            public UserTime? Due { get; set; }

            /// <summary>
            /// Moves the parent of the given view back to zero translation over 100 ms, undoing an
            /// offset such as the one StartActivityWithAnimation applies.
            /// </summary>
            public void ResetAnimation(View view)
            {
                var targetView = (View) view.Parent!;
                targetView.Animate()
                          .SetDuration( 100 ) /*ms*/
                          .TranslationY( 0 )
                          .WithLayer()
                          .Start();
            }

        }

        /// <summary>
        /// Selects which layout ChangeVisibility and SetSelected use: the single all-day label or
        /// the four hour and minute fields.
        /// </summary>
        enum RangedTimePickMode
        {
            AllDayOn,
            AllDayOff,
        }

        private TextView            _startMain;
        private TextView            _startDateTimeHour;
        private TextView            _startDateTimeSeparator;
        private TextView            _startDateTimeMinute;
        private TextView            _endDateTimeHour;
        private TextView            _endDateTimeSeparator;
        private TextView            _endDateTimeMinute;
        private TextView            _allDayLabel;
        /// <summary>
        /// Written only by ChangeAllDay, so it always matches the switch state last applied to the
        /// views.
        /// </summary>
        private RangedTimePickMode _pickMode;

        protected override int                 LayoutResource { get; } = Resource.Layout.X_RangedTimePicker;
        protected override ToolbarType         ToolbarType    { get; } = ToolbarType.Back;
        protected override bool                RequireApplicationStarted => true;
        protected override bool                RequireReloadOnResumed    => false;

        protected override RangedTimePickerViewModel CreateViewModel( IViewStateLifecycle lifecycle )
            => new RangedTimePickerViewModel( lifecycle );

        /// <summary>
        /// The returned task is not awaited, so this method returns before the view model has
        /// finished initializing.
        /// </summary>
        protected override void InitializeViewModel( RangedTimePickerViewModel viewModel, Args args )
        {
            viewModel.InitializeAsync( args.IsAllday, args.StartTime, args.EndTime, args.Target ).Forget();
        }

        protected override void OnViewCreated()
        {
            // 閉じる
            this.FindViewById<View>( Resource.Id.X_rangedTimePicker_closeBtn )
                .ClickAsViewAction( 
                    this,
                    () => CancelClose() );

            // 終日モード
            var themeSwitch = this.FindViewById<ThemeSwitch>( Resource.Id.X_rangedTimePicker_allDayEnableSwitch );
            // The handler acts only while IsRunning is true; SetupView calls ChangeAllDay itself
            // after setting Checked, so the initial layout does not depend on this handler.
            themeSwitch.CheckedChange += ( s, e ) =>
                {
                    if (!this.IsRunning.Value) return;
                    ViewModel.UpdateIsAllDay(e.IsChecked);
                    this.ChangeAllDay( e.IsChecked );
                };

            // 時間
            this._startMain = this.FindViewById<TextView>( Resource.Id.X_rangedTimePicker_startMain );
            // The hour and minute fields are underlined to mark them as tappable; the separators
            // and the all-day label are not.
            this._startDateTimeHour = this.FindViewById<TextView>( Resource.Id.X_rangedTimePicker_startDateTimeHour );
            this._startDateTimeHour.PaintFlags |= PaintFlags.UnderlineText;
            this._startDateTimeSeparator = this.FindViewById<TextView>( Resource.Id.X_rangedTimePicker_startDateTimeSeparator );
            this._startDateTimeMinute = this.FindViewById<TextView>( Resource.Id.X_rangedTimePicker_startDateTimeMinute );
            this._startDateTimeMinute.PaintFlags |= PaintFlags.UnderlineText;
            
            this._endDateTimeHour = this.FindViewById<TextView>( Resource.Id.X_rangedTimePicker_endDateTimeHour );
            this._endDateTimeHour.PaintFlags |= PaintFlags.UnderlineText;
            this._endDateTimeSeparator = this.FindViewById<TextView>( Resource.Id.X_rangedTimePicker_endDateTimeSeparator );
            this._endDateTimeMinute = this.FindViewById<TextView>( Resource.Id.X_rangedTimePicker_endDateTimeMinute );
            this._endDateTimeMinute.PaintFlags |= PaintFlags.UnderlineText;

            this._allDayLabel = this.FindViewById<TextView>( Resource.Id.X_rangedTimePicker_allDay_label );

            // Must run after every field above is assigned, because it compares views against
            // these fields to decide which ones get click handlers.
            this.InitTextView();

            // A keypad the fragment manager restored after recreation has none of this instance's
            // handlers, so it is removed and SetupBottomArea adds one that has them.
            var restoredKeypad = this.SupportFragmentManager.FindFragmentByTag( $"{nameof(DateTimePickerActivity)}_{(int) PickerKind.Time}" );
            if (restoredKeypad != null) this.SupportFragmentManager.BeginTransaction().Remove( restoredKeypad ).CommitNow();
        }

        protected override void SetupView( RangedTimePickerViewModel viewModel )
        {
            var isAllday = viewModel.IsAllday.Value;
            
            var themeSwitch = this.FindViewById<ThemeSwitch>( Resource.Id.X_rangedTimePicker_allDayEnableSwitch );
            themeSwitch.Checked = isAllday;
            // Applies the layout directly instead of relying on the CheckedChange handler.
            this.ChangeAllDay( isAllday );

            // Each text subscription is added to SetupViewCleanable, tying it to this SetupView
            // pass rather than to the whole activity.
            viewModel.StartHoursText
                     .SubscribeWeakWithLogging( x => this._startDateTimeHour.Text = x )
                     .AddTo( this.SetupViewCleanable );

            viewModel.EndHoursText
                     .SubscribeWeakWithLogging( x => this._endDateTimeHour.Text = x )
                     .AddTo( this.SetupViewCleanable );
            
            viewModel.StartMinutesText
                     .SubscribeWeakWithLogging( x => this._startDateTimeMinute.Text = x )
                     .AddTo( this.SetupViewCleanable );

            viewModel.EndMinutesText
                     .SubscribeWeakWithLogging( x => this._endDateTimeMinute.Text = x )
                     .AddTo( this.SetupViewCleanable );

            // CombineLatest emits once both streams have a value, then again whenever either one
            // changes, so switching all-day mode also refreshes the highlight.
            var targetTuple = viewModel.Target.CombineLatest( viewModel.IsAllday, ( target, isAllDayValue ) => ( target, isAllDayValue ) );
            targetTuple.SubscribeWeakWithLogging( x =>
            {
                var (target, isAllDayValue) = x;
                this.SetSelected( this.GetTargetTextView( target ), isAllDayValue ? RangedTimePickMode.AllDayOn : RangedTimePickMode.AllDayOff );
                // Runs on every emission; SetupBottomArea returns early when the keypad is already
                // the primary navigation fragment, so repeated calls do not add another keypad.
                this.SetupBottomArea(PickerKind.Time);
            } ).AddTo( this.SetupViewCleanable );

            // 自動完了
            viewModel.AutoCompleted
                     .SubscribeWeakWithLogging( x => CompleteClose(x) )
                     .AddTo( this.SetupViewCleanable );

        }

        /// <summary>
        /// Maps an edit target to its field; any other value throws, even in all-day mode, because
        /// this is evaluated before SetSelected checks the mode.
        /// </summary>
        private TextView GetTargetTextView( EditTarget editTarget )
            => editTarget switch
            {
                EditTarget.StartHours      => _startDateTimeHour,
                EditTarget.StartMinutes => _startDateTimeMinute, 
                EditTarget.EndHours        => _endDateTimeHour,
                EditTarget.EndMinutes   => _endDateTimeMinute,
                _                          => throw new ArgumentException("未対応です"),
            };

        /// <summary>
        /// The numeric value is part of the keypad's fragment tag, so reordering these members
        /// changes the tag.
        /// </summary>
        enum PickerKind
        {
            Date,
            Time
        }

        private void SetupBottomArea(PickerKind mode)
        {
            var transaction = this.SupportFragmentManager
                .BeginTransaction();

            switch (mode)
            {
                case PickerKind.Date:
                    // The Date branch only detaches the current primary fragment and adds nothing
                    // in its place.
                    transaction.Detach(this.SupportFragmentManager.PrimaryNavigationFragment);
                    break;

                case PickerKind.Time:
                    // Gives "DateTimePickerActivity_1" for Time; OnViewCreated builds the same
                    // string to find a restored keypad.
                    var tag = $"{nameof(DateTimePickerActivity)}_{(int) mode}";
                    var timeKeyboardFragment = this.SupportFragmentManager.FindFragmentByTag(tag);
                    if (this.SupportFragmentManager.PrimaryNavigationFragment != null)
                    {
                        // The keypad is already showing, so the method leaves before Commit and
                        // changes nothing.
                        if (this.SupportFragmentManager.PrimaryNavigationFragment == timeKeyboardFragment)
                        {
                            return;
                        }
                        transaction.Detach(this.SupportFragmentManager.PrimaryNavigationFragment);
                    }

                    if (timeKeyboardFragment == null)
                    {
                        // A new keypad is created only when no fragment carries the tag; otherwise
                        // the existing one is reattached, which keeps the subscriptions it already
                        // has.
                        var fragment = TimeKeyboardFragment.Args
                                                           .Create( true, false )
                                                           .CreateFragment();

                        // Digits are routed only while one of the four time targets is active;
                        // other targets ignore the key.
                        fragment.TimeSelected.SubscribeWeakWithLogging( x =>
                        {
                            var target = ViewModel.Target.Value;
                            switch (target)
                            {
                                case EditTarget.StartHours:
                                case EditTarget.StartMinutes:
                                case EditTarget.EndHours:
                                case EditTarget.EndMinutes:
                                    // The keypad reports a string, which is parsed as an integer
                                    // and cast; text that is not a number makes int.Parse throw
                                    // inside this handler.
                                    var input = (TimeKeyboardInput)int.Parse( x );
                                    ViewModel.InputTime( input );
                                    break;
                                default:
                                    break;
                            }
                        } ).AddTo( this.LifetimeCleanable );

                        // A null argument makes CompleteClose take the view model's current
                        // result.
                        fragment.OnCompleteClick += ( s, e ) => CompleteClose( null );

                        transaction.Add( Resource.Id.X_rangedTimePicker_bottomFragmentFrame, fragment, tag );
                        // Marking the keypad as the primary navigation fragment is what the
                        // early-return check above compares against on the next call.
                        transaction.SetPrimaryNavigationFragment(fragment);
                    }
                    else
                    {
                        transaction.Attach( timeKeyboardFragment );
                        transaction.SetPrimaryNavigationFragment(timeKeyboardFragment);
                    }

                    break;

                default:
                    throw new ArgumentOutOfRangeException( nameof( mode ), mode, null );
            }

            transaction.Commit();
            // Runs the commit at once, so a later FindFragmentByTag sees the keypad and a quick
            // second call does not add a duplicate.
            this.SupportFragmentManager.ExecutePendingTransactions();
        }

        /// <summary>
        /// All-day mode shows only _startMain; otherwise only the hour, separator and minute fields
        /// show.
        /// </summary>
        private void ChangeVisibility(RangedTimePickMode mode)
        {
            var allDayViewState = (mode == RangedTimePickMode.AllDayOn).ToViewState();
            var dateTimeViewState = (mode == RangedTimePickMode.AllDayOff).ToViewState();

            this._startMain.Visibility = allDayViewState;

            this._startDateTimeHour.Visibility = dateTimeViewState;
            this._startDateTimeSeparator.Visibility = dateTimeViewState;
            this._startDateTimeMinute.Visibility = dateTimeViewState;

            this._endDateTimeHour.Visibility = dateTimeViewState;
            this._endDateTimeMinute.Visibility = dateTimeViewState;
            this._endDateTimeSeparator.Visibility = dateTimeViewState;
            this._endDateTimeMinute.Visibility = dateTimeViewState;
        }

        /// <summary>
        /// Gives every label the same selected and unselected colours and makes the four time
        /// fields tappable.
        /// </summary>
        private void InitTextView()
        {
            // Returns null for _startMain and the separators, so they get colours but no click
            // handler.
            EditTarget? GetEditTarget(TextView textView)
            {
                if (textView == this._startDateTimeHour) return EditTarget.StartHours;
                if (textView == this._startDateTimeMinute) return EditTarget.StartMinutes;
                if (textView == this._endDateTimeHour) return EditTarget.EndHours;
                if (textView == this._endDateTimeMinute) return EditTarget.EndMinutes;
                return null;
            }

            // State sets are matched in order, so selected views are drawn black and all others in
            // the fixed colour value.
            var defaultColor = new Android.Content.Res.ColorStateList(new[]
            {
                new[]
                {
                    global::Android.Resource.Attribute.StateSelected
                },
                new[]
                {
                    -global::Android.Resource.Attribute.StateSelected
                }
            }, new int[]
            {
                Shared.Media.KnownColors.Black.ToAndroidColor(),
                new Shared.Media.Color(14013909).ToAndroidColor()
            });

            TextView [] views =
            {
                this._startMain,
                this._startDateTimeHour,
                this._startDateTimeSeparator,
                this._startDateTimeMinute,
                this._endDateTimeHour,
                this._endDateTimeSeparator,
                this._endDateTimeMinute
            };

            foreach (var view in views)
            {
                view.SetTextColor( defaultColor );

                var target = GetEditTarget( view );
                if (target.HasValue)
                {
                    view.Clickable = true;
                    // A tap only updates the view model's target; the highlight and keypad change
                    // when Target emits through the subscription in SetupView.
                    view.ClickAsViewAction( 
                        this, 
                        () => this.ViewModel.UpdateTarget( target.Value ) );
                }
            }

        }

        /// <summary>
        /// Drives the colours set in InitTextView through the Selected state.
        /// </summary>
        private void SetSelected( TextView view, RangedTimePickMode mode )
        {
            // In all-day mode only _startMain is marked, and the hidden time fields keep their
            // previous state.
            if (mode == RangedTimePickMode.AllDayOn)
            {
                this._startMain.Selected = true;
            }
            else
            {
                this._startDateTimeHour.Selected = view == this._startDateTimeHour;
                // A separator lights with either field on its side; for EndMinutes, only
                // _endDateTimeMinute and _endDateTimeSeparator are selected.
                this._startDateTimeSeparator.Selected = view == this._startDateTimeHour || view == this._startDateTimeMinute;
                this._startDateTimeMinute.Selected = view == this._startDateTimeMinute;

                this._endDateTimeHour.Selected = view == this._endDateTimeHour;
                this._endDateTimeSeparator.Selected = view == this._endDateTimeHour || view == this._endDateTimeMinute;
                this._endDateTimeMinute.Selected = view == this._endDateTimeMinute;
            }
        }

        /// <summary>
        /// 毎日の表示状態切り替えを処理
        /// </summary>
        private void ChangeAllDay(bool isAllday)
        {
            // The label text changes here as well as the visibility, so the all-day switch and the
            // label always agree.
            this._pickMode = isAllday ? RangedTimePickMode.AllDayOn : RangedTimePickMode.AllDayOff;
            this.ChangeVisibility( _pickMode );
            this._allDayLabel.Text = isAllday ? GetString( Resource.String.X_allDay ) : GetString( Resource.String.X_daily );
        }

        public override bool OnSupportNavigateUp()
        {
            this.OnBackPressed();
            // Returns false after OnBackPressed, so the up button leaves only through CancelClose.
            return false; // 遷移しない
        }

        public override void OnBackPressed()
        {
            this.CancelClose();
        }
        
        /// <summary>
        /// Sends a Canceled result with no times.
        /// </summary>
        private void CancelClose()
        {
            var result = new RangedTimePickerResult()
            {
                Result     = global::Android.App.Result.Canceled,
                IsCanceled = true,
            };

            this.Close(result);
        }

        private void CompleteClose(EditorResult? result)
        {
            // AutoCompleted supplies a ready result; the keypad's complete button passes null, so
            // the view model's current state is read instead.
            var editResult = result ?? ViewModel.GetEditorResult();
            
            var intentResult = new RangedTimePickerResult()
            {
                Result     = global::Android.App.Result.Ok,
                IsCanceled = false,
                IsAllday   = editResult.IsAllday,
                Start      = editResult.StartTime,
                Due        = editResult.EndTime
            };

            this.Close(intentResult);
        }

        /// <summary>
        /// SetResult runs before the animation, so the caller receives the result even when the try
        /// block fails.
        /// </summary>
        private void Close(RangedTimePickerResult result)
        {
            var intent = result.ToIntent();
            this.SetResult( result.Result, intent );
            
            try
            {
                var frame = FindViewById<FrameLayout>(Resource.Id.X_rangedTimePicker_bottomFragmentFrame);
                // Moves the bottom frame down by its own height, taking the keypad off screen.
                var anim = new Android.Views.Animations.TranslateAnimation(0, 0, 0, frame.Height);
                anim.Duration = 200;
                // FillAfter keeps the frame at its end position until Finish, so it does not snap
                // back.
                anim.FillAfter = true;
                frame.StartAnimation( anim );
                anim.AnimationEnd += ( s, e ) =>
                {
                    this.Finish();
                    // Zero resources remove the platform's closing transition after the slide.
                    this.OverridePendingTransition( 0, 0 );
                };
            }
            catch
            {
                // If the animation cannot be set up, the activity finishes at once with the result
                // already set.
                this.Finish();
            }
        }
    }
}
