/*
 * Activity for editing diary entries in a swipeable pager, with one `DiaryEditFragment` per item
 * of `DiaryEditViewModel`. `Args` chooses how the view model is seeded: by id, by date, by fixed
 * date, or from shared intent text with today's date and the inbox diarybook.
 * `InitializeViewModel` starts initialization without awaiting it. Whenever a page becomes
 * selected, the activity rebinds to that page's fragment. Its date drives the toolbar title
 * button, which opens a date picker. Its modified flag locks paging and the title. Back and up
 * presses reach only that fragment through a subject. A hint balloon appears when there are
 * several items and the tutorial flag is unset.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using MessagePack;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Droid.Reactive;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// `StateAlwaysVisible` shows the soft keyboard on entry, `AdjustResize` shrinks the layout
    /// around it, and the screen stays in portrait.
    /// </summary>
    [Activity(Label = "", WindowSoftInputMode = SoftInput.StateAlwaysVisible | SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DiaryEditActivity : ViewModelActivityBase<DiaryEditActivity.Args, DiaryEditViewModel>
    {
        public class Args : ActivityArgs<DiaryEditActivity>, IOutsider
        {
            /// <summary>
            /// MessagePack key of the serialized seed data that tells the view model which diary or
            /// date to load.
            /// </summary>
            [Key(0)]
            public DiaryEditViewModel.ISerializableData Data { get; set; } = null!;

            /// <summary>
            /// Opens an existing diary by its id.
            /// </summary>
            public static Args CreateModify(in ClientDiaryId id)
            {
                return new Args
                {
                    Data = new DiaryEditViewModel.SerializableData.ById(id)
                };
            }

            /// <summary>
            /// A null date becomes today per the application clock, and a null diarybook becomes
            /// the user's inbox diarybook.
            /// </summary>
            public static Args CreateNewOrModifyDate(
                in UserDate? date,
                in ClientDiarybookId? diarybookId = null
            )
            {
                return new Args
                {
                    Data = new DiaryEditViewModel.SerializableData.ByDate(
                        date ?? GarvivikApplication.Current.Clock.Now().UserDate,
                        diarybookId ?? GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxDiarybookId
                    )
                };
            }

            /// <summary>
            /// Like `CreateNewOrModifyDate` but the date is required and wrapped as `ByFixedDate`;
            /// only the diarybook falls back to the inbox.
            /// </summary>
            public static Args CreateNewOrModifyFixedDate(
                in UserDate date,
                in ClientDiarybookId? diarybookId = null
            )
            {
                return new Args
                {
                    Data = new DiaryEditViewModel.SerializableData.ByFixedDate(
                        date,
                        diarybookId ?? GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxDiarybookId
                    )
                };
            }

            /// <summary>
            /// Seeds a diary for today in the inbox with the intent's `ExtraText` as its text;
            /// Android returns null for that extra when it is absent.
            /// </summary>
            public static Args FromIntent(in Intent intent)
            {
                return new Args
                {
                    Data = new DiaryEditViewModel.SerializableData.ByDate(
                        GarvivikApplication.Current.Clock.Now().UserDate,
                        GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxDiarybookId,
                        intent.GetStringExtra(Intent.ExtraText)
                    )
                };
            }

            /// <summary>
            /// Excluded from serialization; it only identifies this screen as an outsider of type
            /// `DiaryEdit`.
            /// </summary>
            [IgnoreMember]
            OutsiderType IOutsider.OutsiderType => OutsiderType.DiaryEdit;

            /// <summary>
            /// Every request to transit to an outsider is answered with `Ignore`.
            /// </summary>
            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args) =>
                OutsiderTransitionPermission.Ignore;
        }

        protected override bool RequireApplicationStarted => true;

        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        protected override bool RequireReloadOnResumed => false;

        protected override int LayoutResource => Resource.Layout.activity_diary_edit;

        private Button? _titleView;

        /// <summary>
        /// Converted once when the class loads: 20sp for current-year titles and 13.3sp for the
        /// longer titles of other years.
        /// </summary>
        private static readonly float _shortTitleFontSize = 20f.SpToPixels();

        private static readonly float _longTitleFontSize = 13.3f.SpToPixels();

        private LockableViewPager? _viewPager;

        private readonly DiaryEditPagerAdapter _adapter;

        /// <summary>
        /// Back and up presses are pushed here; only the selected page's fragment subscribes,
        /// through `_selectedItemDisposable`.
        /// </summary>
        private readonly Subject<Unit> _onRequestClose = new Subject<Unit>();

        /// <summary>
        /// Each page selection replaces these subscriptions; `_dateDisposable` holds the title
        /// click handler for the current date.
        /// </summary>
        private readonly SerialDisposable _selectedItemDisposable = new SerialDisposable();
        private readonly SerialDisposable _dateDisposable = new SerialDisposable();

        private PopupWindow? _hintBalloonPopup;

        public DiaryEditActivity()
        {
            // All three are tied to the activity's lifetime so they are disposed on cleanup.
            _onRequestClose.AddTo(LifetimeCleanable);
            _selectedItemDisposable.AddTo(LifetimeCleanable);
            _dateDisposable.AddTo(LifetimeCleanable);

            // The adapter reads `ViewModel` only when the pager queries it, so it can be created
            // before the view model exists.
            _adapter = new DiaryEditPagerAdapter(this);

            OnDestroyAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    _hintBalloonPopup?.Dismiss();
                })
                .AddTo(LifetimeCleanable);

            // The view model maps the picked date to a position, then the pager scrolls there with
            // animation.
            this.RegisterOnViewResult<DatePickerBottomSheetDialog.Result>(result =>
            {
                if (result.IsCanceled) return;

                ViewModel.SelectPosition(result.SelectedDate);
                _viewPager.SetCurrentItem(ViewModel.SelectedPosition, true);
            });
        }

        protected override DiaryEditViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new DiaryEditViewModel(lifecycle);
        }

        protected override void InitializeViewModel(DiaryEditViewModel viewModel, Args args)
        {
            // Null args throw `ArgumentNullException`; initialization runs on without being
            // awaited.
            viewModel.InitializeAsync(
                    args?.Data ?? throw new ArgumentNullException(nameof(args))
                )
                .Forget();
        }

        protected override void OnViewCreated()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.diary_edit_toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar!.SetDisplayHomeAsUpEnabled(true);
            // The up arrow is replaced by a close icon; pressing it goes through
            // `OnSupportNavigateUp`.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_close_white_24dp);

            var theme = GarvivikTheme.Current.Value;

            _titleView = FindViewById<Button>(Resource.Id.diary_edit_fragmenttitle)!;
            _titleView.SetTextColor(theme.NavigationBar.Foreground.ToAndroidColor());
            _titleView.CompoundDrawableTintList = theme.NavigationBar.Foreground.ToColorStateList();

            _viewPager = FindViewById<LockableViewPager>(Resource.Id.diary_edit_viewpager)!;
            _viewPager.Adapter = _adapter;
            // Swipes update the view model's selection and rebind the page subscriptions.
            _viewPager.PageSelected += (_, e) =>
            {
                // On selected

                ViewModel.SelectPosition(e.Position);
                OnPageSelected(e.Position);
            };
        }

        protected override void SetupView(DiaryEditViewModel viewModel)
        {
            // The `_hintBalloonPopup == null` check keeps a second setup from stacking balloons.
            if (viewModel.HasMultipleItems && !viewModel.GetIsTutorialShown() && _hintBalloonPopup == null)
            {
                UIDispatcher.DispatchAndForget(() =>
                {
                    var hintBalloonView = new HintBalloonView(this);
                    hintBalloonView.SetText(Resource.String.diary_edit_description_show_past_page);
                    // The balloon is anchored to the pager at 64dp and action bar height.
                    // `UpdateTutorialShown` is passed so the flag can be stored once the balloon
                    // is done.
                    _hintBalloonPopup = hintBalloonView
                        .Show(
                            FindViewById(Resource.Id.diary_edit_viewpager)!,
                            new Point(
                                (int)ViewHelper.DipToPixels(64),
                                SupportActionBar.Height
                            ),
                            GravityFlags.Bottom | GravityFlags.Right,
                            GravityFlags.Left | GravityFlags.Top,
                            viewModel.UpdateTutorialShown
                        );
                }, true);
            }

            // The pager must learn the current item count before the position is set;
            // `GetItemPosition` relies on this being called whenever items change.
            _adapter.NotifyDataSetChanged();

            _viewPager.SetCurrentItem(viewModel.SelectedPosition, false);
            // Called directly, with focus requested, so the first page is bound even when the
            // pager raises no `PageSelected` for it.
            OnPageSelected(viewModel.SelectedPosition, true);
        }

        private void OnPageSelected(int position, bool requestFocus = false)
        {
            // Gets the fragment the adapter holds for this position so its view model can be
            // observed.
            var fragment = (DiaryEditFragment)_adapter.InstantiateItem(_viewPager!, position);
            fragment.UpdateFocus(requestFocus);

            // Replacing the disposable drops the previous page's subscriptions, so only the
            // selected page drives the title, the paging lock and close requests.
            _selectedItemDisposable.Disposable = StableCompositeDisposable.Create(
                fragment.ViewModel.Date.SubscribeWeakWithLogging(OnDateChanged),
                fragment.ViewModel.IsModified.SubscribeWeakWithLogging(OnIsModifiedChanged),

                _onRequestClose
                    .SubscribeWeak(_ =>
                    {
                        fragment.OnRequestClose();
                    })
            );
        }

        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            // Up is handled like back: the page decides whether and how to close.
            return false;
        }

        public override void OnBackPressed()
        {
            // The base is not called, so the activity is not finished here; with no page bound,
            // the press does nothing.
            _onRequestClose.OnNext(Unit.Default);
        }

        private void OnDateChanged(UserDate? date)
        {
            // No date: the title is cleared and its click handler is dropped.
            if (!date.HasValue)
            {
                _titleView!.SetTextSize(ComplexUnitType.Px, _shortTitleFontSize);
                _titleView.Text = null;

                _dateDisposable.Disposable = null;

                return;
            }

            // A date in the current year is shown in short form with the weekday at 20sp; a date
            // in any other year is shown in long form at 13.3sp.
            var longFormat = date.Value.Year != GarvivikApplication.Current.Clock.Now().UserDate.Year;
            var fontSize = longFormat ? _longTitleFontSize : _shortTitleFontSize;

            _titleView!.SetTextSize(ComplexUnitType.Px, fontSize);
            _titleView!.Text = longFormat ? date.Value.ToLongString() : date.Value.ToShortWithDayString();

            // Tapping the title dismisses the hint, marks the tutorial shown, and opens the picker
            // at this date with the diary-bearing dates marked.
            _dateDisposable.Disposable = _titleView.ClickAsViewAction(this, async () =>
            {
                _hintBalloonPopup?.Dismiss();
                ViewModel.UpdateTutorialShown();

                // With a focused view, the keyboard is hidden first and the picker is shown
                // through the UI dispatcher, not awaited. Otherwise the picker is shown and
                // awaited directly.
                if (CurrentFocus != null)
                {
                    var inputMethodManager = InputMethodManager.FromContext(this);
                    inputMethodManager!.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);

                    UIDispatcher.DispatchTaskAsync(
                            () =>
                            {
                                return DatePickerBottomSheetDialog.Create(
                                        DatePickerCalendarFragment.Args.Create(
                                            date,
                                            indicatedDates: ViewModel.DatesHasDiary
                                        )
                                    )
                                    .ShowAsync(this);
                            },
                            true
                        )
                        .Forget();
                }
                else
                {
                    await DatePickerBottomSheetDialog.Create(
                            DatePickerCalendarFragment.Args.Create(
                                date,
                                indicatedDates: ViewModel.DatesHasDiary
                            )
                        )
                        .ShowAsync(this);
                }
            }, ExecutingViewState.KeepCurrent);
        }

        private void OnIsModifiedChanged(bool isModified)
        {
            // Example: with three items and no edits, the dropdown arrow shows, the title is
            // clickable and paging works. After an edit, all three are disabled and the hint
            // closes.
            var enable = ViewModel.HasMultipleItems && !isModified;

            _titleView.SetCompoundDrawablesWithIntrinsicBounds(null, null, enable ? ContextCompat.GetDrawable(this, Resource.Drawable.ic_baseline_arrow_drop_down_24) : null, null);
            _titleView.Clickable = _viewPager!.PagingEnabled = enable;

            if (!enable)
            {
                _hintBalloonPopup?.Dismiss();
            }
        }

        /// <summary>
        /// Maps pager positions to view model items, one fresh `DiaryEditFragment` per item.
        /// </summary>
        private class DiaryEditPagerAdapter : FragmentStatelessPagerAdapter
        {
            private readonly DiaryEditActivity _activity;

            public DiaryEditPagerAdapter(DiaryEditActivity activity)
                : base(activity.SupportFragmentManager)
            {
                _activity = activity;
            }

            public override int ItemCount => _activity.ViewModel.ItemCount;

            protected override AndroidX.Fragment.App.Fragment GetItem(int position)
            {
                var item = _activity.ViewModel.GetItem(position);
                var args = DiaryEditFragment.Args.FromDiaryItem(item);
                return args.CreateFragment();
            }

            /// <summary>
            /// The fragment's diary item is looked up in the view model to report where that
            /// fragment now belongs.
            /// </summary>
            protected override int GetItemPosition(AndroidX.Fragment.App.Fragment fragment)
            {
                // このメソッドで値を参照する viewModel.Items と DiaryEditFragment.DiaryItem の不整合を検出した場合は
                // NotifyDataSetChanged が呼び出しもれしている箇所があると思われます.
                // 必ず呼び出しを実行してください.

                var position = _activity.ViewModel.GetPosition(((DiaryEditFragment)fragment).DiaryItem);
                // `-1` means the fragment's item is no longer in the view model.
                if (position != -1)
                {
                    return position;
                }

                // `-2` is the ViewPager value for a removed item, so the pager drops that
                // fragment.
                return -2;
            }
        }
    }
}
