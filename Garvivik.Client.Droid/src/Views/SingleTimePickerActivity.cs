/*
 * Presents a transparent overlay for picking a single hour-and-minute value and returns it to the
 * caller as a result intent. The view model holds the editing state. A keypad fragment feeds
 * digits into InputTime, tapping the hour or minute label switches the edit target, and the
 * HoursText, MinutesText and Target streams update the labels and their selection. The picker is
 * cancelled by a base-view tap, back or up, or completed by the keypad's complete button or the
 * AutoCompleted stream. In every case Close sets the result and slides the keypad area down before
 * finishing.
 */
using System;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using MessagePack;
using Color = Garvivik.Shared.Media.Color;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Theme = "@style/AppTheme.NoActionBar.TransparentBack", Label = "",
        ScreenOrientation = ScreenOrientation.Behind)]
    public class SingleTimePickerActivity : ViewModelActivityBase<SingleTimePickerActivity.Args, SingleTimePickerViewModel>
    {
        protected override int LayoutResource => Resource.Layout.SingleTimePickerActivity;
        protected override ToolbarType ToolbarType => ToolbarType.Back;
        protected override bool RequireApplicationStarted => true;
        protected override bool RequireReloadOnResumed => false;

        /// <summary>
        /// These three label fields are set in OnViewCreated and hold null until then, despite
        /// their non-nullable type.
        /// </summary>
        private TextView _timeTitle = null!;
        private TextView _timeHour = null!;
        private TextView _timeMinute = null!;

        protected override SingleTimePickerViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
            new SingleTimePickerViewModel(lifecycle);

        /// <summary>
        /// Missing args fall back to a zero time and an empty title, and editing starts on the
        /// hours.
        /// </summary>
        protected override void InitializeViewModel(SingleTimePickerViewModel viewModel, Args args) =>
            viewModel.InitializeAsync(args?.Time ?? UserTime.Zero, SingleTimeEditor.EditTarget.Hours,
                    args?.TimeTitle ?? "")
                .Forget();

        protected override void OnViewCreated()
        {
            // Tapping the base view cancels, in the same way that back and up do.
            FindViewById<View>(Resource.Id.view_startup_base).ClickAsViewAction(this, () => CancelClose());

            _timeTitle = FindViewById<TextView>(Resource.Id.textView_time_title)!;
            _timeHour = FindViewById<TextView>(Resource.Id.textView_time_hour)!;
            _timeHour.PaintFlags |= PaintFlags.UnderlineText;
            _timeMinute = FindViewById<TextView>(Resource.Id.textView_time_minute)!;
            _timeMinute.PaintFlags |= PaintFlags.UnderlineText;

            var headerArea = FindViewById<View>(Resource.Id.time_header_area)!;
            // PaddingStart from the arguments overrides only the header's start padding; the other
            // sides keep their layout values, and a null value also keeps the layout's start
            // padding.
            headerArea.SetPaddingRelative(Arguments?.PaddingStart ?? headerArea.PaddingStart, headerArea.PaddingTop,
                headerArea.PaddingEnd, headerArea.PaddingBottom);

            InitTextView();
            // A keypad the fragment manager restored after recreation has none of this instance's
            // handlers, so it is removed and SetupBottomArea adds one that has them.
            var restoredKeypad = SupportFragmentManager.FindFragmentByTag($"{nameof(SingleTimePickerActivity)}_BottomFragment");
            if (restoredKeypad != null) SupportFragmentManager.BeginTransaction().Remove(restoredKeypad).CommitNow();
            SetupBottomArea();
        }

        protected override void SetupView(SingleTimePickerViewModel viewModel)
        {
            _timeTitle.Text = viewModel.TitleText;
            // Each subscription is added to SetupViewCleanable, which owns its lifetime for this
            // setup.
            viewModel.HoursText.SubscribeWeakWithLogging(x => _timeHour.Text = x)
                .AddTo(SetupViewCleanable);
            viewModel.MinutesText.SubscribeWeakWithLogging(x => _timeMinute.Text = x)
                .AddTo(SetupViewCleanable);

            // AutoCompleted passes its editor result straight to CompleteClose, so the view model
            // can finish the pick without the complete button.
            viewModel.AutoCompleted.SubscribeWeakWithLogging(x => CompleteClose(x))
                .AddTo(SetupViewCleanable);
            // Target decides which label is drawn as selected, and any value other than Hours
            // selects the minute label.
            viewModel.Target
                .SubscribeWeakWithLogging(x => SetSelected(x == SingleTimeEditor.EditTarget.Hours ? _timeHour : _timeMinute))
                .AddTo(SetupViewCleanable);
        }

        private void SetupBottomArea()
        {
            // ナビゲーションFragmentを初置き換え
            var fragmentTag = $"{nameof(SingleTimePickerActivity)}_BottomFragment";
            var transaction = SupportFragmentManager.BeginTransaction();
            var foundFragment = SupportFragmentManager.FindFragmentByTag(fragmentTag);
            // If a different fragment is the primary navigation fragment, it is detached in the
            // same transaction so that only the keypad remains attached.
            if (SupportFragmentManager.PrimaryNavigationFragment != null)
            {
                // すでに表示中だったら処理しない
                if (SupportFragmentManager.PrimaryNavigationFragment == foundFragment) return;
                transaction.Detach(SupportFragmentManager.PrimaryNavigationFragment);
            }

            // A keypad not found by tag is created, added and made primary; one that is found is
            // reattached and made primary instead.
            if (foundFragment == null)
            {
                var fragment = CreateNewFragment();
                transaction.Add(Resource.Id.time_content_area, fragment, fragmentTag);
                transaction.SetPrimaryNavigationFragment(fragment);
            }
            else
            {
                transaction.Attach(foundFragment);
                transaction.SetPrimaryNavigationFragment(foundFragment);
            }

            transaction.Commit();
            // ExecutePendingTransactions applies the commit immediately, so the keypad exists when
            // this method returns.
            SupportFragmentManager.ExecutePendingTransactions();
        }

        private GarvivikFragmentBase CreateNewFragment()
        {
            // TimeSelected emits strings that are parsed with int.Parse and cast to
            // TimeKeyboardInput; the subscription is added to LifetimeCleanable rather than
            // SetupViewCleanable.
            var fragment = TimeKeyboardFragment.Args.Create(true, false).CreateFragment();
            fragment.TimeSelected.SubscribeWeakWithLogging(x => ViewModel.InputTime((TimeKeyboardInput) int.Parse(x)))
                .AddTo(LifetimeCleanable);
            // The complete button passes null, so CompleteClose takes the view model's current
            // editor result.
            fragment.OnCompleteClick += (s, e) => CompleteClose(null);
            return fragment;
        }

        private void InitTextView()
        {
            // Maps a label to its edit target; only the two time labels are passed in below, so
            // the throw is not reached from this method.
            SingleTimeEditor.EditTarget GetEditTarget(View view)
            {
                if (view.Equals(_timeHour)) return SingleTimeEditor.EditTarget.Hours;
                if (view.Equals(_timeMinute)) return SingleTimeEditor.EditTarget.Minutes;
                throw new ArgumentException("不正なTarget");
            }

            // Selected labels draw black and unselected labels draw the second color; SetSelected
            // toggles Selected, so the color follows the current target.
            var colorStateList = new Android.Content.Res.ColorStateList(new[]
                {
                    new[] {Android.Resource.Attribute.StateSelected},
                    new[] {-Android.Resource.Attribute.StateSelected}
                }, new[]
                {
                    (int) KnownColors.Black.ToAndroidColor(),
                    (int) new Color(0xd5d5d5).ToAndroidColor()
                }
            );
            var targets = new[] {_timeHour, _timeMinute};
            foreach (var t in targets)
            {
                t.SetTextColor(colorStateList);
                // target is captured per iteration, so each click handler switches to its own
                // label's target.
                var target = GetEditTarget(t);
                t.ClickAsViewAction(this, () => ViewModel.UpdateTarget(target));
            }
        }

        private void SetSelected(View view)
        {
            // When view is one of the two labels, exactly one ends up selected; any other view
            // clears both.
            _timeHour.Selected = view.Equals(_timeHour);
            _timeMinute.Selected = view.Equals(_timeMinute);
        }

        public override bool OnSupportNavigateUp()
        {
            // Up is handled as back, so it cancels the pick before returning false.
            OnBackPressed();
            return false;
        }

        public override void OnBackPressed()
        {
            CancelClose();
        }

        private void CancelClose()
        {
            // A cancel reports Result.Canceled with IsCanceled set and leaves Time at its default.
            var result = new SingleTimePickerResult {Result = Result.Canceled, IsCanceled = true};
            Close(result);
        }

        private void CompleteClose(SingleTimeEditor.Result? result)
        {
            // A result from AutoCompleted is used as it is; a null one falls back to the view
            // model's current editor state.
            var editorResult = result ?? ViewModel.GetEditorResult();
            var viewResult = new SingleTimePickerResult
            {
                Result = Result.Ok,
                IsCanceled = false,
                Time = editorResult.Time
            };
            Close(viewResult);
        }

        private void Close(SingleTimePickerResult result)
        {
            Intent intent = result.ToIntent();
            // The result is set before the animation, so it is already in place if the animation
            // throws and the catch finishes at once.
            SetResult(result.Result, intent);

            try
            {
                var baseLayout = FindViewById<FrameLayout>(Resource.Id.time_content_area)!;
                // The animation slides the keypad area down by its own height over 200 ms, and
                // FillAfter keeps it there until Finish runs at the animation end, with
                // OverridePendingTransition(0, 0) suppressing the exit transition.
                var anim = new Android.Views.Animations.TranslateAnimation(0f, 0f, 0f,
                    (float) baseLayout.Height)
                {
                    Duration = 200,
                    FillAfter = true
                };
                baseLayout.StartAnimation(anim);
                anim.AnimationEnd += (s, e) =>
                {
                    Finish();
                    OverridePendingTransition(0, 0);
                };
            }
            catch
            {
                // If building or starting the animation throws, the activity finishes immediately
                // without the slide.
                Finish();
            }
        }

        /// <summary>
        /// The Key numbers fix each property's position in the serialized args, so they must stay
        /// unique and stable.
        /// </summary>
        [MessagePackObject]
        public class Args : ActivityArgs<SingleTimePickerActivity>
        {
            [Key(0)]
            public UserTime Time { get; set; }

            [Key(1)]
            public string TimeTitle { get; set; }

            /// <summary>
            /// A null value keeps the layout's own start padding for the header.
            /// </summary>
            [Key(2)]
            public int? PaddingStart { get; set; }

            public static Args Create(UserTime time, string timeTitle, int? paddingStart = null) => new Args
            {
                Time = time,
                TimeTitle = timeTitle,
                PaddingStart = paddingStart
            };

            /// <summary>
            /// Starts the picker with request code 0 and a fade transition; the result arrives
            /// through the caller's activity-result callback.
            /// </summary>
            public void StartActivityWithAnimation(Activity activity)
            {
                var intent = ToIntent(activity);
                activity.StartActivityForResult(intent, 0);
                activity.OverridePendingTransition(Android.Resource.Animation.FadeIn,
                    Android.Resource.Animation.FadeOut);
            }
        }

        /// <summary>
        /// Carried back in the result intent; Time is meaningful only when IsCanceled is false,
        /// because a cancel leaves it at its default.
        /// </summary>
        [MessagePackObject]
        public class SingleTimePickerResult : ViewResult
        {
            [Key(0)]
            public bool IsCanceled { get; set; }

            [Key(1)]
            public UserTime Time { get; set; }
        }
    }
}
