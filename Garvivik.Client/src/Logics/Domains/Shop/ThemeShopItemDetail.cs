/*
 * Builds the shop detail models for themes and runs the purchase-and-apply flow for them.
 * ThemeShopItemDetail wraps a theme commodity response from the server, BuiltinThemeShopItemDetail
 * wraps a theme package that ships with the app, and ThemeShopRelatedItem wraps a related-item
 * response. Both details set their Applied and Downloaded flags when constructed, by comparing the
 * theme against the application's current theme and installed packages. A purchase runs in a fixed
 * order: activate through commerce if needed, download and install the package, save the applied
 * theme to settings, refresh preferences, then switch the live theme. Failures inside the purchase
 * are logged and returned as failure results instead of being thrown.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Packaging;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Commerce;
using Mio;
using Mio.Destructive;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Domains.Shop
{
    /// <summary>
    /// Shop detail for a server-sold theme, backed by the response it was built from, with a
    /// mutable status that activation can move forward.
    /// </summary>
    public class ThemeShopItemDetail : ThemeShopItemDetailBase
    {
        /// <summary>
        /// Starts as the response's status and is replaced after activation, so observers see the
        /// post-purchase status without the response changing.
        /// </summary>
        private readonly ReactiveProperty<ThemeStatus> _themeStatus = new ReactiveProperty<ThemeStatus>();
        private readonly GetThemeCommodityDetailsResponse _response;

        public ThemeShopItemDetail(GetThemeCommodityDetailsResponse response, DirectoryPath baseDirectory) : base(baseDirectory)
        {
            _response = response;

            _themeStatus.Value = response.Status;

            // Flags are combined, so a theme that is both the current theme and an installed
            // package ends up as Applied | Downloaded.
            ShopItemClientStatus status = ShopItemClientStatus.None;
            if (GarvivikApplication.Current.Theme.Current.Id == response.ThemeId)
            {
                status |= ShopItemClientStatus.Applied;
            }
            if (GarvivikApplication.Current.PackageManager.Themes.ContainsKey(response.ThemeId))
            {
                status |= ShopItemClientStatus.Downloaded;
            }

            SetItemStatus(status);

            RelatedItems = response.RelatedItems.Select(x => new ThemeShopRelatedItem(x, baseDirectory)).ToArray();

            // A null link list in the response becomes an empty array, so consumers can always
            // enumerate ExternalLinks.
            ExternalLinks = response.ExternalLinks != null
                ? response.ExternalLinks.Select(x => new ShopExternalLinkItem(x)).ToArray()
                : Array.Empty<ShopExternalLinkItem>();
        }

        public ThemeCommodityId ThemeCommodityId => _response.ThemeCommodityId;
        public ThemeCommoditySKUId ThemeCommoditySKUId => _response.ThemeCommoditySKUId;
        public override ThemeId ThemeId => _response.ThemeId;
        public override IReadOnlyReactiveProperty<ThemeStatus> ThemeStatus => _themeStatus;
        public override string Name => _response.Name;
        public override string Price => _response.Price;
        public override string Description => _response.Description;
        public override string Copyright => _response.Copyright;
        /// <summary>
        /// A theme with no billing product counts as free, and the same test chooses the free
        /// activation call in PurchaseAndDownloadAsync.
        /// </summary>
        public override bool IsFreeItem => !_response.BillingProductId.HasValue;
        public override string Notification => _response.Notification;
        public override string PlanAppealDescription => _response.PlanAppealDescription;
        /// <summary>
        /// A missing duration is reported as 0.
        /// </summary>
        public override int DurationDays => _response.DurationDays.GetValueOrDefault();
        public override bool IsNew => _response.IsNew;
        public override ThemeShopRelatedItem[] RelatedItems { get; }
        public override System.Collections.Generic.IReadOnlyList<ShopExternalLinkItem> ExternalLinks { get; }

        public override Task<FilePath> GetItemImageFileAsync()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call writes a new file
            // instead of overwriting an earlier one.
            FilePath dstFileAbs = BaseDirectory.ChildFile($"ThemeCover_{Guid.NewGuid():N}.png");
            string svrFileUrl = $"theme/thumbnail/{ThemeCommodityId.UnsafeGetValue()}/cover.png";
            return GetFileInShopAsync(dstFileAbs, svrFileUrl);
        }

        public override Task<FilePath[]> GetUsageImageFilesAsync()
        {
            // Starts one download per description image URI and runs them all at once;
            // Task.WhenAll returns the paths in the same order as the URIs.
            return Task.WhenAll(_response.DescriptionImageUris.Select(svrFn =>
            {
                FilePath dstFileAbs = BaseDirectory.ChildFile($"ThemeUsage_{Guid.NewGuid():N}.png");
                return GetFileInShopAsync(dstFileAbs, svrFn);
            }));
        }

        public override async Task<IShopItemPurchaseResult> PurchaseAndDownloadAsync()
        {
            // Expired or NotAvailable themes are rejected up front, so only CanActivate themes reach
            // activation and Activated ones go straight to download and apply.
            if (ThemeStatus.Value == Shared.ThemeStatus.Expired ||
                ThemeStatus.Value == Shared.ThemeStatus.NotAvailable)
            {
                return ShopItemPurchaseResult.Failure;
            }

            // Captured once so every later step uses the same theme id.
            var themeId = _response.ThemeId;
            try
            {
                // Only CanActivate needs the commerce step; an Activated theme skips to download
                // and apply.
                if (ThemeStatus.Value == Shared.ThemeStatus.CanActivate)
                {
                    ThemeStatusResponse[] newStates;
                    var commerceService = GarvivikApplication.Current.CommerceService;
                    if (_response.BillingProductId.HasValue)
                    {
                        newStates = await commerceService.ActivateThemeAsync(
                            _response.BillingProductId.Value, _response.ThemeCommoditySKUId);
                        // If the returned states don't include this theme, the current status is
                        // kept rather than set to null.
                        _themeStatus.Value =
                            newStates.FirstOrDefault(x => x.ThemeId == ThemeId)?.Status
                            ?? ThemeStatus.Value;
                    }
                    else
                    {
                        newStates = await commerceService.ActivateFreeThemeAsync(_response.ThemeCommoditySKUId);
                        _themeStatus.Value =
                            newStates.FirstOrDefault(x => x.ThemeId == ThemeId)?.Status
                            ?? ThemeStatus.Value;
                    }

                    // The user's overall theme status list is updated with every returned state,
                    // not just this theme's, and then refreshed.
                    GarvivikApplication.Current.UserContext.ThemeStatus.UpdateWith(newStates);
                    GarvivikApplication.Current.UserContext.ThemeStatus.Refresh();
                }

                // If master data has no entry for this theme, asset version 1 is used for both the
                // download and the install.
                int assetVersion = GarvivikApplication.Current.Repositories.Master.ThemeByThemeId.Value.TryGetValue(
                    themeId, out ThemeMasterResponse themeMaster)
                    ? themeMaster.AssetVersion
                    : 1;

                // The package is downloaded into the same base directory that holds the cached
                // images.
                FilePath downloadedFileAbs = await GarvivikApplication.Current.PackageManager
                    .DownloadPackageAsync(BaseDirectory, _response.ThemeId, assetVersion);

                GarvivikApplication.Current.PackageManager.Install(
                    downloadedFileAbs,
                    new PackageId(themeId),
                    assetVersion,
                    true);
                // Downloaded is set only after Install returns, so a failed install leaves the
                // flag unchanged.
                SetItemStatus(ItemStatus.Value | ShopItemClientStatus.Downloaded);

                // apply
                // コミット後でないとDBチェンジを検知できない
                using (ISettingsRepository repo = DbRepositories.SettingsWithTransaction())
                {
                    repo.UpdateApplyingTheme(
                        GarvivikApplication.Current.UserContext.UserClientId,
                        themeId,
                        GarvivikApplication.Current.Clock.Now().ClientDateTime);
                    // The transaction is completed before the using block disposes it, and only
                    // then are preferences refreshed below.
                    repo.CompleteTransaction();
                }
                GarvivikApplication.Current.UserContext.UserClientPreference
                    .Refresh(GarvivikApplication.Current.UserContext.UserClientId);

                // If the installed packages don't contain the theme, the current theme is passed
                // instead, so the visible theme stays the same.
                GarvivikApplication.Current.Theme.SetTheme(
                    GarvivikApplication.Current.PackageManager.Themes.GetValueOrDefault(
                        themeId, GarvivikApplication.Current.Theme.Current));
                SetItemStatus(ItemStatus.Value | ShopItemClientStatus.Applied);

                return ShopItemPurchaseResult.Success;
            }
            catch (ClientCommerceException ex)
            {
                // Commerce failures pass their message on to the caller; every other exception
                // gives a plain failure.
                Logger.Error(ex);
                return ShopItemPurchaseResult.FailureWithReason(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return ShopItemPurchaseResult.Failure;
            }
        }
    }

    /// <summary>
    /// Detail for a theme shipped with the app: always free, always downloaded, status fixed to
    /// Activated, so applying needs no commerce or download step.
    /// </summary>
    public class BuiltinThemeShopItemDetail : ThemeShopItemDetailBase
    {
        /// <summary>
        /// Fixed at Activated and never changed, so any purchase flow that checks status will treat
        /// the theme as usable.
        /// </summary>
        public override IReadOnlyReactiveProperty<ThemeStatus> ThemeStatus { get; } =
            new ReactiveProperty<ThemeStatus>(Shared.ThemeStatus.Activated);

        private readonly IGarvivikTheme _package;

        public BuiltinThemeShopItemDetail(IGarvivikTheme package, DirectoryPath baseDirectory) : base(baseDirectory)
        {
            _package = package;

            // Built-in themes always count as downloaded; Applied is added only when the theme is
            // the one currently in use.
            ShopItemClientStatus status = ShopItemClientStatus.Downloaded;
            if (GarvivikApplication.Current.Theme.Current.Id == package.Id)
            {
                status |= ShopItemClientStatus.Applied;
            }

            SetItemStatus(status);
        }

        public override ThemeId ThemeId => _package.Id;
        public override string Name => _package.Name;
        public override string Price => "無料";
        public override string Description => _package.Description;
        public override string Copyright => _package.Copyright;
        public override bool IsFreeItem => true;
        public override string Notification => null;
        public override string PlanAppealDescription => null;
        public override int DurationDays => 0;
        public override bool IsNew => false;
        public override ThemeShopRelatedItem[] RelatedItems => Array.Empty<ThemeShopRelatedItem>();
        public override System.Collections.Generic.IReadOnlyList<ShopExternalLinkItem> ExternalLinks => Array.Empty<ShopExternalLinkItem>();

        public override Task<FilePath> GetItemImageFileAsync()
        {
            FilePath dstFileAbs = BaseDirectory.ChildFile($"ThemeCover_{Guid.NewGuid():N}.png");
            // Built-in images are looked up under a builtin path keyed by theme id, because there
            // is no commodity id.
            string svrFileUrl = $"theme/thumbnail/builtin/{ThemeId.UnsafeGetValue()}/cover.png";
            return GetFileInShopAsync(dstFileAbs, svrFileUrl);
        }

        public override Task<FilePath[]> GetUsageImageFilesAsync()
        {
            // Always fetches exactly four usage images, 0.png through 3.png, in parallel and
            // returns them in that order.
            return Task.WhenAll(Enumerable.Range(0, 4).Select(x =>
            {
                FilePath dstFileAbs = BaseDirectory.ChildFile($"ThemeUsage_{Guid.NewGuid():N}.png");
                string svrFileUrl = $"theme/thumbnail/builtin/{ThemeId.UnsafeGetValue()}/{x}.png";
                return GetFileInShopAsync(dstFileAbs, svrFileUrl);
            }));
        }

        /// <summary>
        /// Runs synchronously and wraps the result in a finished task, because only the local
        /// settings and theme switch are needed.
        /// </summary>
        public override Task<IShopItemPurchaseResult> PurchaseAndDownloadAsync()
        {
            try
            {
                // Saves the applied theme and completes the transaction before refreshing
                // preferences, the same order the downloadable theme uses.
                using (ISettingsRepository repo = DbRepositories.SettingsWithTransaction())
                {
                    repo.UpdateApplyingTheme(
                        GarvivikApplication.Current.UserContext.UserClientId,
                        ThemeId,
                        GarvivikApplication.Current.Clock.Now().ClientDateTime);

                    repo.CompleteTransaction();
                }
                GarvivikApplication.Current.UserContext.UserClientPreference
                    .Refresh(GarvivikApplication.Current.UserContext.UserClientId);

                GarvivikApplication.Current.Theme.SetTheme(
                    GarvivikApplication.Current.PackageManager.Themes.GetValueOrDefault(
                        ThemeId, GarvivikApplication.Current.Theme.Current));
                // Applied is added to the existing flags, so Downloaded stays set.
                SetItemStatus(ItemStatus.Value | ShopItemClientStatus.Applied);

                return Task.FromResult<IShopItemPurchaseResult>(ShopItemPurchaseResult.Success);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return Task.FromResult<IShopItemPurchaseResult>(ShopItemPurchaseResult.Failure);
            }
        }
    }

    /// <summary>
    /// A lightweight entry for a related theme that can fetch its own cover image.
    /// </summary>
    public class ThemeShopRelatedItem
    {
        private readonly ThemeShopRelatedItemResponse _response;
        private readonly DirectoryPath _baseDirectory;

        public ThemeShopRelatedItem(ThemeShopRelatedItemResponse response, DirectoryPath baseDirectory)
        {
            _response = response;
            _baseDirectory = baseDirectory;
        }

        public ThemeCommoditySKUId ThemeCommoditySKUId => _response.ThemeCommoditySKUId;
        public ThemeCommodityId ThemeCommodityId => _response.ThemeCommodityId;
        public string Name => _response.Name;

        /// <summary>
        /// Downloads the cover into a uniquely named file and returns that path whether or not the
        /// download worked.
        /// </summary>
        public async Task<FilePath> GetImageFileAsync()
        {
            FilePath dstFileAbs = _baseDirectory.ChildFile($"ThemeCover_{Guid.NewGuid():N}.png");
            string svrFileUrl = $"theme/thumbnail/{ThemeCommodityId.UnsafeGetValue()}/cover.png";
            try
            {
                // Creates a new API client for each call and passes a null profiler session.
                var client = new GarvivikApiClient((IProfilerSession)null);

                byte[] fileContents = await client.Asset.GetInShopAsync(svrFileUrl);
                dstFileAbs.AsDestructive().Write(fileContents);
            }
            catch
            {
                // Any failure during the download or write deletes the file, so on error the
                // returned path may point to no file and callers should check that it exists.
                dstFileAbs.AsDestructive().Delete();
            }

            return dstFileAbs;
        }
    }
}
