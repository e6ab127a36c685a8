/*
 * Shows diary entries one per page in a swipeable pager, driven by a view model that holds the
 * target ids and the selected position. The launch arguments pick one of three modes: a single
 * entry, a filtered set of ids, or all entries. The mode flag decides whether the toolbar title
 * becomes a date-picker button and whether the tutorial hint appears. The constructor registers
 * dialog results and menu actions before any view exists. OnViewCreated builds the pager adapter,
 * and SetupView refreshes the page count, the position and the title from the view model. When
 * files are attached, the fragment on the current page is told to reload.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class DiaryDetailActivity : ViewModelActivityBase<DiaryDetailActivity.Args, DiaryDetailViewModel>
    {
        protected override bool RequireApplicationStarted => true;
        protected override int LayoutResource => 2131493018;
        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        /// <summary>
        /// Up navigation goes back to the main tab screen with its saved arguments when they were
        /// passed in; otherwise the base intent is used.
        /// </summary>
        public override Intent SupportParentActivityIntent =>
            Arguments?.ParentMainTabActivityArgs?.ToIntent(this) ?? base.SupportParentActivityIntent;

        /// <summary>
        /// Each Key attribute fixes its property's MessagePack index, so the indexes must stay
        /// distinct.
        /// </summary>
        public class Args : ActivityArgs<DiaryDetailActivity>
        {
            [Key(0)]
            public ClientDiaryId Id { get; set; }

            [Key(1)]
            public IReadOnlyList<ClientDiaryId> TargetIds { get; set; }

            /// <summary>
            /// True for the filtered and all-entries modes. CreateAllPage leaves TargetIds null,
            /// and the null is passed on to the view model unchanged.
            /// </summary>
            [Key(2)]
            public bool IdsToView { get; set; }

            [Key(3)]
            public MainTabActivity.Args ParentMainTabActivityArgs { get; set; }

            /// <summary>選択した日記詳細を表示します</summary>
            public static Args CreateSinglePage(ClientDiaryId id) =>
                new Args {Id = id, TargetIds = new[] {id}, IdsToView = false};

            /// <summary>選択した日記詳細およびそこから移動できるプラス前後の日記を表示します</summary>
            public static Args CreateFilteredPage(ClientDiaryId id, IReadOnlyList<ClientDiaryId> targetIds) =>
                new Args {Id = id, TargetIds = targetIds, IdsToView = true};

            /// <summary>全ての日記を表示します</summary>
            public static Args CreateAllPage(ClientDiaryId id) => new Args {Id = id, IdsToView = true};
        }

        /// <summary>
        /// Assigned at the end of OnViewCreated; both SetupView and the attachment result action
        /// read it.
        /// </summary>
        private DiaryDetailPagerAdapter _adapter;
        /// <summary>
        /// Kept so the popup can be dismissed on destroy or on a title tap. While it is non-null,
        /// SetupView does not create another one.
        /// </summary>
        private PopupWindow _hintBalloonPopup;

        public DiaryDetailActivity()
        {
            // Dismisses the hint when the activity is destroyed, so the popup is not left showing
            // after its window is gone.
            OnDestroyAsObservable.SubscribeWeakWithLogging(
                    _ =>
                    {
                        _hintBalloonPopup?.Dismiss();
                    })
                .AddTo(LifetimeCleanable);

            // Attaches the picked files to the diary id carried by the dialog, then has the
            // current page reload. GetCurrent yields null when that page is not a
            // DiaryDetailFragment.
            ImageSelectionDialog<ClientDiaryId>.RegisterResultAction(
                this,
                async (id, files) =>
                {
                    await ViewModel.AppendAttachmentFilesAsync(id, files);

                    var current = _adapter.GetCurrent;
                    if (current != null)
                    {
                        await current.NotifyAfterAttachedAsync();
                    }
                });

            this.RegisterOnViewResult<DiaryDeleteDialog.Result>(
                async result =>
                {
                    // 日記削除
                    if (result.IsCanceled) return;

                    await ViewModel.RemoveItem(result.Parameter);
                    // The removal may finish off the UI thread, so the code switches back to the
                    // main thread before closing the screen.
                    await UIDispatcher.OnMainThread();

                    Finish();
                });

            this.RegisterOnViewResult<AccountImageAppealDialog.Result>(
                result =>
                {
                    // アカウント作成
                    if (result.IsCanceled) return;

                    StartActivity(new AccountCreationActivity.Args().ToIntent(this));
                });

            // The view model turns the picked date into a pager position. Moving the pager with
            // animation then fires PageSelected if the position changed, and that handler
            // refreshes the title.
            this.RegisterOnViewResult<DatePickerBottomSheetDialog.Result>(
                result =>
                {
                    if (result.IsCanceled) return;

                    var viewPager = FindViewById<ViewPager>(2131296871);
                    ViewModel.SetPosition(result.SelectedDate);
                    viewPager.SetCurrentItem(ViewModel.SelectedPosition, true);
                });

            RegisterMenuAction(
                2131296870,
                _ => StartActivity(DiaryEditActivity.Args.CreateModify(ViewModel.SelectId).ToIntent(this)));

            // Only asks for confirmation here; the DiaryDeleteDialog result handler does the
            // actual removal and closes the screen.
            RegisterMenuAction(
                2131296869,
                _ => DiaryDeleteDialog.Create(ApplicationContext, ViewModel.SelectId)
                    .ShowAsync(this));

            // 日記へ画像/動画の追加
            RegisterMenuAction(
                2131296868,
                async _ =>
                {
                    // Users who need the appeal see it instead of the picker. Accepting it opens
                    // account creation through the result handler above.
                    if (AccountImageAppealDialog.NeedsAppealFor(GarvivikApplication.Current.UserContext))
                    {
                        await AccountImageAppealDialog.Create().ShowAsync(this);
                    }
                    else
                    {
                        await ImageSelectionDialog.Create(ViewModel.SelectId)
                            .ShowAsync(this);
                    }
                });
        }

        #region ダイアログアクション

        public class DiaryDeleteDialog : OkCancelDialog<ClientDiaryId>
        {
            /// <summary>
            /// The diary id travels as the dialog parameter and comes back in the result that is
            /// passed to RemoveItem.
            /// </summary>
            public static DiaryDeleteDialog Create(Context context, ClientDiaryId id) =>
                Create<DiaryDeleteDialog, Result>(
                    id,
                    context.GetString(2131755412),
                    context.GetString(2131755410),
                    context.GetString(2131755411),
                    null);


            public class Result : AnonymousResult
            {
            }
        }

        public class ImageSelectionDialog : Views.ImageSelectionDialog<ClientDiaryId>
        {
        }

        #endregion

        protected override DiaryDetailViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new DiaryDetailViewModel(lifecycle);
        }

        protected override void InitializeViewModel(DiaryDetailViewModel viewModel, Args args)
        {
            // Copies the arguments into the view model's serializable state and starts loading
            // without awaiting it.
            viewModel.InitializeAsync(new DiaryDetailViewModel.SerializableData
            {
                SelectId = args.Id, TargetIds = args.TargetIds, IdsToView = args.IdsToView
            }).Forget();
        }

        protected override void OnViewCreated()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(2131296892);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // The activity title is blanked, so the toolbar shows only the custom title button.
            Title = string.Empty;

            var titleView = toolbar.FindById<Button>(2131296874);
            titleView.SetTextColor(GarvivikTheme.Current.Value.NavigationBar.Foreground.ToAndroidColor());
            titleView.CompoundDrawableTintList =
                GarvivikTheme.Current.Value.NavigationBar.Foreground.ToColorStateList();
            // A title tap dismisses the hint and marks the tutorial done. It then opens a date
            // picker at the selected page's date, with the view model's target dates.
            titleView.ClickAsViewAction(this, async () =>
            {
                _hintBalloonPopup?.Dismiss();
                // 日付選択時にチュートリアルがされてなければ、もうしなくてよい
                ViewModel.UpdateTutorialShown();

                await DatePickerBottomSheetDialog.Create(
                                DatePickerCalendarFragment.Args.Create(
                                    ViewModel.GetDate(ViewModel.SelectedPosition),
                                    false,
                                    ViewModel.TargetDates))
                            .ShowAsync(this);
            });

            // The adapter keeps the pager so GetCurrent can find the fragment at the selected
            // position.
            var adapter = new DiaryDetailPagerAdapter(
                ViewModel,
                SupportFragmentManager,
                FindViewById<ViewPager>(2131296871));
            FindViewById<ViewPager>(2131296871).Adapter = adapter;
            // The selected position is stored first, because the title settings and later menu
            // actions read it from the view model.
            FindViewById<ViewPager>(2131296871).PageSelected += (sender, e) =>
            {
                ViewModel.SetPosition(e.Position);
                var (title, textSize) = ViewModel.TitleSettings(e.Position);
                titleView.Text = title;
                titleView.SetTextSize(ComplexUnitType.Px, textSize);
            };
            _adapter = adapter;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(2131558408, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        protected override void SetupView(DiaryDetailViewModel viewModel)
        {
            // The hint appears only in multi-entry mode, only until the tutorial is marked shown,
            // and only while no popup exists. It is anchored to the pager, offset by 64dp and the
            // action bar height, and dismissing it marks the tutorial shown.
            if (viewModel.IdsToView && !viewModel.GetIsTutorialShown()
                                    && _hintBalloonPopup == null)
            {
                UIDispatcher.DispatchAndForget(() =>
                {
                    var hintBalloonView = new HintBalloonView(this);
                    hintBalloonView.SetText(2131755416);
                    _hintBalloonPopup = hintBalloonView.Show(
                        FindViewById(2131296871),
                        new Point((int)64f.DipToPixels(), SupportActionBar.Height),
                        GravityFlags.Bottom | GravityFlags.Right,
                        GravityFlags.Top | GravityFlags.Left, viewModel.UpdateTutorialShown);
                }, true);
            }

            var viewPager = FindViewById<ViewPager>(2131296871);
            // The adapter's count is cached and refreshed only here, so it must be updated before
            // the position is set. Otherwise the pager would clamp the index to the old count.
            _adapter.NotifyDataSetChanged();
            viewPager.SetCurrentItem(viewModel.SelectedPosition, false);

            var titleView = FindViewById<Button>(2131296874);
            var (title, textSize) = ViewModel.TitleSettings(ViewModel.SelectedPosition);
            titleView.Text = title;
            titleView.SetTextSize(ComplexUnitType.Px, textSize);
            // Only multi-entry mode makes the title clickable and gives it a trailing icon.
            if (viewModel.IdsToView)
            {
                titleView.Clickable = true;
                titleView.SetCompoundDrawablesWithIntrinsicBounds(
                    null,
                    null,
                    ContextCompat.GetDrawable(this, 2131231168),
                    null);
            }
            else
            {
                titleView.Clickable = false;
                titleView.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
            }
        }

        /// <summary>
        /// Builds one DiaryDetailFragment per position from the view model's target ids.
        /// BehaviorResumeOnlyCurrentFragment resumes only the visible page.
        /// </summary>
        private class DiaryDetailPagerAdapter : FragmentStatePagerAdapter
        {
            private readonly DiaryDetailViewModel _viewModel;
            private readonly ViewPager _viewPager;

            public DiaryDetailPagerAdapter(
                DiaryDetailViewModel viewModel,
                AndroidX.Fragment.App.FragmentManager fragmentManager,
                ViewPager viewPager)
                : base(fragmentManager, BehaviorResumeOnlyCurrentFragment)
            {
                _viewModel = viewModel;
                _viewPager = viewPager;
            }

            /// <summary>
            /// Stays 0 until NotifyDataSetChanged runs, so the pager shows no pages before the view
            /// model has been set up.
            /// </summary>
            private int _count;

            public override int Count => _count;

            public override void NotifyDataSetChanged()
            {
                _count = _viewModel.ItemCount;
                base.NotifyDataSetChanged();
            }

            public override AndroidX.Fragment.App.Fragment GetItem(int position)
            {
                return (new DiaryDetailFragment.Args {Id = _viewModel.GetTargetId(position)}).CreateFragment();
            }

            /// <summary>
            /// Returns the fragment the adapter already holds for the selected position, or creates
            /// one if it holds none.
            /// </summary>
            public DiaryDetailFragment GetCurrent =>
                InstantiateItem(_viewPager, _viewModel.SelectedPosition) as DiaryDetailFragment;
        }
    }
}
