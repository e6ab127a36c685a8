/*
 * Portrait search screen for tasks: the toolbar's text feeds the view model's query, and results
 * appear in a TaskListAdapter that uses the same view model. OnViewCreated builds the views and
 * the adapter and wires the info panel, tutorial button and item taps. SetupView then connects the
 * adapter to the view model's change streams and refreshes it after each search. Tapping a result
 * hides the keyboard and opens the task detail screen; a returned edit result that is not canceled
 * and has a message is pushed as an info notification. While a query is present, interaction stays
 * blocked until Searched emits.
 */
using System;
using System.Reactive;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        ScreenOrientation = ScreenOrientation.Portrait,
        ParentActivity = typeof(MainTabActivity))]
    public class TaskSearchActivity
        : ViewModelActivityBase<TaskSearchActivity.Args, TaskSearchViewModel>
    {
        public class Args : ActivityArgs<TaskSearchActivity>
        {
        }

        protected override bool RequireApplicationStarted => true;

        protected override int LayoutResource => Resource.Layout.task_search;

        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        public override IStatusBarSettings StatusBarSettings => KnownStatusBarSettings.Light;

        private readonly System.Reactive.Disposables.CompositeDisposable _viewDisposables = new System.Reactive.Disposables.CompositeDisposable();

        private TaskListAdapter? _adapter;

        private FrameLayout? _globalIndicator;

        /// <summary>
        /// With an empty query the base blocking applies; with query text, for example when the
        /// screen is recreated, interaction waits for the view model's Searched stream.
        /// </summary>
        protected override IObservable<Unit>? BlockInteractionUntilObservable =>
            string.IsNullOrEmpty(ViewModel.QueryString)
                ? base.BlockInteractionUntilObservable
                : ViewModel.Searched;

        public TaskSearchActivity()
        {
            // Registered in the constructor, before any view exists; canceled results and those
            // with a null or empty message show nothing.
            RegisterOnViewResult<TaskEditResult>(result =>
            {
                if (result.IsCanceled) return;

                if (!string.IsNullOrEmpty(result.Message))
                {
                    GarvivikApplication.Current.GarvivikNotification.PushInfo(result.Message!);
                }
            });
        }

        protected override TaskSearchViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new TaskSearchViewModel(lifecycle);
        }

        protected override void InitializeViewModel(TaskSearchViewModel viewModel, Args args)
        {
            // Initialization is started fire-and-forget and is not awaited here.
            viewModel.InitializeAsync().Forget();
        }

        protected override void OnViewCreated()
        {
            // Clears subscriptions from an earlier view creation, so an old ItemSelected handler
            // does not run alongside the new one.
            _viewDisposables.Clear();

            _globalIndicator = FindViewById<FrameLayout>(Resource.Id.global_indicator);

            var toolbar = FindViewById<SearchToolbar>(Resource.Id.toolbar);
            toolbar.Hint = this.Resources.GetString(Resource.String.task_search_input_hint);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Every text change updates the view model's query.
            toolbar.Text.SubscribeWeak(x => ViewModel.UpdateQueryString(x))
                .AddTo(LifetimeCleanable);

            var recyclerView = FindViewById<RecyclerView>(Resource.Id.tasks);
            _adapter = new TaskListAdapter(ViewLifecycleOwner, ViewModel, recyclerView);
            var blockInteractionWrapper = FindViewById<View>(Resource.Id.blockInteractionWrapper)!;

            // Must run before NotifySourceUpdated in SetupView, so the reorder helper exists when
            // holders ask to drag.
            _adapter.Setup();

            var infoContainer = FindViewById<View>(Resource.Id.infoContainer)!;
            var lp = (ViewGroup.MarginLayoutParams)infoContainer.LayoutParameters!;
            // A negative top margin equal to the default toolbar height pulls the info container
            // up by that height.
            lp.TopMargin = -Resources.GetDimensionPixelSize(Resource.Dimension.mtrl_toolbar_default_height);
            infoContainer.LayoutParameters = lp;

            var tutorialButton = infoContainer.FindById<View>(Resource.Id.tutorialButton);
            // Visibility follows the view model's IsSearchRestricted; the button opens the plan
            // guidance screen.
            tutorialButton.Visibility = ViewModel.IsSearchRestricted().ToViewState();
            tutorialButton
                .ClickAsViewAction(this, () =>
                    {
                        StartActivity(new PlanGuidanceActivity.Args().ToIntent(this));
                    });

            infoContainer.FindById<View>(Resource.Id.closeButton)
                .ClickAsViewAction(this, Finish);

            // The observer is given the RecyclerView, the query text stream, the info container
            // and the blocking wrapper, and it hears every data change of the adapter.
            _adapter.RegisterAdapterDataObserver(
                new RecyclerViewAdapterSearchResultStatesViewObserver(
                    recyclerView, toolbar.Text, infoContainer, blockInteractionWrapper));

            _adapter.ItemSelected
                .SubscribeAsViewAction(this, x =>
                {
                    // The keyboard is hidden and focus cleared before the detail screen starts.
                    ViewHelper.HideKeyboard(this);
                    toolbar.ClearFocusToEditText();
                    this.StartActivityForResult<TaskDetailActivity>(TaskDetailActivity.Args.Create(x.Id, false));
                })
                .AddTo(_viewDisposables);
        }

        protected override void SetupView(TaskSearchViewModel viewModel)
        {
            // The edit field gets focus only when there is no query, such as on a fresh open.
            if (string.IsNullOrEmpty(viewModel.QueryString))
            {
                var toolbar = FindViewById<SearchToolbar>(Resource.Id.toolbar);
                toolbar.RequestFocusToEditText(this);
            }

            // ?. covers the case where OnViewCreated has not yet created the adapter.
            _adapter?.NotifySourceUpdated();

            viewModel.GlobalIndicatorVisibility.SubscribeWeakWithLogging(x =>
                {
                    // Does nothing when the indicator view was not found.
                    if (_globalIndicator is not {} view) return;

                    view.Visibility = x;
                })
                .AddTo(SetupViewCleanable);

            // A full refresh after each search, in addition to the change streams wired by
            // NotifySourceUpdated.
            viewModel.Searched.SubscribeWeakWithLogging(_ => _adapter?.NotifyDataSetChanged())
                .AddTo(SetupViewCleanable);
        }

        /// <inheritdoc />
        public override void Finish()
        {
            // Hides the keyboard before the activity closes.
            ViewHelper.HideKeyboard(this);

            base.Finish();
            // Called after base.Finish, so the zoom pair is used for this exit transition.
            OverridePendingTransition(
                Resource.Animation.double_zoom_in,
                Resource.Animation.double_zoom_out);
        }
    }
}
