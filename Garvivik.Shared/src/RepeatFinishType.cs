#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    /// <summary>
    /// Values start at 1; Count and Date select which finish setting is read.
    /// </summary>
    public enum RepeatFinishType
    {
        /// <summary>
        /// 回数が無制限
        /// </summary>
        Unlimited = 1,

        /// <summary>
        /// 回数が指定されている
        /// </summary>
        Count = 2,

        /// <summary>
        /// 終了日が指定されている
        /// </summary>
        Date = 3,
    }
}
