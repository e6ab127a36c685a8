/*
 * Runs a note search screen: text from the search toolbar goes into the view model's QueryString,
 * and every emission of the view model's Result refreshes the recycler list. Tapping a note opens
 * its detail screen. Tapping an attachment opens ImageDetailActivity with the note id serialized
 * as its parameters, and a delete result brings those bytes back, so the handler knows which note
 * owns the attachment to delete. A full-screen progress overlay follows the view model's indicator
 * visibility.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        ParentActivity = typeof(MainTabActivity))]
    public class NoteSearchActivity : ViewModelActivityBase<NoteSearchActivity.Args, NoteSearchViewModel>
    {
        private FrameLayout? _globalIndicator;

        protected override bool RequireApplicationStarted => true;

        protected override int LayoutResource => Resource.Layout.act_note_search;

        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        public override IStatusBarSettings StatusBarSettings => KnownStatusBarSettings.Light;

        /// <summary>
        /// With a non-empty query, such as one restored from saved state, interaction stays blocked
        /// until Result emits; with an empty query the base behaviour applies.
        /// </summary>
        protected override IObservable<Unit> BlockInteractionUntilObservable =>
            string.IsNullOrEmpty(ViewModel.QueryString.Value)
                ? base.BlockInteractionUntilObservable
                : ViewModel.Result.Select(_ => Unit.Default);

        public NoteSearchActivity()
        {
            RegisterOnViewResult<ImageDetailResult>(async result =>
            {
                // Ignores any result that is not a deletion or has no attachment file id.
                if (!result.IsDelete || result.DeleteTargetFile.AttachmentFileId == null) return;

                // The note id comes back from the bytes serialized when the image screen was
                // opened.
                await ViewModel.DeleteAttachmentFileAsync(BundleSerializer.Deserialize<ClientNoteId>(result.SerializedParameters),
                    result.DeleteTargetFile.AttachmentFileId.Value);
            });
        }

        protected override NoteSearchViewModel CreateViewModel(IViewStateLifecycle lifecycle) => new(lifecycle);

        /// <summary>
        /// Args carry nothing; the view model always starts from fresh SerializableData.
        /// </summary>
        protected override void InitializeViewModel(NoteSearchViewModel viewModel, Args? args) =>
            viewModel.InitializeAsync(new NoteSearchViewModel.SerializableData()).Forget();

        protected override void OnViewCreated()
        {
            _globalIndicator = FindViewById<FrameLayout>(Resource.Id.flt_global_progress_overlay);

            var toolbar = FindViewById<SearchToolbar>(Resource.Id.searchToolbar);
            toolbar!.Hint = Resources!.GetString(Resource.String.note_search_placeholder);

            SetSupportActionBar(toolbar);
            SupportActionBar!.SetDisplayHomeAsUpEnabled(true);

            var adapter = SetupRecyclerView();

            adapter.ItemSelected.SubscribeAsViewAction(this, item =>
            {
                // Hides the keyboard and clears edit focus before moving to another screen.
                ViewHelper.HideKeyboard(this);
                toolbar.ClearFocusToEditText();

                StartActivity(new NoteDetailActivity.Args { Id = item.Id }.ToIntent(this));
            })
                   .AddTo(LifetimeCleanable);

            adapter.AttachmentFileSelected.SubscribeAsViewAction(this, item =>
            {
                ViewHelper.HideKeyboard(this);
                toolbar.ClearFocusToEditText();

                // Item2 is the tapped view; the note id is serialized as parameters so a later
                // delete result can name its note.
                new ImageDetailActivity.Args(item.Item1.Images).ShowActivity(this, item.Item2, BundleSerializer.Serialize(item.Item1.Id));
            })
                   .AddTo(LifetimeCleanable);

            // Each toolbar text change is written straight into the query.
            toolbar.Text.SubscribeWeak(x => ViewModel.QueryString.Value = x)
                   .AddTo(LifetimeCleanable);

            ViewModel.Result.SubscribeWeakWithLogging(_ => adapter.NotifyDataSetChanged())
                     .AddTo(LifetimeCleanable);

            // Ends the method; the local function below is only reached through the call above.
            return;

            NoteListAdapter<NoteSearchViewModel> SetupRecyclerView()
            {
                var recyclerView = FindViewById<RecyclerView>(Resource.Id.rv_notes)!;
                var adapter = new NoteListAdapter<NoteSearchViewModel>(
                    ViewLifecycleOwner,
                    recyclerView,
                    ViewModel,
                    viewModel => viewModel.Result.Value);
                adapter.SetupWithRecyclerView(recyclerView);

                // 各ビューの定義
                var toolbarCover = FindViewById<View>(Resource.Id.toolbarCover)!;
                var gradientCover = FindViewById<View>(Resource.Id.gradientCover)!;

                // ツールバーの高さ分トップマージンを取る
                var coverLp = (ViewGroup.MarginLayoutParams)toolbarCover!.LayoutParameters!;
                // A negative top margin equal to the toolbar height lays the cover over the
                // toolbar area.
                coverLp.TopMargin = -Resources!.GetDimensionPixelSize(Resource.Dimension.toolbar_size);
                toolbarCover.LayoutParameters = coverLp;

                // ヒントテキストの表示切替
                var hintText = toolbarCover!.FindById<View>(Resource.Id.tv_hint);
                // The hint shows only when search is restricted; tapping it opens plan guidance.
                hintText!.Visibility = ViewModel.IsSearchRestricted().ToViewState();

                // ヒントテキスト押下イベント
                hintText!.ClickAsViewAction(this, () => StartActivity(new PlanGuidanceActivity.Args().ToIntent(this)));
                toolbarCover!.FindById<View>(Resource.Id.ll_toolbar_cancel)!.ClickAsViewAction(this, Finish);

                // 結果一覧表示用のイベントハンドラを RecyclerView に登録
                adapter.RegisterAdapterDataObserver(new RecyclerViewAdapterSearchResultStatesViewObserver(recyclerView, toolbar.Text,
                                                                                                          toolbarCover, gradientCover)
                );

                return adapter;
            }
        }

        protected override void SetupView(NoteSearchViewModel viewModel)
        {
            // An empty query at setup moves focus to the text field so the user can type at once.
            if (string.IsNullOrEmpty(viewModel.QueryString.Value))
            {
                var toolbar = FindViewById<SearchToolbar>(Resource.Id.searchToolbar)!;
                toolbar.RequestFocusToEditText(this);
            }

            // Bound to SetupViewCleanable, so this subscription ends with the view setup; updates
            // are skipped if the overlay was not found.
            ViewModel.GlobalIndicatorVisibility.SubscribeWeakWithLogging(x =>
            {
                if (_globalIndicator == null) return;

                _globalIndicator.Visibility = x;
            })
                     .AddTo(SetupViewCleanable);
        }

        public override void Finish()
        {
            ViewHelper.HideKeyboard(this);
            base.Finish();
            // Hides the keyboard before finishing, then swaps the default exit animation for a
            // fade.
            OverridePendingTransition(Resource.Animation.do_not_modify_am_fade_in_300, Resource.Animation.do_not_modify_am_fade_out_300);
        }

        public class Args : ActivityArgs<NoteSearchActivity> { }
    }
}
