/*
 * Defines two reason codes numbered 1 and 2, so zero matches neither.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum AdRemovalAssignmentReason
    {
        ///<summary>広告非表示アイテム購入</summary>
        RemoveAdCommodityPurchased = 1,

        ///<summary>個別</summary>
        AdHocAssigned = 2,
    }
}
