/*
 * Wraps one related stamp set listed on a shop item's page and downloads its thumbnail into a
 * uniquely named file under the shared base directory.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Commerce;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Domains.Shop {
    public class StampShopRelatedItem {
        private readonly StampShopRelatedItemResponse _response;
        private readonly DirectoryPath _baseDirectory;

        public StampShopRelatedItem(StampShopRelatedItemResponse response, DirectoryPath baseDirectory) {
            _response = response;
            _baseDirectory = baseDirectory;
        }

        public StampSetCommodityId StampSetCommodityId => _response.StampSetCommodityId;
        public StampSetCommoditySKUId StampSetCommoditySKUId => _response.StampSetCommoditySKUId;
        public string Name => _response.Name;

        public async Task<FilePath> GetImageFileAsync() {
            var file = _baseDirectory.ChildFile($"Item_{Guid.NewGuid():N}.png");
            // This is the same thumbnail path StampShopItemDetail builds for the same commodity
            // id.
            var path = $"stamp/thumbnail/{StampSetCommodityId.UnsafeGetValue(_response.StampSetCommodityId)}.png";

            try {
                // The cast to IProfilerSession selects the constructor overload that takes a
                // profiler session, so this client is not built from the user context.
                var client = new GarvivikApiClient((IProfilerSession)null);
                var destFile = file.AsDestructive();
                var bytes = await client.Asset.GetInShopAsync(path);
                await destFile.WriteAsync(bytes);
            } catch {
                file.AsDestructive().Delete();
            }

            return file;
        }
    }
}
