/*
 * Two reason codes numbered 1 and 2, zero left undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum ThemeAssignmentReason
    {
        ///<summary>購入</summary>
        ThemeCommodityActivated = 1,

        ///<summary>個別</summary>
        AdHoc = 2,
    }
}
