#nullable enable
using System;

namespace Garvivik.Shared
{
    /// <summary>
    /// Flags of one user client's settings.
    /// </summary>
    [Flags]
    public enum UserClientPreferenceAttributes
    {
        None = 0,

        /// <summary>
        /// マイナンバー注意喚起フラグ
        /// </summary>
        MyNumberNotified = 0x00000001,

        /// <summary>
        /// 端末のフラット表示適用フラグ2019-01-09
        /// </summary>
        FlatDesign20190109Applied = 0x00000002,
    }
}
