/*
 * Three alert kinds numbered from 0, so AdHoc is the default value.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum GenericAlertType
    {
        ///<summary>その場限り</summary>
        AdHoc = 0,

        ///<summary>共通通知</summary>
        Common = 1,

        ///<summary>トークン経由</summary>
        Token = 2,
    }
}
