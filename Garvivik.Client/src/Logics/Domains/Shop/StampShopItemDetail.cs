/*
 * Presents a stamp set sold in the shop, built from the server's commodity details response, and
 * carries out its purchase or free activation. Create checks the local stamp set position table to
 * seed the Downloaded flag. The constructor copies the server status and builds the related items
 * and external links once. PurchaseAndDownloadAsync activates the set through the commerce service
 * when its status allows, feeds the returned statuses into the user context, and brings the stored
 * position to the front. It then marks the item downloaded, refreshes stamp sets and starts the
 * asset download in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Commerce;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Domains.Shop {
    public class StampShopItemDetail : StampShopItemDetailBase {
        private readonly GetStampSetCommodityDetailsResponse _response;
        private readonly ReactiveProperty<StampSetStatus> _status = new ReactiveProperty<StampSetStatus>();
        private readonly ReactiveProperty<ShopItemClientStatus> _itemStatus = new ReactiveProperty<ShopItemClientStatus>();

        private StampShopItemDetail([NotNull] GetStampSetCommodityDetailsResponse response, ShopItemClientStatus itemStatus, DirectoryPath baseDirectory) : base(baseDirectory) {
            _response = response;
            _status.Value = response.Status;
            _itemStatus.Value = itemStatus;
            // Related items get the same base directory, so their images land beside this item's
            // files.
            RelatedItems = response.RelatedItems.Select(x => new StampShopRelatedItem(x, baseDirectory)).ToArray();
            // A null link list from the server becomes an empty array, so ExternalLinks is never
            // null.
            ExternalLinks = response.ExternalLinks != null
                                ? response.ExternalLinks.Select(x => new ShopExternalLinkItem(x)).ToArray()
                                : Array.Empty<ShopExternalLinkItem>();
        }

        /// <summary>
        /// Only a position row that exists and is not hidden marks the item as downloaded; a
        /// missing or hidden row leaves None.
        /// </summary>
        public static StampShopItemDetail Create([NotNull] GetStampSetCommodityDetailsResponse response, DirectoryPath baseDirectory) {
            var itemStatus = ShopItemClientStatus.None;

            using (var positions = DbRepositories.StampSetPosition()) {
                var position = positions.GetPositionOrNull(response.StampSetId);
                if (position != null && !position.Hidden) {
                    itemStatus |= ShopItemClientStatus.Downloaded;
                }
            }

            return new StampShopItemDetail(response, itemStatus, baseDirectory);
        }

        public override StampSetId StampSetId => _response.StampSetId;
        public override IReadOnlyReactiveProperty<StampSetStatus> Status => _status;
        public override string Name => _response.Name;
        public override string Price => _response.Price;
        public override string Description => _response.Description;
        public override string Copyright => _response.Copyright;
        public override int DurationDays => _response.DurationDays;
        public override bool IsNew => _response.IsNew;
        /// <summary>
        /// An item with no billing product id counts as free. PurchaseAndDownloadAsync uses the
        /// same test to choose between paid and free activation.
        /// </summary>
        public override bool IsFreeItem => _response.BillingProductId == null;
        public override string Notification => _response.Notification;
        public override string PlanAppealDescription => _response.PlanAppealDescription;
        public override IReadOnlyReactiveProperty<ShopItemClientStatus> ItemStatus => _itemStatus;
        public override StampId[] StampsContained => _response.StampIds;
        public override StampShopRelatedItem[] RelatedItems { get; }
        public override IReadOnlyList<ShopExternalLinkItem> ExternalLinks { get; }

        public override async Task<FilePath> GetStampImageFileAsync(StampId stampId) {
            var file = BaseDirectory.ChildFile($"Stamp_{Guid.NewGuid():N}.png");
            GarvivikApiClient.IAsset client = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null).Asset;
            GarvivikApplication.Current.Repositories.Master.StampByStampId.Value.TryGetValue(stampId, out var stampMaster);
            // If the stamp is not in the master table, asset version 1 is requested.
            var assetVersion = stampMaster?.AssetVersion ?? 1;

            try {
                var destFile = file.AsDestructive();
                var bytes = await client.GetStampAsync(stampId, assetVersion);
                await destFile.WriteAsync(bytes);
            } catch {
                file.AsDestructive().Delete();
            }

            return file;
        }

        public override Task<FilePath> GetThumbnailImageFileAsync() {
            // Thumbnails are keyed by the commodity id, the same path StampShopRelatedItem builds
            // for its image.
            return GetFileInShopAsync(BaseDirectory.ChildFile($"Item_{Guid.NewGuid():N}.png"), $"stamp/thumbnail/{StampSetCommodityId.UnsafeGetValue(_response.StampSetCommodityId)}.png");
        }

        public override Task<FilePath> GetUsageImageFileAsync() {
            return GetFileInShopAsync(BaseDirectory.ChildFile($"ItemUsage_{Guid.NewGuid():N}.png"), _response.DescriptionImageUri);
        }

        public override async Task<IShopItemPurchaseResult> PurchaseAndDownloadAsync() {
            // Sets not available or expired cannot be bought or fetched.
            if (Status.Value == StampSetStatus.NotAvailable || Status.Value == StampSetStatus.Expired) {
                return ShopItemPurchaseResult.Failure;
            }

            try {
                var commerce = GarvivikApplication.Current.CommerceService;

                // Activation runs only from CanActivate. A set in any other allowed status skips
                // straight to the position update.
                if (Status.Value == StampSetStatus.CanActivate) {
                    StampSetStatusResponse[] statuses;
                    if (_response.BillingProductId != null) {
                        statuses = await commerce.ActivateStampSetAsync(_response.BillingProductId.Value, _response.StampSetCommoditySKUId);
                        // This set's new status is taken from the returned list; if the list has
                        // no entry for it, the current status is kept.
                        _status.Value = statuses.FirstOrDefault(x => x.StampSetId == _response.StampSetId)?.Status ?? Status.Value;
                    } else {
                        statuses = await commerce.ActivateFreeStampSetAsync(_response.StampSetCommoditySKUId);
                        _status.Value = statuses.FirstOrDefault(x => x.StampSetId == _response.StampSetId)?.Status ?? Status.Value;
                    }

                    // The whole status list is pushed into the user context before the refresh, so
                    // every set the server returned gets its new state, not only this one.
                    GarvivikApplication.Current.UserContext.StampSetStatus.UpdateWith(statuses, null);
                    GarvivikApplication.Current.UserContext.StampSetStatus.Refresh();
                }

                var clientDateTime = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                using (var positions = DbRepositories.StampSetPositionWithTransaction()) {
                    var position = positions.GetPositionOrNull(_response.StampSetId);

                    // Unlike the builtin item, any existing row is rewritten, hidden or not:
                    // position 0, visible, current client time. Without a row nothing is written
                    // and the transaction is not completed.
                    if (position != null) {
                        position.Position = 0;
                        position.Hidden = false;
                        position.DownloadedAt = clientDateTime;
                        position.ClientUpdatedAt = clientDateTime;

                        positions.Update(position);
                        positions.CompleteTransaction();
                    }
                }

                // Forcing the notification lets observers react even when the Downloaded flag was
                // already set and the value does not change.
                _itemStatus.SetValueAndForceNotify(_itemStatus.Value | ShopItemClientStatus.Downloaded);

                GarvivikApplication.Current.UserContext.StampSets.Refresh();
                // The asset download runs unawaited, so Success does not depend on it.
                GarvivikApplication.Current.UserContext.StampSets.TryDownloadAssets(_response.StampSetId).Forget();

                return ShopItemPurchaseResult.Success;
            } catch (ClientCommerceException e) {
                Logger.Error(e);
                return ShopItemPurchaseResult.FailureWithReason(e.Message);
            } catch (Exception e) {
                Logger.Error(e);
                return ShopItemPurchaseResult.Failure;
            }
        }
    }
}
