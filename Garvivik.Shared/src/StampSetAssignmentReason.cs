/*
 * Three reason codes numbered 1 to 3; zero matches no reason, so a default value is undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum StampSetAssignmentReason
    {
        ///<summary>購入</summary>
        StampSetCommodityActivated = 1,

        ///<summary>個別</summary>
        AdHoc = 2,

        ///<summary>初期スタンプセット</summary>
        Builtin = 3,
    }
}
