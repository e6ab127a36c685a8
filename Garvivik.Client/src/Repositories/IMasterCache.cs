using Garvivik.Client.Infrastructures;
using Garvivik.Shared.Responses;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// マスタAPIのキャッシュ用リポジトリーのインターフェース。
    /// </summary>
    public interface IMasterCache
    {
        /// <summary>
        /// キャッシュを読む。
        /// </summary>
        /// <returns>キャッシュされた値。なければnull。</returns>
        Task<MasterDataResponse> LoadCacheOrNullAsync();

        /// <summary>
        /// キャッシュを書く。
        /// </summary>
        /// <param name="master">マスタAPIのレスポンス値。</param>
        Task SaveCacheAsync([NotNull] MasterDataResponse master);

        /// <summary>
        /// キャッシュのサイズを取得する。
        /// </summary>
        ByteSize GetSize();

        /// <summary>
        /// キャッシュを削除する。
        /// </summary>
        void DeleteCache();
    }
}
