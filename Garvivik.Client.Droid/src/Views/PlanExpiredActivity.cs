/*
 * Drives the screen shown when the user's plan has expired. It lets the user continue the plan,
 * pick another plan, or downgrade to Basic or Free, using fragments that replace one another in a
 * single container. On each resume it either shows the expired-detail fragment, if the container
 * is empty, or rewires the fragment already there; each fragment's Selected stream leads to
 * purchase or downgrade methods that call the view model, show progress and error dialogs, and on
 * success go through Close to start a plan-changed popup and finish. A background subscription to
 * the plan status's expiration flag finishes the activity when that flag turns false. It is
 * detached before user-driven plan operations and reattached on some failure and dismissal paths,
 * so the background handler does not act while one is running. Only the most recently wired
 * fragment's subscription is kept alive.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Transitions;
using JetBrains.Annotations;
using MessagePack;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using static Garvivik.Client.Droid.Views.PlanExpiredDetailFragment;
using static Garvivik.Client.Droid.Views.PlanChangingDetailFragment;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// SingleInstance makes Android keep this activity as the only one in its task, so launching it
    /// again reuses the existing instance instead of stacking another.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance)]
    [UsedImplicitly]
    public class PlanExpiredActivity : OverlayActivityBase<PlanExpiredActivity.Args, PlanExpiredViewModel>
    {
       
        /// <summary>
        /// Holds the live subscription to the expiration flag; assigning null disposes it and
        /// pauses background handling, and assigning SubscribeBackgroundPlanOperation() disposes
        /// any previous one and resumes it.
        /// </summary>
        private readonly SerialDisposable _backgroundPlanOpSubscription;
        
        /// <summary>
        /// Progress dialog shown from OnViewCreated until SetupView receives the loaded view model;
        /// null once dismissed.
        /// </summary>
        private IDisposable _initialIndicator;
        protected override bool RequireApplicationStarted => true;

        protected override bool RequireReloadOnResumed => true;

        protected override int LayoutResource => Resource.Layout.p_plan_expired;

        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        public class Args : OverlayActivityArgs<PlanExpiredActivity>
        {
            /// <summary>
            /// IgnoreMember keeps MessagePack from serializing Priority, which is fixed at
            /// PlanExpired for every instance.
            /// </summary>
            [IgnoreMember]
            public override OverlayPriority Priority => OverlayPriority.PlanExpired;
        }

        /// <summary>
        /// Holds the Selected subscription of the fragment last wired by InitializeFragment;
        /// replacing it disposes the earlier fragment's subscription so only the newest fragment's
        /// choices are acted on.
        /// </summary>
        private readonly SerialDisposable _serialDisposable = new SerialDisposable();

        public PlanExpiredActivity()
        {
            // Created in the constructor and tied to LifetimeCleanable, so background expiration
            // handling is active from the start and ends with the activity's lifetime.
            _backgroundPlanOpSubscription = new SerialDisposable().AddTo(LifetimeCleanable);
            _backgroundPlanOpSubscription.Disposable = SubscribeBackgroundPlanOperation();

            // On every resume an empty container means first display, so the expired-detail
            // fragment is placed as the root; a fragment already present is rewired so its title,
            // up arrow and Selected subscription match it again.
            OnResumeAsObservable.SubscribeWeakWithLogging(x =>
            {
                var fragment = SupportFragmentManager.FindFragmentById(Resource.Id.container);
                if (fragment == null)
                {
                    MoveExpired();
                }
                else
                {
                    InitializeFragment(fragment);
                }
            }).AddTo(LifetimeCleanable);
            // A successful SmartPass login skips further steps and closes with the
            // SmartPassAuthenticated popup; no commodity was bought, so the survey lookup in Close
            // gets null.
            RegisterOnViewResult<WebContentsActionHandler.EnableSmartPassResult>(async _ =>
            {
                await Close(null, PlanChangedPopupActivity.PopupType.SmartPassAuthenticated);
            });
            // StartSmartPassLoginAsync detaches the background subscription before the web login,
            // so each non-success result reattaches it before showing its dialog.
            RegisterOnViewResult<WebContentsActionHandler.SmartPassNotMemberResult>(async _ =>
            {
                _backgroundPlanOpSubscription.Disposable = SubscribeBackgroundPlanOperation();
                await SmartPassNotMemberDialog.Create(this).ShowAsync(this);
            });
            RegisterOnViewResult<WebContentsActionHandler.SmartPassAuthErrorResult>(async _ =>
            {
                _backgroundPlanOpSubscription.Disposable = SubscribeBackgroundPlanOperation();
                await SmartPassErrorResultDialog.Create(this).ShowAsync(this);
            });
            // Dismissing the web login only restores background expiration handling.
            RegisterOnViewResult<WebContentsActionHandler.Dissmiss>(async _ =>
            {
                _backgroundPlanOpSubscription.Disposable = SubscribeBackgroundPlanOperation();
            });
        }
        
        protected override PlanExpiredViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new PlanExpiredViewModel(lifecycle);
        }

        protected override void InitializeViewModel(PlanExpiredViewModel viewModel, Args args)
        {
            // Started without awaiting, so this returns at once while the view model loads.
            viewModel.InitializeAsync().Forget();
        }

        protected override void OnViewCreated()
        {
            // Communicating indicator shown while the view model loads; SetupView dismisses it.
            _initialIndicator = ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).Show(this);
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            // A plan picked on the guidance screen comes back here; a cancel does nothing,
            // otherwise the commodity id drives OnPlanCommoditySelected.
            RegisterOnViewResult<PlanGuidanceActivity.PlanGuidanceResult>(async x =>
            {
                if(x.IsCanceled)
                {
                    return;
                }

                await OnPlanCommoditySelected(x.PlanCommodityId);

            });
            
            // OK on the Basic-to-Free confirmation runs the downgrade; cancel leaves the screen
            // unchanged.
            RegisterOnViewResult<ConfirmDowngradeFromBasicToFree.Result>(async x =>
            {
                if (x.IsCanceled)
                {
                    return;
                }

                await DowngradeFromBasicToFreeAsync();
            });

            // This confirmation is only shown by DowngradeFromPremiumToFree when the project count
            // is within MaxProjectCount, so every project is kept and each is marked true.
            RegisterOnViewResult<ConfirmDowngradeFromPremiumToFree.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                var projects = await ViewModel.GetAllProjectsWithCount();
                var projectInfos = projects.Select(x => new PlanExpiredViewModel.IntermediateProjectInfo(x.Project.ProjectId, true)).ToArray();
                await DowngradeFromPremiumToFreeCoreAsync(projectInfos);
            });
        }

        /// <summary>
        /// Dismisses the loading indicator and clears the field so it cannot be disposed twice;
        /// when the view model says the screen is not needed the activity finishes at once.
        /// </summary>
        protected override void SetupView(PlanExpiredViewModel viewModel)
        {
            _initialIndicator?.Dispose();
            _initialIndicator = null;
            if(viewModel.IsNoNeedShow)
            {
                Finish();
            }
        }
        
        private void ContinueCurrentPlan()
        {
            // The object cast compares by reference and bypasses any overloaded equality operator.
            // With no commodity to continue, the user picks a plan on the guidance screen, and the
            // result returns through the handler in OnViewCreated.
            if ((object)ViewModel.ContinuousCommodity == null)
            {
                StartActivityForResult<PlanGuidanceActivity>( new PlanGuidanceActivity.Args{
                    IsExpired = true
                });
                return;
            }

            TaskExtensions.Forget(PurchaseAsync(ViewModel.ContinuousCommodity));
        }

        private async Task PurchaseAsync(IPlanCommodityInfo commodity)
        {
            // Background handling is paused for the purchase and only reattached here on failure;
            // on success Close finishes the activity.
            _backgroundPlanOpSubscription.Disposable = null;
            var result = await ViewModel.PurchaseAsync(commodity);
            // Resumes on the main thread before showing dialogs or starting activities.
            await UIDispatcher.OnMainThread();
            if (!result.IsSucceeded)
            {
                ErrorDialog.Create(this, string.Empty, result.ErrorMessage)
                    .ShowAsync(this).Forget();
                _backgroundPlanOpSubscription.Disposable = SubscribeBackgroundPlanOperation();
                return;
            }

            // The popup type compares the plan now current with the previous one: the same plan,
            // or one for which CompareGradeTo returns a positive value, counts as an upgrade. For
            // example, a renewal of the same plan gives PlanUpgraded, and anything else gives
            // PlanDowngraded.
            var currentPlan = GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value;
            var popupType =
                ViewModel.PreviousPlan == currentPlan || currentPlan.CompareGradeTo(ViewModel.PreviousPlan) > 0
                    ? PlanChangedPopupActivity.PopupType.PlanUpgraded
                    : PlanChangedPopupActivity.PopupType.PlanDowngraded;
            await Close(commodity, popupType);
        }
        
        private async Task OnPlanCommoditySelected(PlanCommodityId planCommodityId)
        {
            // Background handling stays paused on the unknown-plan path below; the purchase and
            // downgrade paths handle it themselves.
            _backgroundPlanOpSubscription.Disposable = null;
            var commodity = await ViewModel.GetCommodity(planCommodityId);
            // The commodity's PlanId must be in the application's plan table; otherwise a
            // start-failure error is shown and nothing is bought.
            if (!GarvivikApplication.Current.Plans.TryGetValue(commodity.PlanId, out var seekPlan))
            {
                await UIDispatcher.OnMainThread();
                ErrorDialog.Create(this, string.Empty, GetString(Resource.String.common_error_start_failure)).ShowAsync(this).Forget();
                return;
            }

            // When CanUpgradeTo says the previous plan is reachable from the selected plan, the
            // flow goes through project limits before buying; otherwise the commodity is purchased
            // directly.
            if (seekPlan.CanUpgradeTo(ViewModel.PreviousPlan))
            {
                await ProceedToBasicPlanCore(commodity);
            }
            else
            {
                TaskExtensions.Forget(PurchaseAsync(commodity));
            }
        }

        /// <summary>
        /// Commodity is null when the user chose to start Basic from the expired-detail screen, so
        /// no purchase is made.
        /// </summary>
        private async Task ProceedToBasicPlanCore(IPlanCommodityInfo commodity = null)
        {
            var projects = await ViewModel.GetAllProjectsWithCount();
            // With MaxProjectCount at 5, for example, 5 projects are all kept and the downgrade
            // runs at once, while 6 send the user to pick which projects to keep.
            if (projects.Length <= UserLimitations.MaxProjectCount)
            {
                TaskExtensions.Forget(DowngradeFromPremiumToBasicCore(projects.Select(x => new PlanExpiredViewModel.IntermediateProjectInfo(x.Project.ProjectId, true)).ToArray(), commodity));
                return;
            }

            // The selection fragment's result is handled in InitializeFragment, which calls
            // DowngradeFromPremiumToBasicAsync with the chosen ids.
            MoveProjectToHoldSelection(true);
        }

        /// <summary>
        /// プレミアムプランからベーシックプランに即座に切り替えます。
        /// </summary>
        /// <param name="selectedProjects">復元する案件</param>
        /// <returns>処理タスク</returns>
        private async Task DowngradeFromPremiumToBasicAsync(PlanExpiredViewModel.IntermediateProjectInfo[] selectedProjects)
        {
            _backgroundPlanOpSubscription.Disposable = null;
            var progress = ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).Show(this);
            var result = await ViewModel.DowngradeFromPremiumToBasicAsync(selectedProjects);
            // The progress dialog is disposed on the main thread, after the awaited call, whatever
            // the result.
            await UIDispatcher.OnMainThread();
            progress.Dispose();
            if (!result.IsSucceeded)
            {
                ErrorDialog.Create(this, string.Empty, result.ErrorMessage).ShowAsync(this).Forget();
                return;
            }

            await Close(null, PlanChangedPopupActivity.PopupType.PlanDowngraded);
        }

        /// <summary>
        /// プレミアムプランからベーシックプランに即座に切り替えます。
        /// </summary>
        /// <param name="selectedProjects">復元する案件</param>
        /// <returns>処理タスク</returns>
        private async Task DowngradeFromPremiumToBasicWithPurchaseAsync(IPlanCommodityInfo commodity, PlanExpiredViewModel.IntermediateProjectInfo[] selectedProjects)
        {
            _backgroundPlanOpSubscription.Disposable = null;
            var progress = ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).Show(this);
            // The purchase runs first, so the Basic downgrade with the chosen projects only
            // happens once payment has succeeded.
            var result = await new PlanActivation().PurchaseAsync(commodity);
            if (!result.IsSucceeded)
            {
                // On purchase failure the progress dialog is closed and the error shown without
                // attempting the downgrade.
                await UIDispatcher.OnMainThread();
                progress.Dispose();
                ErrorDialog.Create(this, string.Empty, result.ErrorMessage).ShowAsync(this).Forget();
                return;
            }
            var downgradeResult = await ViewModel.DowngradeFromPremiumToBasicWithPurchaseAsync(selectedProjects);
            await UIDispatcher.OnMainThread();
            progress.Dispose();
            if (!downgradeResult.IsSucceeded)
            {
                ErrorDialog.Create(this, string.Empty, downgradeResult.ErrorMessage).ShowAsync(this).Forget();
                return;
            }
            await Close(commodity, PlanChangedPopupActivity.PopupType.PlanDowngraded);
        }

        /// <summary>
        /// ベーシックプランからフリープランに即座に切り替えます。
        /// </summary>
        /// <returns>処理タスク</returns>
        private async Task DowngradeFromBasicToFreeAsync()
        {
            // Pauses background expiration handling so it does not finish the activity while the
            // downgrade is in progress.
            _backgroundPlanOpSubscription.Disposable = null;
            var progress = ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).Show(this);
            var result = await ViewModel.DowngradeToFreeAsync();
            await UIDispatcher.OnMainThread();
            progress.Dispose();
            if (!result.IsSucceeded)
            {
                ErrorDialog.Create(this, string.Empty, result.ErrorMessage).ShowAsync(this).Forget();
                return;
            }

            await Close(null, PlanChangedPopupActivity.PopupType.PlanDowngraded);
        }

        /// <summary>
        /// プレミアムプランからフリープランに即座に切り替えます。
        /// </summary>
        /// <returns>処理タスク</returns>
        private async Task DowngradeFromPremiumToFree()
        {
            // Within the project limit only a confirmation is needed, which the handler in
            // OnViewCreated completes; over the limit the user first picks projects to keep, with
            // toBasic false.
            _backgroundPlanOpSubscription.Disposable = null;
            var projects = await ViewModel.GetAllProjectsWithCount();
            if (projects.Length <= UserLimitations.MaxProjectCount)
            {
                ConfirmDowngradeFromPremiumToFree.Create(this).ShowAsync(this).Forget();
                return;
            }

            MoveProjectToHoldSelection(false);
        }

        /// <summary>
        /// プレミアムプランからフリープランに即座に切り替えます。
        /// </summary>
        /// <returns>処理タスク</returns>
        private async Task DowngradeFromPremiumToFreeCoreAsync(PlanExpiredViewModel.IntermediateProjectInfo[] selectedProjects)
        {
            _backgroundPlanOpSubscription.Disposable = null;
            var progress = ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).Show(this);
            // Sends the chosen projects to the view model so only those stay available under Free.
            var result = await ViewModel.DowngradeToFreeWithRestrictProjectsAsync(selectedProjects);
            await UIDispatcher.OnMainThread();
            progress.Dispose();
            if (!result.IsSucceeded)
            {
                ErrorDialog.Create(this, string.Empty, result.ErrorMessage).ShowAsync(this).Forget();
                return;
            }

            await Close(null, PlanChangedPopupActivity.PopupType.PlanDowngraded);
        }

        private async Task Close(IPlanCommodityInfo purchasedCommodity, PlanChangedPopupActivity.PopupType popupType)
        {
            // Ends the expiration guidance before leaving, then builds the popup intent for the
            // given type.
            ViewModel.EndExpirationGuidance();
            var popupIntent = new PlanChangedPopupActivity.Args {Type = popupType}.ToIntent(this);
            // purchasedCommodity is null for downgrades without a purchase and for SmartPass; an
            // empty or null URL means no survey.
            var surveyUrl = await ViewModel.GetPlanCancelSurveyPage(purchasedCommodity);
            if (string.IsNullOrEmpty(surveyUrl))
            {
                StartActivity(popupIntent);
            }
            else
            {
                var webcontentIntent = new WebContentsActivity.Args(new WebContentsViewModel.PlanCancelSurveyContents(surveyUrl)).ToIntent(this);
                // The popup goes first and the survey page on top of it, with the survey's parent
                // stack, so the survey shows first and the popup is revealed when it closes.
                var taskBuilder = TaskStackBuilder.Create(this)
                    .AddNextIntent(popupIntent)
                    .AddNextIntentWithParentStack(webcontentIntent);
                var intents = taskBuilder.GetIntents();
                // SetFlags replaces the first intent's flags with NewTask alone, so the stack
                // starts in a new task.
                intents[0].SetFlags(ActivityFlags.NewTask);
                StartActivities(intents);
            }
            // Finishes after starting either path, so the popup or survey replaces this screen.
            Finish();
        }

        private IDisposable SubscribeBackgroundPlanOperation()
        {
            // Reacts only to a false flag: the view model's background operation runs and the
            // activity finishes; true values are ignored.
            return GarvivikApplication.Current.UserContext.PlanStatus.ShouldRaiseExpirationProcess.SkipLatestValueOnSubscribe().SubscribeWeakWithLogging(shouldRaise =>
            {
                if (!shouldRaise)
                {
                    ViewModel.BackgroundPlanOperation();
                    Finish();
                }
            });
        }

        public override bool OnSupportNavigateUp()
        {
            // The toolbar's up arrow behaves exactly like back.
            OnBackPressed();
            return false;
        }

        public override void OnBackPressed()
        {
            // The arrow is set from the count before popping: with 2 entries it stays visible
            // because one remains after the pop, and with 1 it is hidden because the pop returns
            // to the root fragment.
            SupportActionBar.SetDisplayHomeAsUpEnabled(SupportFragmentManager.BackStackEntryCount > 1);
            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                // The pop runs before the lookup so FindFragmentById returns the fragment now
                // showing, which is then rewired.
                base.OnBackPressed();
                var fragment = SupportFragmentManager.FindFragmentById(Resource.Id.container);
                InitializeFragment(fragment);
                return;
            }
            // An empty back stack means the root expired-detail fragment is showing, so back
            // leaves to the home screen instead of closing the activity.
            ViewHelper.BackToHome(this);
        }
        
        private void InitializeFragment(AndroidX.Fragment.App.Fragment fragment)
        {
            // Matches on the fragment's concrete type to set the up arrow, title and preserved
            // appearance, and for fragments with choices stores their Selected subscription in
            // _serialDisposable.
            switch(fragment)
            {
                case PlanChangingNoticeFragment planExpired:
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    Appearance?.ApplyPreserved();
                    SetTitle(planExpired.TitleResourceId);
                    var subscriber = planExpired.Selected.SubscribeWeakWithLogging(x =>
                    {
                        // Each notice event carries what was selected, the detail kind to open and
                        // the user's plan action; only the parts each branch needs are read.
                        var (i, d, act) = x;
                        switch(i)
                        {
                            case PlanChangingNoticeFragment.SelectedActionKind.SelectPlan:
                                switch (act)
                                {
                                    case PlanChangingNoticeFragment.ExpiredUserAction.ContinueCurrentPlan:
                                        ContinueCurrentPlan();
                                        break;
                                    case PlanChangingNoticeFragment.ExpiredUserAction.ChangeToFreePlan:
                                        // A Basic user only needs a confirmation to go to Free;
                                        // any other grade goes through the Premium-to-Free flow,
                                        // which checks the project limit.
                                        if (ViewModel.PreviousPlan.Grade == PlanGrade.Basic)
                                        {
                                            ConfirmDowngradeFromBasicToFree.Create(this).ShowAsync(this).Forget();
                                        }
                                        else
                                        {
                                            DowngradeFromPremiumToFree().Forget();
                                        }
                                        break;
                                }
                                break;
                            case PlanChangingNoticeFragment.SelectedActionKind.MoveDetail:
                                MoveDetail(d);
                                break;
                            case PlanChangingNoticeFragment.SelectedActionKind.PlanGuidance:
                                // Guidance is opened modally as an expired user; the chosen plan
                                // comes back through the PlanGuidanceResult handler.
                                StartActivityForResult<PlanGuidanceActivity>( new PlanGuidanceActivity.Args{
                                    IsExpired = true,
                                    IsModal = true
                                });
                                break;
                        }
                    });
                    _serialDisposable.Disposable = subscriber;
                    break;
                case PlanExpiredDetailFragment planExpiredDetail:
                    // No up arrow because this is the root fragment, added without a back stack
                    // entry.
                    SupportActionBar.SetDisplayHomeAsUpEnabled(false);
                    SetTitle(planExpiredDetail.TitleResourceId);
                    var subscriber2 = planExpiredDetail.Selected.SubscribeWeakWithLogging((SelectedActionKind x) =>
                    {
                        switch (x)
                        {
                            case SelectedActionKind.Confirm:
                                MoveDetail(PlanChangingDetailFragment.DetailKind.PremiumToBasic);
                                break;
                            case SelectedActionKind.Start:
                                // Passing null means the move to Basic makes no purchase and goes
                                // straight to the project check and downgrade.
                                ProceedToBasicPlanCore(null).Forget();
                                break;
                            case SelectedActionKind.Inquiry:
                                StartActivity(
                                    new WebContentsActivity.Args(new WebContentsViewModel.InquiryContents())
                                        .ToIntent(this));
                                break;
                            case SelectedActionKind.Faq:
                                StartActivity(
                                    new WebContentsActivity.Args(new WebContentsViewModel.FaqPlanExpiryContents())
                                        .ToIntent(this));
                                break;
                            case SelectedActionKind.Change:
                                // Opens the notice for the previous plan without the slide
                                // transition.
                                MoveNotice(ViewModel.PreviousPlan.PlanId, false);
                                break;
                            case SelectedActionKind.Continue:
                                ContinueCurrentPlan();
                                break;
                            case SelectedActionKind.SmartPass:
                                StartSmartPassLoginAsync().Forget();
                                break;
                        }
                    });
                    _serialDisposable.Disposable = subscriber2;
                    break;
                // Shows explanatory detail only, so just the title and arrow are set and no
                // subscription is stored.
                case PlanChangingDetailFragment planExpiredChecker:
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    Appearance?.ApplyPreserved();
                    SetTitle(planExpiredChecker.TitleResourceId);
                    break;
                case ProjectToHoldSelectionFragment planHoldSelection:
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    Appearance?.ApplyPreserved();
                    SetTitle(planHoldSelection.TitleResourceId);
                    var subscriber3 = planHoldSelection.Selected.SubscribeWeakWithLogging(x =>
                    {
                        // Each event says whether the target is Basic and which project ids the
                        // user chose to keep; each id becomes an entry marked true.
                        var (toBasic, projectIds) = x;
                        var infos = projectIds.Select(id => new PlanExpiredViewModel.IntermediateProjectInfo(id, true)).ToArray();
                        if (toBasic)
                        {
                            DowngradeFromPremiumToBasicAsync(infos).Forget();
                            return;
                        }
                        DowngradeFromPremiumToFreeCoreAsync(infos).Forget();
                    });
                    _serialDisposable.Disposable = subscriber3;
                    break;
            }
        }

        private void MoveNotice(PlanId id, bool useTransition)
        {
            // Each Move method wires the fragment before committing it, so its title and
            // subscription are set by the time the transaction runs.
            var fragment = (new PlanChangingNoticeFragment.Args(id)).CreateFragment();
            InitializeFragment(fragment);
            MoveFragment(fragment, useTransition);
        }
        
        public void MoveExpired()
        {
            // Built from the view model's previous plan, Basic and SmartPass flags, and committed
            // without a back stack entry so it is the root.
            var fragment = (new PlanExpiredDetailFragment.Args(ViewModel.PreviousPlan.PlanId, ViewModel.IsBasic,ViewModel.IsSmartPassExpiration)).CreateFragment();
            InitializeFragment(fragment);
            MoveFragment(fragment, true, false);
        }
        
        public void MoveDetail(PlanChangingDetailFragment.DetailKind kind)
        {
            var fragment = (new PlanChangingDetailFragment.Args(kind)).CreateFragment();
            InitializeFragment(fragment);
            MoveFragment(fragment, true);
        }

        public void MoveProjectToHoldSelection(bool toBasic)
        {
            var fragment = (new ProjectToHoldSelectionFragment.Args(toBasic)).CreateFragment();
            InitializeFragment(fragment);
            MoveFragment(fragment, true);
        }
        
        private void MoveFragment(AndroidX.Fragment.App.Fragment fragment, bool useTransition, bool addToBackStack = true)
        {
            if (useTransition)
            {
                // Slides the new fragment in from the right edge when requested.
                fragment.EnterTransition = new Slide
                {
                    SlideEdge = (int)GravityFlags.Right
                };
            }
            var transaction = SupportFragmentManager.BeginTransaction();
            transaction
                .Replace(Resource.Id.container, fragment);
            if (addToBackStack)
            {
                // Only fragments added to the back stack can be returned from with back;
                // OnBackPressed relies on this to tell the root apart.
                transaction.AddToBackStack(null);
            }
            // Commit schedules the transaction rather than running it immediately.
            transaction.Commit();
        }

        private Task DowngradeFromPremiumToBasicCore(PlanExpiredViewModel.IntermediateProjectInfo[] selectedProjects, IPlanCommodityInfo commodity)
        {
            // A selected commodity means the user must buy Basic before the downgrade; without one
            // it is only a plan change.
            if (commodity != null)
            {
                return DowngradeFromPremiumToBasicWithPurchaseAsync(commodity, selectedProjects);
            }

            return DowngradeFromPremiumToBasicAsync(selectedProjects);
        }

        public class ConfirmDowngradeFromBasicToFree : OkCancelDialog
        {
            /// <summary>
            /// Its nested Result type is what OnViewCreated registers for, so the OK or cancel
            /// choice comes back there.
            /// </summary>
            public static ConfirmDowngradeFromBasicToFree Create(Context context)
            {
                return Create<ConfirmDowngradeFromBasicToFree, Result>(
                    context.GetString(Resource.String.common_dialog_confirm_downgrade_plan_title),
                    context.GetString(Resource.String.common_dialog_confirm_downgrade_plan_text),
                    context.GetString(Resource.String.common_dialog_confirm_downgrade_plan_button));
            }

            public new class Result : AnonymousResult
            {
            }
        }

        public class ConfirmDowngradeFromPremiumToFree : OkCancelDialog
        {
            /// <summary>
            /// Confirms a Premium-to-Free downgrade that keeps every project; OK is handled by the
            /// matching Result handler in OnViewCreated.
            /// </summary>
            public static ConfirmDowngradeFromPremiumToFree Create(Context context)
            {
                return Create<ConfirmDowngradeFromPremiumToFree, Result>(
                    context.GetString(Resource.String.common_dialog_confirm_downgrade_sustainable_title),
                    context.GetString(Resource.String.common_dialog_confirm_downgrade_sustainable_text),
                    context.GetString(Resource.String.common_dialog_confirm_downgrade_sustainable_button));
            }

            public new class Result : AnonymousResult
            {
            }
        }

        public class ErrorDialog : OkOnlyDialog
        {
            /// <summary>
            /// Callers in this activity pass an empty title and show it without awaiting; it has no
            /// Result type, so no handler follows it.
            /// </summary>
            public static ErrorDialog Create(Context context, string title, string message)
            {
                return Create<ErrorDialog>(title, message, context.GetString(Resource.String.common_ok_exclamation), true);
            }
        }

        public class SmartPassNotMemberDialog : OkOnlyDialog
        {
            /// <summary>
            /// Shown after the web login reports the user is not a SmartPass member, once
            /// background handling is reattached.
            /// </summary>
            public static SmartPassNotMemberDialog Create(Context context)
            {
                return Create<SmartPassNotMemberDialog, Result>(
                    context.GetString(Resource.String.common_dialog_authentication_invalid_title),
                    context.GetString(Resource.String.common_dialog_authentication_invalid_text),
                    context.GetString(Resource.String.common_ok), true);
            }

            public new class Result : AnonymousResult
            {
            }
        }

        public class SmartPassErrorResultDialog : OkOnlyDialog
        {
            /// <summary>
            /// Shown after a SmartPass authentication error and when the login contents cannot be
            /// created.
            /// </summary>
            public static SmartPassErrorResultDialog Create(Context context)
            {
                return Create<SmartPassErrorResultDialog, Result>(
                    context.GetString(Resource.String.common_dialog_authentication_failure_title),
                    context.GetString(Resource.String.common_dialog_authentication_failure_text),
                    context.GetString(Resource.String.common_ok), true);
            }

            public new class Result : AnonymousResult
            {
            }
        }
        /// <summary>
        /// When the login contents cannot be created an error is shown and the background
        /// subscription stays attached; otherwise it is detached first and the web login's results
        /// in the constructor restore it or close.
        /// </summary>
        private async Task StartSmartPassLoginAsync()
        {
            var webContents = await WebContentsViewModel.SmartPassLoginContents.CreateAsync();
            if (webContents == null)
            {
                await SmartPassErrorResultDialog.Create(this).ShowOnRunningAsync(this, SetupViewCleanable);
                return;
            }
            _backgroundPlanOpSubscription.Disposable = null;
            StartActivityForResult<WebContentsActivity>(new WebContentsActivity.Args(webContents));

        }
        
    }
}
