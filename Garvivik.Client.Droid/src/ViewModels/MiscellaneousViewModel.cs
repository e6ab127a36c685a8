/*
 * Mirrors app-wide update notifications, the ad-hidden flag and the current plan into read-only
 * reactive properties for a menu screen. InitializeAsync passes Unit.Default to PrepareAsync, and
 * PrepareCoreAsync subscribes to those three sources. All three subscriptions are grouped in one
 * CompositeDisposable held by a SerialDisposable, so each preparation replaces the previous set.
 * The view model also picks an appeal banner at random from a fixed subset, and it fetches or
 * purchases ad removal on pool threads. Nothing is persisted, so saved state is always
 * Unit.Default.
 */
using System.Collections.Immutable;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// Menu screen state lives in reactive properties fed by app-wide sources; nothing is saved,
    /// hence Unit.
    /// </summary>
    public class MiscellaneousViewModel : MessagePackViewModelBase<Unit>
    {
        public enum AppealBannerTypeName
        {
            MiscPlanAppealB,
            MiscPlanAppealC,
            MiscPlanAppealE,
            MiscPlanAppealF,
            MiscStampAppealA,
        }

        /// <summary>
        /// Callers only read these properties; this class alone writes them, through the private
        /// fields below.
        /// </summary>
        public IReadOnlyReactiveProperty<bool> ShouldPromoteSettings => _shouldPromoteSettings;

        public IReadOnlyReactiveProperty<ImmutableHashSet<MasterNotificationFeedCategory>> Updates => _updates;

        public IReadOnlyReactiveProperty<bool> IsAdHidden => _isAdHidden;

        public IReadOnlyReactiveProperty<Plan> CurrentPlan => _currentPlan;

        public IReadOnlyReactiveProperty<AppealBannerTypeName> AppealBannerType => _appealBannerType;

        /// <summary>
        /// This is used only to recompute ShouldPromoteSettingsButton each time the update set
        /// arrives.
        /// </summary>
        private readonly Garvivik.Client.Logics.Procedures.Miscellaneous.Miscellaneous _model = new Garvivik.Client.Logics.Procedures.Miscellaneous.Miscellaneous();
        private readonly SerialDisposable _listeners;
        private readonly ReactiveProperty<bool> _shouldPromoteSettings = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<ImmutableHashSet<MasterNotificationFeedCategory>> _updates = new ReactiveProperty<ImmutableHashSet<MasterNotificationFeedCategory>>();
        private readonly ReactiveProperty<bool> _isAdHidden = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<Plan> _currentPlan = new ReactiveProperty<Plan>();
        private readonly ReactiveProperty<AppealBannerTypeName> _appealBannerType = new ReactiveProperty<AppealBannerTypeName>();

        public MiscellaneousViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
            // Tied to the view model's disposables so the subscriptions end with it.
            _listeners = new SerialDisposable().AddTo(Disposables);
        }

        /// <summary>
        /// Returns a constant, so saving state works even before preparation has run.
        /// </summary>
        protected override Unit GetSerializableData()
        {
            return Unit.Default;
        }

        public Task InitializeAsync()
        {
            return PrepareAsync(Unit.Default);
        }

        protected override Task PrepareCoreAsync(Unit data)
        {
            return ProfilerHelper.Run(() =>
            {
                // A fresh composite per preparation lets all three subscriptions be swapped or
                // disposed as one unit.
                var listeners = new CompositeDisposable();

                // ShouldPromoteSettingsButton is re-evaluated only when the update set changes.
                GarvivikApplication.Current.UpdateNotification.Updates.SubscribeWeakOnOriginalThread(x =>
                {
                    // The update set is stored before the promotion flag is recomputed, so both
                    // values change within the same callback.
                    _updates.Value = x;
                    _shouldPromoteSettings.Value = _model.ShouldPromoteSettingsButton();
                }).AddTo(listeners);

                // This is a straight copy of the source value, with no derived state.
                GarvivikApplication.Current.UserContext.IsAdHidden.SubscribeWeakOnOriginalThread(x =>
                {
                    _isAdHidden.Value = x;
                }).AddTo(listeners);

                // Like IsAdHidden, this forwards each plan change as-is.
                GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.SubscribeWeakOnOriginalThread(x =>
                {
                    _currentPlan.Value = x;
                }).AddTo(listeners);

                // Assigning replaces and disposes any earlier set of subscriptions, so preparing
                // again does not subscribe twice.
                _listeners.Disposable = listeners;
            }, ProfilerSession);
        }

        /// <summary>
        /// Only these three banners are drawn; the other enum values are never picked here.
        /// </summary>
        private static readonly AppealBannerTypeName[] _appealBannerTypes = new[] { AppealBannerTypeName.MiscPlanAppealE, AppealBannerTypeName.MiscPlanAppealF, AppealBannerTypeName.MiscStampAppealA };

        public void SelectAppealBanner()
        {
            // The result is one of the three entries in _appealBannerTypes, never MiscPlanAppealB
            // or MiscPlanAppealC.
            _appealBannerType.Value = RandomUtil.RandomOne(_appealBannerTypes);
        }

        /// <summary>
        /// Each call builds a new AdRemoval off the calling thread.
        /// </summary>
        public Task<OperationResult<AdRemoval.CommodityInfo>> GetAdRemovalCommodityInfoAsync()
        {
            return Task.Run(() =>
            {
                var model = new AdRemoval();
                // Task.Run unwraps the returned task, so the caller awaits the commodity lookup
                // itself rather than a task that wraps it.
                return model.GetCommodityAsync();
            });
        }

        public Task<OperationResult> PurchaseAdRemovalAsync(AdRemoval.CommodityInfo commodityInfo)
        {
            return Task.Run(() =>
            {
                var model = new AdRemoval();
                // The commodity info is passed through unchanged, so it should come from
                // GetAdRemovalCommodityInfoAsync.
                return model.PurchaseAsync(commodityInfo);
            });
        }
    }
}
