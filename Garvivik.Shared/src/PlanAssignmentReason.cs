/*
 * Five reason codes numbered 1 to 5 with no gap; zero matches no reason, so a default value is
 * undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum PlanAssignmentReason
    {
        ///<summary>アイテム商品購入</summary>
        PlanCommodityPurchased = 1,

        ///<summary>特別扱いクライアント</summary>
        SpecialClientActivated = 2,

        ///<summary>個別</summary>
        AdHoc = 3,

        ///<summary>プレミアムプラン（スマートパス）</summary>
        ExternalServiceActivated = 4,

        ///<summary>スマートパスの期限切れ</summary>
        SmartPassExpiration = 5,
    }
}
