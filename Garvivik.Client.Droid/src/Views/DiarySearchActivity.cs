/*
 * Runs the diary search screen. OnViewCreated wires a search toolbar, a diary list adapter and a
 * plan-restriction banner to a DiarySearchViewModel. Text typed in the toolbar is written into the
 * view model's QueryString, and each value of ViewModel.Result triggers a full adapter refresh.
 * Tapping a diary opens a detail screen that pages over the current result ids. Tapping an
 * attachment opens an image viewer, and a delete coming back from it is routed through the handler
 * registered in the constructor, which removes the file. Subscriptions made in OnViewCreated end
 * with LifetimeCleanable, while the indicator subscription in SetupView ends with
 * SetupViewCleanable.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Data;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Reactive;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// The screen is locked to portrait, and up navigation returns to MainTabActivity.
    /// </summary>
    [Activity(ScreenOrientation =  Android.Content.PM.ScreenOrientation.Portrait, ParentActivity = typeof(MainTabActivity))]
    public class DiarySearchActivity : ViewModelActivityBase<DiarySearchActivity.Args, DiarySearchViewModel>
    {
        /// <summary>
        /// Both fields are assigned in OnViewCreated; default! only silences the nullable warning
        /// until then.
        /// </summary>
        private DiaryListAdapter<DiarySearchViewModel> _adapter = default!;
        private FrameLayout _globalIndicator = default!;

        protected override bool RequireApplicationStarted => true;
        protected override int LayoutResource => Resource.Layout.activity_diary_search;
        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        public override IStatusBarSettings StatusBarSettings => KnownStatusBarSettings.Light;
        protected override IObservable<Unit> BlockInteractionUntilObservable
        {
            get
            {
                // With an empty query there is no search to wait for, so the base behaviour is
                // kept. Otherwise interaction stays blocked until Result emits, with each value
                // mapped to Unit.
                if (string.IsNullOrEmpty(ViewModel.QueryString.Value))
                {
                    return base.BlockInteractionUntilObservable;
                }
                return ViewModel.Result
                    .Select(_ => Unit.Default);
            }
        }

        public DiarySearchActivity()
        {
            RegisterOnViewResult<ImageDetailResult>(async result =>
            {
                if (result.IsDelete && result.DeleteTargetFile.AttachmentFileId.HasValue)
                {
                    var diaryId = BundleSerializer.Deserialize<ClientDiaryId>(result.SerializedParameters);
                    await ViewModel.DeleteAttachmentFileAsync(diaryId, result.DeleteTargetFile.AttachmentFileId.Value);
                }
            });
        }

        protected override DiarySearchViewModel CreateViewModel(IViewStateLifecycle lifecycle) => new DiarySearchViewModel(lifecycle);

        protected override void InitializeViewModel(DiarySearchViewModel viewModel, Args args)
        {
            // The args carry nothing, so a fresh SerializableData is used. The initialization task
            // is not awaited, so the view setup continues without waiting for it.
            viewModel.InitializeAsync(new DiarySearchViewModel.SerializableData()).Forget();
        }

        protected override void OnViewCreated()
        {
            _globalIndicator = FindViewById<FrameLayout>(Resource.Id.globalIndicator);
            var toolbar = FindViewById<SearchToolbar>(Resource.Id.toolbar);
            toolbar.Hint = Resources.GetString(Resource.String.searchForDiaryKeyword);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // リスト
            _adapter = FindViewById<RecyclerView>(Resource.Id.recyclerView).Let(x =>
            {
                x.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                // The adapter reads rows through the selector y => y.Result.Value on every access,
                // so after NotifyDataSetChanged it shows whatever Result currently holds.
                return new DiaryListAdapter<DiarySearchViewModel>(ViewLifecycleOwner, ViewModel, y => y.Result.Value)
                    .Also(y => y.SetupWithRecyclerView(x));
            });

            // プラン制限部分
            FindViewById<View>(Resource.Id.planRestrictedContainer).Let(x =>
            {
                // A negative top margin equal to the status bar height pulls the banner up under
                // the status bar. The params are assigned back so the view applies the changed
                // margin.
                var margin = (ViewGroup.MarginLayoutParams)x.LayoutParameters;
                margin.TopMargin = -Resources.GetDimensionPixelSize(Resource.Dimension.statusBarSize);
                x.LayoutParameters = margin;

                // 表示状態
                x.FindById<View>(Resource.Id.planRestrictedLayout).Visibility
                    = ViewModel.IsSearchRestricted().ToViewState();

                // 検索範囲のご案内表示ボタン
                x.FindById<View>(Resource.Id.linkToPlanGuidance)
                    .ClickAsViewAction(this, Navigate2PlanGuidance);

                // プラン制限部分のクローズボタン
                x.FindById<View>(Resource.Id.closePlanRestrictedContainerButton)
                    .ClickAsViewAction(this, () => Finish());
            });

            // 全選択時に表示する半透明部分
            var allShade = FindViewById<View>(Resource.Id.allShade);

            // 検索文字列が空の時のメッセージ
            var noSearchStringMessage = FindViewById<View>(Resource.Id.noSearchStringMessage);

            // Adapterからのイベントにより、View状態を更新する
            _adapter.RegisterAdapterDataObserver(
                new RecyclerViewAdapterSearchResultStatesViewObserver(
                    FindViewById<RecyclerView>(Resource.Id.recyclerView),
                    toolbar.Text, // 検索文字列
                    noSearchStringMessage,
                    allShade));


            // This local function is the click target of the plan guidance link set up above.
            void Navigate2PlanGuidance()
            {
                StartActivity(new PlanGuidanceActivity.Args().ToIntent(this));
            }

            // 単一選択
            _adapter.ItemSelected
                .SubscribeAsViewAction(this, item =>
                {
                    // The keyboard is hidden and toolbar focus is cleared before navigating, so
                    // the keyboard does not stay up over the next screen.
                    ViewHelper.HideKeyboard(this);
                    toolbar.ClearFocusToEditText();
                    // The detail screen receives a snapshot array of the current result ids, so
                    // paging there stays within the search results.
                    StartActivity(DiaryDetailActivity.Args.CreateFilteredPage(item.Id, ViewModel.GetResultIds().ToArray()).ToIntent(this));
                })
                .AddTo(LifetimeCleanable);

            // 添付ファイルをタップ
            _adapter.AttachmentFileSelected
                .SubscribeAsViewAction(this, item =>
                {
                    ViewHelper.HideKeyboard(this);
                    toolbar.ClearFocusToEditText();
                    // The viewer opens at image index 0. The serialized diary id travels as the
                    // result parameters so the constructor's handler knows which diary a deleted
                    // file belongs to.
                    new ImageDetailActivity.Args(item.Diary.Images, 0, true).ShowActivity(this, item.ImageView, BundleSerializer.Serialize(item.Diary.Id));
                })
                .AddTo(LifetimeCleanable);

            // 検索ワードの更新
            toolbar.Text
                .SubscribeWeak(x => ViewModel.QueryString.Value = x)
                .AddTo(LifetimeCleanable);

            // 検索結果
            ViewModel.Result
                .SubscribeWeakWithLogging(_ => _adapter.NotifyDataSetChanged())
                .AddTo(LifetimeCleanable);
        }

        /// <summary>
        /// An empty query puts focus in the toolbar's edit text to prompt for a keyword.
        /// </summary>
        protected override void SetupView(DiarySearchViewModel viewModel)
        {
            // 検索ワードが空ならば、キーワード入力を促する
            if (string.IsNullOrEmpty(viewModel.QueryString.Value))
            {
                var toolbar = FindViewById<SearchToolbar>(Resource.Id.toolbar);
                toolbar.RequestFocusToEditText(this);
            }
            
            // 全面インジケーターの表示
            ViewModel.GlobalIndicatorVisibility
                .SubscribeWeakWithLogging(x => _globalIndicator.Visibility = x)
                .AddTo(SetupViewCleanable);
        }

        /// <summary>
        /// The keyboard is hidden before finishing. OverridePendingTransition runs after
        /// base.Finish so this screen slides out to the right while the previous one stays in
        /// place. The banner's close button also ends the screen through this method.
        /// </summary>
        public override void Finish()
        {
            ViewHelper.HideKeyboard(this);
            base.Finish();
            OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_out_to_right);
        }

        /// <summary>
        /// The search screen takes no launch parameters, so this class adds no members.
        /// </summary>
        public class Args : ActivityArgs<DiarySearchActivity>
        {
        }
    }
}
