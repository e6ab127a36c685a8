/*
 * Backs the free theme campaign screen: it holds one ThemeShopForCampaign model, refreshes it
 * during preparation, and exposes the model's state and item list, while no view state is saved
 * because the serialized type is Unit.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels
{
    public class FreeThemeCampaignViewModel : MessagePackViewModelBase<Unit>
    {
        private readonly ThemeShopForCampaign _model = new ThemeShopForCampaign();

        public FreeThemeCampaignViewModel(IViewStateLifecycle lifecycle) : base(lifecycle) { }

        public Task InitializeAsync() => PrepareAsync(default);

        protected override Unit GetSerializableData() => default;

        public IReadOnlyReactiveProperty<ThemeShopState> State                  => _model.State;
        /// <summary>
        /// Reads the model's list value on each access, so the caller gets the items as of that
        /// moment rather than a reactive property.
        /// </summary>
        public IReadOnlyList<ThemeShopFreeItem>          Items                  => _model.Items.Value;
        protected override Task PrepareCoreAsync(Unit a) =>
            ProfilerHelper.Run(() =>
            {
                // Runs inside ProfilerHelper.Run with this view model's ProfilerSession, so the
                // refresh is measured under that session.
                _model.RefreshAll();
            }, ProfilerSession);

        public static Task<LogicResult<bool>> CheckFirstRunPresentShopAvailabilityAsync()
        {
            // Creates a fresh Miscellaneous procedure on each call and starts it through Task.Run,
            // so the check does not begin on the caller's thread; being static, it needs no
            // prepared view model.
            return Task.Run(() => new Miscellaneous().CheckFirstRunPresentShopAvailabilityAsync());
        }
    }
}
