#nullable enable

using System.Threading.Tasks;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Commerce;

namespace Garvivik.Client.Infrastructures
{
    /// <summary>
    /// Purchase activation for each billing platform, keyed by BillingProductId and mapped onto
    /// in-house commodity IDs.
    /// </summary>
    public interface ICommerceService
    {
        /// <summary>
        /// Start is declared separately from the activation and restore calls.
        /// </summary>
        void Start();

        /// <summary>
        /// 系統ごとの課金システムにおける<see cref="BillingProductId"/>と
        /// 自社の広告解除商品の<see cref="AdRemovalCommodityId"/>を紐づけます。
        /// </summary>
        /// <param name="productId">系統ごとの課金システムにおける商品ID。</param>
        /// <param name="commodityId">自社の広告解除商品ID。</param>
        Task ActivateAdRemovalAsync(
            BillingProductId productId, AdRemovalCommodityId commodityId);

        /// <summary>
        /// 系統ごとの課金システムにおける<see cref="BillingProductId"/>と
        /// 自社のプレミアムプランID<see cref="PlanCommodityId"/>を紐づけます。
        /// </summary>
        /// <param name="productId">系統ごとの課金システムにおける商品ID。</param>
        /// <param name="commodityId">自社のプレミアムプランID。</param>
        Task<PlanStatusResponse[]> ActivatePlanAsync(
            BillingProductId productId, PlanCommodityId commodityId);

        /// <summary>
        /// 系統ごとの課金システムにおける<see cref="BillingProductId"/>と
        /// 自社のテーマ商品ID<see cref="ThemeCommoditySKUId"/>を紐づけます。
        /// </summary>
        /// <param name="productId">系統ごとの課金システムにおける商品ID。</param>
        /// <param name="commoditySKUId">自社のテーマ商品ID。</param>
        Task<ThemeStatusResponse[]> ActivateThemeAsync(
            BillingProductId productId, ThemeCommoditySKUId commoditySKUId);

        /// <summary>
        /// 系統ごとの課金システムにおける<see cref="BillingProductId"/>と
        /// 自社のスタンプセット商品ID<see cref="StampSetCommoditySKUId"/>を紐づけます。
        /// </summary>
        /// <param name="productId">系統ごとの課金システムにおける商品ID。</param>
        /// <param name="commoditySKUId">自社のスタンプセット商品ID。</param>
        Task<StampSetStatusResponse[]> ActivateStampSetAsync(
            BillingProductId productId, StampSetCommoditySKUId commoditySKUId);

        /// <summary>
        /// 無料テーマを購入済みにします。
        /// </summary>
        /// <param name="commoditySKUId">自社のテーマ商品ID。</param>
        Task<ThemeStatusResponse[]> ActivateFreeThemeAsync(
            ThemeCommoditySKUId commoditySKUId);

        /// <summary>
        /// 無料スタンプセットを購入済みにします。
        /// </summary>
        /// <param name="commoditySKUId">自社のスタンプ商品ID。</param>
        Task<StampSetStatusResponse[]> ActivateFreeStampSetAsync(
            StampSetCommoditySKUId commoditySKUId);

        /// <summary>
        /// 購入済み商品の状態を復元します。
        /// </summary>
        /// <param name="reason">
        /// 初期化処理により発生した場合は
        /// <see cref="RestorePurchasesReason.Initialization"/>を指定します。
        /// 明示的な操作により発生した場合は<see cref="RestorePurchasesReason.UserAction"/>を指定します。
        /// </param>
        /// <returns>処理結果。</returns>
        Task<RestorationResponseSet> RestorePurchasesAsync(RestorePurchasesReason reason);

        /// <summary>
        /// 現在の商品情報から購入案内情報の構築を試ます。
        /// </summary>
        /// <param name="apiClient">Webapiクライアント。</param>
        /// <param name="commoditiesResponse">商品情報。</param>
        /// <param name="currentPlansResponse">現在のプレミアムプランの状態。</param>
        /// <param name="billingPlatformsResponse">購入システム情報。</param>
        /// <returns>購入案内情報。</returns>
        Task<GetPlanGuidancePageResponse> GetPlanGuidancePageAsync(
            GarvivikApiClient apiClient,
            GetPlanCommoditiesResponse commoditiesResponse,
            GetCurrentPlansResponse currentPlansResponse,
            GetBillingPlatformsResponse billingPlatformsResponse);
    }
}
#nullable restore
