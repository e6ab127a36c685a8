/*
 * Presents a stamp set that ships with the app as a shop item. Price, duration and related data
 * are fixed, while name, description, stamps and images come from the server's builtin stamp set
 * details response. Create reads the local stamp set position table once to decide whether the
 * item starts as downloaded. PurchaseAndDownloadAsync later sets that same flag after unhiding the
 * stored position. Image getters download into uniquely named files under the base directory
 * passed in at creation.
 */
using System;
using System.Collections.Generic;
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
    public class BuiltinStampShopItemDetail : StampShopItemDetailBase {
        private readonly GetBuiltinStampSetDetailsResponse _response;

        /// <summary>
        /// Status starts as Activated and is never reassigned here. Only the read-only interface is
        /// exposed, so outside code cannot change it either.
        /// </summary>
        public override IReadOnlyReactiveProperty<StampSetStatus> Status { get; } = new ReactiveProperty<StampSetStatus>(StampSetStatus.Activated);
        private readonly ReactiveProperty<ShopItemClientStatus> _itemStatus = new ReactiveProperty<ShopItemClientStatus>();

        private BuiltinStampShopItemDetail([NotNull] GetBuiltinStampSetDetailsResponse response, ShopItemClientStatus itemStatus, DirectoryPath baseDirectory) : base(baseDirectory) {
            _response = response;
            _itemStatus.Value = itemStatus;
        }

        /// <summary>
        /// The constructor is private, so instances come only from here. The item counts as
        /// downloaded only when a position row exists and is not hidden; a missing row or a row
        /// with Hidden true both leave the status None.
        /// </summary>
        public static BuiltinStampShopItemDetail Create([NotNull] GetBuiltinStampSetDetailsResponse response, DirectoryPath baseDirectory) {
            var itemStatus = ShopItemClientStatus.None;

            // The repository is opened for this single lookup and disposed right after it.
            using (var positions = DbRepositories.StampSetPosition()) {
                var position = positions.GetPositionOrNull(response.StampSetId);
                if (position != null && !position.Hidden) {
                    itemStatus |= ShopItemClientStatus.Downloaded;
                }
            }

            return new BuiltinStampShopItemDetail(response, itemStatus, baseDirectory);
        }

        public override StampSetId StampSetId => _response.StampSetId;
        public override string Name => _response.Name;
        /// <summary>
        /// A fixed literal label; together with IsFreeItem true and DurationDays 0 it presents the
        /// set as free with no duration.
        /// </summary>
        public override string Price => "無料";
        public override string Description => _response.Description;
        public override string Copyright => _response.Copyright;
        public override int DurationDays => 0;
        public override bool IsNew => false;

        public override bool IsFreeItem => true;

        public override string Notification => null;

        public override string PlanAppealDescription => null;

        public override IReadOnlyReactiveProperty<ShopItemClientStatus> ItemStatus => _itemStatus;

        public override StampId[] StampsContained => _response.StampIds;

        public override StampShopRelatedItem[] RelatedItems => Array.Empty<StampShopRelatedItem>();

        public override IReadOnlyList<ShopExternalLinkItem> ExternalLinks => Array.Empty<ShopExternalLinkItem>();

        public override async Task<FilePath> GetStampImageFileAsync(StampId stampId) {
            // The N format gives 32 hex digits without hyphens, so each call writes a fresh file
            // and parallel requests for the same stamp do not collide.
            var file = BaseDirectory.ChildFile($"Stamp_{Guid.NewGuid():N}.png");
            GarvivikApiClient.IAsset client = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null).Asset;
            GarvivikApplication.Current.Repositories.Master.StampByStampId.Value.TryGetValue(stampId, out var stampMaster);
            // When the stamp is missing from the master table, stampMaster stays null and asset
            // version 1 is requested.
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
            // Builtin thumbnails sit under a builtin subfolder keyed by the stamp set id, unlike
            // sold sets, which are keyed by commodity id.
            return GetFileInShopAsync(BaseDirectory.ChildFile($"Item_{Guid.NewGuid():N}.png"), $"stamp/thumbnail/builtin/{StampSetId.UnsafeGetValue(_response.StampSetId)}.png");
        }

        public override Task<FilePath> GetUsageImageFileAsync() {
            return GetFileInShopAsync(BaseDirectory.ChildFile($"ItemUsage_{Guid.NewGuid():N}.png"), _response.DescriptionImageUri);
        }

        public override async Task<IShopItemPurchaseResult> PurchaseAndDownloadAsync() {
            if (Status.Value == StampSetStatus.NotAvailable || Status.Value == StampSetStatus.Expired) {
                return ShopItemPurchaseResult.Failure;
            }

            try {
                // An item already flagged as downloaded skips the database write and goes straight
                // to the refresh.
                if (!ItemStatus.Value.HasFlag(ShopItemClientStatus.Downloaded)) {
                    var clientDateTime = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                    using (var positions = DbRepositories.StampSetPositionWithTransaction()) {
                        var position = positions.GetPositionOrNull(_response.StampSetId);

                        // Only a hidden row is rewritten: it moves to position 0, becomes visible
                        // and gets the current client time on both timestamps. A missing or
                        // visible row is left alone. The transaction is completed only after an
                        // update, so nothing is committed otherwise.
                        if (position != null && position.Hidden) {
                            position.Position = 0;
                            position.Hidden = false;
                            position.DownloadedAt = clientDateTime;
                            position.ClientUpdatedAt = clientDateTime;

                            positions.Update(position);
                            positions.CompleteTransaction();
                        }
                    }

                    // The flag is set even when no row was found, so the item shows as downloaded
                    // from this point on.
                    _itemStatus.Value |= ShopItemClientStatus.Downloaded;
                }

                GarvivikApplication.Current.UserContext.StampSets.Refresh();
                // The asset download is started without waiting, and its outcome does not affect
                // the Success returned below.
                GarvivikApplication.Current.UserContext.StampSets.TryDownloadAssets(_response.StampSetId).Forget();

                return ShopItemPurchaseResult.Success;
            } catch (Exception e) {
                Logger.Error(e);
                return ShopItemPurchaseResult.Failure;
            }
        }
    }
}
