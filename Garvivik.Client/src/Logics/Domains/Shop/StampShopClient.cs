/*
 * Fetches stamp shop data from the commerce API and turns it into client objects. It returns the
 * storefront listing in two orderings, a banner advertisement, and commodity or built-in set
 * details. Each method builds its own API client from the current user context and sends one
 * request. On any exception it logs the error and returns a fallback instead of throwing: null for
 * most calls, an empty advertisement for the banner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Requests.Commerce;
using Garvivik.Shared.Responses.Commerce;
using Mio;
using StampEntry = Garvivik.Shared.Responses.Commerce.GetStampSetCommoditiesResponse.CommodityEntry;

namespace Garvivik.Client.Logics.Domains.Shop
{
    /// <summary>
    /// Result of one listing fetch: the same response entries arranged once by sales order and once
    /// by release order, plus the shop id and the server's new-item flag.
    /// </summary>
    public class StampShopItemsBundle
    {
        public StampShopId StampShopId { get; }

        public IReadOnlyList<StampShopSalesOrderedItem> SalesOrderedItems { get; }

        public IReadOnlyList<StampShopReleaseOrderedItem> ReleaseOrderedItems { get; }

        public bool HasNewItem { get; }

        public StampShopItemsBundle(StampShopId stampShopId, IReadOnlyList<StampShopSalesOrderedItem> salesOrderedItems,
            IReadOnlyList<StampShopReleaseOrderedItem> releaseOrderedItems, bool hasNewItem)
        {
            StampShopId = stampShopId;
            ReleaseOrderedItems = releaseOrderedItems;
            SalesOrderedItems = salesOrderedItems;
            HasNewItem = hasNewItem;
        }
    }

    public class StampShopClient
    {
        /// <summary>
        /// Returns null when the request or any step of building the bundle throws, including a
        /// stored date that cannot be deserialized.
        /// </summary>
        public async Task<StampShopItemsBundle> GetItemsOrNullAsync(DirectoryPath baseDirectory)
        {
            var c = new GarvivikApiClient(GarvivikApplication.Current.UserContext).Commerce;
            try
            {
                // A missing or empty stored value falls back to JstClientDateTime.MinValue, so a
                // first visit sends MinValue as the last-visited time.
                var lastVisitedAt = GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key
                    .StampShopItemLastViewedAt);
                var shopDate = string.IsNullOrEmpty(lastVisitedAt)
                    ? JstClientDateTime.MinValue
                    : JstClientDateTime.Deserialize(lastVisitedAt);
                var response = await c.GetStampSetCommoditiesAsync(new GetStampSetCommoditiesRequest
                {
                    Type = StampShopType.Default,
                    LastVisitedAt = shopDate,
                });
                // An entry goes into each list whose order value is non-null, so one commodity can
                // appear in both lists or in neither. The null filter must run first because the
                // item constructors throw on a null order. Sorting is ascending: sales orders 3,
                // null, 1 give items ordered 1 then 3.
                var salesOrderEntries = response.Commodities.Where(x =>
                    x.SalesOrder != null).Select(x => new StampShopSalesOrderedItem(x, baseDirectory)).OrderBy(x =>
                    x.SalesOrder).ToArray();
                var releaseOrderEntries = response.Commodities.Where(x =>
                    x.ReleaseOrder != null).Select(x => new StampShopReleaseOrderedItem(x, baseDirectory)).OrderBy(x =>
                    x.ReleaseOrder).ToArray();
                return new StampShopItemsBundle(response.StampShopId, salesOrderEntries, releaseOrderEntries,
                    response.HasNewItem);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// The catch path returns the shared empty instance rather than null, so a failed banner
        /// request still gives the caller an object.
        /// </summary>
        [ItemNotNull]
        public async Task<IStampShopAdvertisement> GetAdvertisementOrNullAsync(StampShopId id, DirectoryPath baseDirectory)
        {
            var c = new GarvivikApiClient(GarvivikApplication.Current.UserContext).Commerce;
            try
            {
                var response = await c.GetStampShopBannerAsync(new GetStampShopBannerRequest()
                {
                    StampShopId = id,
                    ShopOrder = StampShopOrder.Rank
                });
                return StampShopAdvertisement.CreateAdvertisement(response, baseDirectory);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return EmptyStampShopAdvertisement.Instance;
            }
        }

        /// <summary>
        /// Looks up details by a specific SKU; the overload below looks up by commodity id, and
        /// both responses carry the SKU id that StampShopDetail keeps.
        /// </summary>
        public async Task<GetStampSetCommodityDetailsResponse> GetDetailOrNullAsync(StampSetCommoditySKUId id)
        {
            var c = new GarvivikApiClient(GarvivikApplication.Current.UserContext).Commerce;
            try
            {
                return await c.GetStampSetCommodityDetailsBySKUAsync(new GetStampSetCommodityDetailsBySKURequest
                {
                    StampSetCommoditySKUId = id,
                });
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        public async Task<GetStampSetCommodityDetailsResponse> GetDetailOrNullAsync(StampSetCommodityId id)
        {
            var c = new GarvivikApiClient(GarvivikApplication.Current.UserContext).Commerce;
            try
            {
                return await c.GetStampSetCommodityDetailsAsync(new GetStampSetCommodityDetailsRequest
                {
                    StampSetCommodityId = id,
                });
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Built-in sets use a separate endpoint keyed by stamp set id, with their own response
        /// type; null on failure.
        /// </summary>
        public async Task<GetBuiltinStampSetDetailsResponse> GetBuiltinDetailOrNullAsync(StampSetId id)
        {
            var c = new GarvivikApiClient(GarvivikApplication.Current.UserContext).Commerce;
            try
            {
                return await c.GetBuiltinStampSetDetailsAsync(new GetBuiltinStampSetDetailsRequest
                {
                    StampSetId = id,
                });
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }
    }
}
