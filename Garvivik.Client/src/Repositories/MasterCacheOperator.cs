/*
 * Loads master data from an injected cache on a background thread and saves it back.
 * BeginPreloadCache starts a load early and keeps the task, and LoadCacheOrNullAsync awaits that
 * task or starts a fresh load if none is kept. ClearCachedTask drops the kept task so that the
 * next load reads the cache again. A load that throws deletes the cache and yields null instead of
 * failing.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared.Responses;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    ///   マスタキャッシュを管理し、整形データを遅延提供するクラス
    /// </summary>
    public class MasterCacheOperator
    {
        private readonly IMasterCache _masterCache;

        /// <summary>
        /// Holds the preload task until ClearCachedTask runs; a finished Task keeps its result, so
        /// every await returns the same response without reading the cache again.
        /// </summary>
        private Task<MasterDataResponse> _loadCacheTask;

        public MasterCacheOperator(IMasterCache masterCache)
        {
            _masterCache = masterCache;
        }

        public void BeginPreloadCache()
        {
            _loadCacheTask = LoadCacheOrNullCoreAsync();
        }

        public async Task<MasterDataResponse> LoadCacheOrNullAsync()
        {
            return await (_loadCacheTask ?? LoadCacheOrNullCoreAsync()).ConfigureAwait(false);
        }

        public async Task<ByteSize> SaveCacheAsync([NotNull] MasterDataResponse master)
        {
            await _masterCache.SaveCacheAsync(master);
            return _masterCache.GetSize();
        }

        public void ClearCachedTask()
        {
            _loadCacheTask = null;
        }

        private Task<MasterDataResponse> LoadCacheOrNullCoreAsync()
        {
            return Task.Run(async () =>
            {
                try
                {
                    return await _masterCache.LoadCacheOrNullAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // NOTE: ここでの失敗は無視して良いし、次回起動以降回復しないため、外側で壊さない
                    Logger.Warn("マスタのデシリアライズに失敗; キャッシュ破棄します: " + ex);
                    _masterCache.DeleteCache();
                    return null;
                }
            });
        }
    }
}
