/*
 * Wraps the theme shop's commerce API calls: the shop listing, a banner advertisement, and the
 * detail of one commodity looked up either by SKU or by commodity id. Each method builds a new API
 * client from the current user context and awaits one request. It then turns the response into
 * client-side models that keep the given base directory for later image downloads. Exceptions
 * raised inside each try block are logged and replaced by a fallback (null, or the empty
 * advertisement), so callers treat the fallback as the offline case.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Commerce;
using Garvivik.Shared.Requests.Synchronization;
using Garvivik.Shared.Responses.Commerce;
using Mio;

namespace Garvivik.Client.Logics.Domains.Shop
{
    /// <summary>
    /// Read-only result of one listing fetch. The same response entries are split into three lists,
    /// each sorted by its own order value. The server's flags for unseen paid and free items are
    /// kept alongside.
    /// </summary>
    public class ThemeShopItemsBundle
    {
        public ThemeShopId ThemeShopId { get; }
        public System.Collections.Generic.IReadOnlyList<ThemeShopSalesOrderedItem> SalesOrderedItems { get; }
        public System.Collections.Generic.IReadOnlyList<ThemeShopReleaseOrderedItem> ReleaseOrderedItems { get; }
        public System.Collections.Generic.IReadOnlyList<ThemeShopFreeItem> FreeItems { get; }

        public bool HasNewPaidItem { get; }
        public bool HasNewFreeItem { get; }

        public ThemeShopItemsBundle(
            ThemeShopId themeShopId,
            System.Collections.Generic.IReadOnlyList<ThemeShopSalesOrderedItem> salesOrderedItems,
            System.Collections.Generic.IReadOnlyList<ThemeShopReleaseOrderedItem> releaseOrderedItems,
            System.Collections.Generic.IReadOnlyList<ThemeShopFreeItem> freeItems,
            bool hasNewPaidItem,
            bool hasNewFreeItem)
        {
            ThemeShopId = themeShopId;
            SalesOrderedItems = salesOrderedItems;
            ReleaseOrderedItems = releaseOrderedItems;
            FreeItems = freeItems;
            HasNewPaidItem = hasNewPaidItem;
            HasNewFreeItem = hasNewFreeItem;
        }
    }

    public class ThemeShopClient
    {
        /// <summary>
        /// Reads the last-viewed times for paid and free items from preferences and sends them with
        /// the shop type, then partitions the returned commodities. An empty or missing stored
        /// value becomes JstClientDateTime.MinValue. Any exception inside the try, including one
        /// raised while deserializing a stored value, is logged and makes the call return null.
        /// </summary>
        public async Task<ThemeShopItemsBundle?> GetItemsOrNullAsync(DirectoryPath baseDirectory, ThemeShopType shopType = ThemeShopType.Default)
        {
            // The client is created outside the try, so an exception here reaches the caller
            // instead of becoming null.
            var commerce = new GarvivikApiClient(GarvivikApplication.Current.UserContext).Commerce;
            try
            {
                var lastVisitedAt = GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.ThemeShopPaidItemLastViewedAt);
                var paidItemLastViewedJstClientDateTime = string.IsNullOrEmpty(lastVisitedAt) ? JstClientDateTime.MinValue : JstClientDateTime.Deserialize(lastVisitedAt);
                var freeItemLastViewedAt = GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.ThemeShopFreeItemLastViewedAt);
                var freeItemLastViewedJstClientDateTime = string.IsNullOrEmpty(freeItemLastViewedAt) ? JstClientDateTime.MinValue : JstClientDateTime.Deserialize(freeItemLastViewedAt);

                var res = await commerce.GetThemeCommoditiesAsync(new GetThemeCommoditiesRequest
                {
                    Type = shopType,
                    LastVisitedAt = paidItemLastViewedJstClientDateTime,
                    FreeItemsLastVisitedAt = new RequestProperty<JstClientDateTime>(freeItemLastViewedJstClientDateTime),
                });

                // An entry enters a list only when its matching order value is present, which
                // satisfies the item constructors' check. An entry with several order values
                // appears in several lists. OrderBy is stable, so SalesOrder values 3, 1, 3 come
                // out as 1, 3, 3, with the two 3s kept in arrival order.
                var salesOrderedItems = res.Commodities.Where(x => x.SalesOrder.HasValue)
                    .Select(x => new ThemeShopSalesOrderedItem(x, baseDirectory))
                    .OrderBy(x => x.Order)
                    .ToArray();

                var releaseOrderedItems = res.Commodities.Where(x => x.ReleaseOrder.HasValue)
                    .Select(x => new ThemeShopReleaseOrderedItem(x, baseDirectory))
                    .OrderBy(x => x.Order)
                    .ToArray();

                var freeItems = res.Commodities.Where(x => x.FreeOrder.HasValue)
                    .Select(x => new ThemeShopFreeItem(x, baseDirectory))
                    .OrderBy(x => x.Order)
                    .ToArray();

                return new ThemeShopItemsBundle(res.ThemeShopId, salesOrderedItems, releaseOrderedItems, freeItems, res.HasNewPaidItems, res.HasNewFreeItems);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Asks for the banner of the given shop using ThemeShopOrder.Rank. On any exception it
        /// returns the shared EmptyThemeShopAdvertisement instance in place of null.
        /// </summary>
        [ItemNotNull]
        public async Task<IThemeShopAdvertisement> GetAdvertisementOrNullAsync(ThemeShopId id, DirectoryPath baseDirectory)
        {
            var commerce = new GarvivikApiClient(GarvivikApplication.Current.UserContext).Commerce;
            try
            {
                var res = await commerce.GetThemeShopBannerAsync(new GetThemeShopBannerRequest
                {
                    ThemeShopId = id,
                    ShopOrder = ThemeShopOrder.Rank,
                });

                return ThemeShopAdvertisement.CreateAdvertisement(res, baseDirectory);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return EmptyThemeShopAdvertisement.Instance;
            }
        }

        /// <summary>
        /// Exact-SKU lookup; ThemeShopDetail uses this overload while it remembers a SKU.
        /// </summary>
        public async Task<ThemeShopItemDetail?> GetDetailOrNullAsync(ThemeCommoditySKUId id, DirectoryPath baseDirectory)
        {
            var commerce = new GarvivikApiClient(GarvivikApplication.Current.UserContext).Commerce;
            try
            {
                var res = await commerce.GetThemeCommodityDetailsBySKUAsync(new GetThemeCommodityDetailsBySKURequest
                {
                    ThemeCommoditySKUId = id,
                });

                return new ThemeShopItemDetail(res, baseDirectory);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Lookup by commodity id alone. ThemeShopDetail stores the ThemeCommoditySKUId of the
        /// returned detail for later reloads.
        /// </summary>
        public async Task<ThemeShopItemDetail?> GetDetailOrNullAsync(ThemeCommodityId id, DirectoryPath baseDirectory)
        {
            var commerce = new GarvivikApiClient(GarvivikApplication.Current.UserContext).Commerce;
            try
            {
                var res = await commerce.GetThemeCommodityDetailsAsync(new GetThemeCommodityDetailsRequest
                {
                    ThemeCommodityId = id,
                });

                return new ThemeShopItemDetail(res, baseDirectory);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }
    }
}
