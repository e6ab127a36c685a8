/*
 * Loads the theme shop's catalogue and holds it as reactive properties for the UI: sales-ordered,
 * release-ordered and free items, a banner advertisement, new-item flags and a load state.
 * RefreshAllAsync renews the user client context and clears every list, then fetches the item
 * bundle and the advertisement. It publishes everything before setting Loaded, and a null bundle
 * ends in Offline. The shop id from the last successful load is kept for RefreshAdvertisement,
 * which runs only in the Loaded state. ThemeShopAdvertisement turns a banner response into a web
 * contents action ad, a web page ad or a shared empty ad, and each ad instance downloads its
 * banner image once.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Responses.Commerce;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Domains.Shop {
    public class ThemeShop : IDisposable {
        /// <summary>
        /// Assigned only in RefreshAllAsync after a bundle arrives. RefreshAdvertisement checks for
        /// Loaded, which is set only after this id has been stored.
        /// </summary>
        private ThemeShopId _themeShopId;

        public IReadOnlyReactiveProperty<ThemeShopState> State => _state;
        public IReadOnlyReactiveProperty<IReadOnlyList<ThemeShopSalesOrderedItem>> SalesOrderedItems => _salesOrderedItems;
        public IReadOnlyReactiveProperty<IReadOnlyList<ThemeShopReleaseOrderedItem>> ReleaseOrderedItems => _releaseOrderedItems;
        public IReadOnlyReactiveProperty<IReadOnlyList<ThemeShopFreeItem>> FreeItems => _freeItems;
        public IReadOnlyReactiveProperty<IThemeShopAdvertisement> Advertisement => _advertisement;
        public IReadOnlyReactiveProperty<bool> HasNewPaidItem => _hasNewPaidItem;
        public IReadOnlyReactiveProperty<bool> HasNewFreeItem => _hasNewFreeItem;

        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        /// <summary>
        /// The temp subfolder is resolved and created on first access, not at construction.
        /// </summary>
        internal readonly Lazy<DirectoryPath> BaseDirectory = new Lazy<DirectoryPath>(() =>
            GarvivikApplication.Current.Directories.Temp.ChildDirectory("ThemeShop")
                               .EnsureCreated());

        private readonly ReactiveProperty<ThemeShopState> _state = new ReactiveProperty<ThemeShopState>(ThemeShopState.Initial);

        private readonly ReactiveProperty<IReadOnlyList<ThemeShopSalesOrderedItem>> _salesOrderedItems =
            new ReactiveProperty<IReadOnlyList<ThemeShopSalesOrderedItem>>(Array.Empty<ThemeShopSalesOrderedItem>());

        private readonly ReactiveProperty<IReadOnlyList<ThemeShopReleaseOrderedItem>> _releaseOrderedItems = new ReactiveProperty<IReadOnlyList<ThemeShopReleaseOrderedItem>>(Array.Empty<ThemeShopReleaseOrderedItem>());

        private readonly ReactiveProperty<IReadOnlyList<ThemeShopFreeItem>> _freeItems = new ReactiveProperty<IReadOnlyList<ThemeShopFreeItem>>(Array.Empty<ThemeShopFreeItem>());

        private readonly ReactiveProperty<IThemeShopAdvertisement> _advertisement = new ReactiveProperty<IThemeShopAdvertisement>(ThemeShopAdvertisement.Empty);

        private readonly ReactiveProperty<bool> _hasNewPaidItem = new ReactiveProperty<bool>(false);
        private readonly ReactiveProperty<bool> _hasNewFreeItem = new ReactiveProperty<bool>(false);

        public ThemeShop() {
            // Skipping the latest value means construction does not trigger a load; only later
            // plan changes reload the shop. The subscription ends on Dispose.
            GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.SkipLatestValueOnSubscribe()
                               .Subscribe(_ => { RefreshAll(); })
                               .AddTo(_lifetimeDisposables);
        }

        public void Dispose() {
            _lifetimeDisposables.Dispose();
        }

        public void RefreshAll() {
            // The task is not awaited; callers follow progress through State.
            RefreshAllAsync().Forget();
        }

        public void RefreshAdvertisement() {
            // Before a load has succeeded there is no shop id to ask for, so the call is ignored.
            if (_state.Value != ThemeShopState.Loaded) {
                return;
            }

            RefreshAdvertisementAsync().Forget();
        }

        public void UpdatePaidItemLastViewedAt() {
            // The current client time is stored as a serialized string. The new-paid flag from the
            // server is cleared locally at once, without a reload.
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.ThemeShopPaidItemLastViewedAt,
                GarvivikApplication.Current.Clock.Now().ClientDateTime.Serialize<string>());
            _hasNewPaidItem.Value = false;
        }

        public void UpdateFreeItemLastViewedAt() {
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.ThemeShopFreeItemLastViewedAt,
                GarvivikApplication.Current.Clock.Now().ClientDateTime.Serialize<string>());
            _hasNewFreeItem.Value = false;
        }

        [ItemNotNull]
        private async Task<Unit> RefreshAllAsync() {
            // Context renewal comes first, and a failed renewal throws before State is changed.
            var ctx = await GarvivikApplication.Current.CreateUserClientEdit().RenewIfNeeded(default);
            ctx.ThrowIfNotSucceeded();

            _state.Value = ThemeShopState.Loading;

            // Every list and flag is reset before fetching, so nothing stale shows while Loading
            // or after Offline.
            _salesOrderedItems.Value = Array.Empty<ThemeShopSalesOrderedItem>();
            _releaseOrderedItems.Value = Array.Empty<ThemeShopReleaseOrderedItem>();
            _freeItems.Value = Array.Empty<ThemeShopFreeItem>();
            _advertisement.Value = ThemeShopAdvertisement.Empty;
            _hasNewPaidItem.Value = false;
            _hasNewFreeItem.Value = false;

            var client = new ThemeShopClient();

            var bundle = await client.GetItemsOrNullAsync(BaseDirectory.Value, ThemeShopType.Default);
            // A null bundle puts the shop in Offline, and the lists stay empty.
            if (bundle == null) {
                _state.Value = ThemeShopState.Offline;
                return Unit.Default;
            }

            _themeShopId = bundle.ThemeShopId;

            // The advertisement is fetched before anything is published, so the items and the
            // banner appear together.
            var advertisement = await client.GetAdvertisementOrNullAsync(bundle.ThemeShopId, BaseDirectory.Value);

            _salesOrderedItems.Value = bundle.SalesOrderedItems;
            _releaseOrderedItems.Value = bundle.ReleaseOrderedItems;
            _freeItems.Value = bundle.FreeItems;
            _hasNewPaidItem.Value = bundle.HasNewPaidItem;
            _hasNewFreeItem.Value = bundle.HasNewFreeItem;
            _advertisement.Value = advertisement;
            // State is set last, so observers reacting to Loaded find all lists already filled.
            _state.Value = ThemeShopState.Loaded;

            return Unit.Default;
        }

        [ItemNotNull]
        private async Task<Unit> RefreshAdvertisementAsync() {
            var client = new ThemeShopClient();

            // The lists are left as they are; only the banner is replaced.
            var ad = await client.GetAdvertisementOrNullAsync(_themeShopId, BaseDirectory.Value);
            _advertisement.Value = ad;

            return Unit.Default;
        }
    }

    public static class ThemeShopAdvertisement {
        public static EmptyThemeShopAdvertisement Empty => EmptyThemeShopAdvertisement.Instance;

        [NotNull]
        public static IThemeShopAdvertisement CreateAdvertisement(GetThemeShopBannerResponse response, DirectoryPath baseDirectory) {
            if (response == null) {
                return Empty;
            }

            if (string.IsNullOrEmpty(response.BannerImageUri)) {
                return Empty;
            }

            if (string.IsNullOrEmpty(response.BannerHrefUri)) {
                return Empty;
            }

            // The Uri constructor throws on a relative or malformed link, so such a response fails
            // here rather than returning Empty.
            var uri = new Uri(response.BannerHrefUri);
            switch (uri.Scheme) {
                // An app-internal scheme is turned into a web contents action; if the action
                // cannot be parsed, Empty is returned.
                case "garvivik-inner": {
                    var wcAction = WebContentsAction.FromUri(uri);
                    if (wcAction == null) {
                        return Empty;
                    }

                    return new ThemeShopWebContentsActionAdvertisement(wcAction, response.BannerImageUri, baseDirectory);
                }

                case "https":
                    return new ThemeShopWebPageAdvertisement(uri, response.BannerImageUri, baseDirectory);

                // Any other scheme, plain http included, yields Empty.
                default:
                    return Empty;
            }
        }
    }

    public class EmptyThemeShopAdvertisement : IThemeShopAdvertisement {
        /// <summary>
        /// A single shared instance; the private constructor prevents any other.
        /// </summary>
        public static readonly EmptyThemeShopAdvertisement Instance = new EmptyThemeShopAdvertisement();

        private EmptyThemeShopAdvertisement() { }

        /// <summary>
        /// No download happens; an already completed task is returned.
        /// </summary>
        public Task<FilePath> GetImageFileAsync() {
            return Task.FromResult(new FilePath(""));
        }
    }

    public abstract class ThemeShopAdvertisementBase : IThemeShopAdvertisement {
        private readonly string _bannerImageUri;
        private readonly DirectoryPath _baseDirectory;

        protected ThemeShopAdvertisementBase(string bannerImageUri, DirectoryPath baseDirectory) {
            _bannerImageUri = bannerImageUri;
            _baseDirectory = baseDirectory;
        }

        /// <summary>
        /// Holds the first download, so every later call shares the same task and file.
        /// </summary>
        private Task<FilePath> _imageTask;

        public Task<FilePath> GetImageFileAsync() {
            // The cached task is returned even if that download failed, so a failed banner is not
            // retried on this instance.
            if (_imageTask != null) {
                return _imageTask;
            }

            _imageTask = GetImageAsync();
            return _imageTask;
        }

        private async Task<FilePath> GetImageAsync() {
            // Each ad instance writes its own file, named with a new GUID.
            var file = _baseDirectory.ChildFile($"ThemeShopBanner_{Guid.NewGuid():N}.png");

            try {
                var client = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);
                var destFile = file.AsDestructive();
                var bytes = await client.Asset.GetInShopAsync(_bannerImageUri);
                await destFile.WriteAsync(bytes);
            } catch {
                file.AsDestructive().Delete();
            }

            return file;
        }
    }

    public class ThemeShopWebContentsActionAdvertisement : ThemeShopAdvertisementBase {
        public WebContentsAction Action { get; }

        public ThemeShopWebContentsActionAdvertisement(WebContentsAction action, string bannerImageUri, DirectoryPath baseDirectory) : base(bannerImageUri, baseDirectory) {
            Action = action;
        }
    }

    public class ThemeShopWebPageAdvertisement : ThemeShopAdvertisementBase {
        public string Uri { get; }

        public ThemeShopWebPageAdvertisement(Uri bannerHrefUri, string bannerImageUri, DirectoryPath baseDirectory) : base(bannerImageUri, baseDirectory) {
            // OriginalString keeps the link text exactly as received, rather than Uri's normalized
            // form.
            Uri = bannerHrefUri.OriginalString;
        }
    }
}
