#nullable enable
using System;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    /// <summary>
    /// Flags for one outbound sync; None keeps the default behaviour.
    /// </summary>
    [Flags]
    public enum OutboundSyncOptions
    {
        None = 0,

        /// <remarks>
        /// 同期中に ScheduleTemplate 同期中にテンポラリ ID が確定するが、
        /// その直前に within:30 などでルーチンが組まれていた場合、
        /// 失敗してしまうため、個別同期時には存在チェックを遅らせるフラグ。
        /// バックグラウンド同期などは送信可能分のみ送るため存在チェックを遅らせない。
        /// </remarks>
        RequireAllScheduleTemplates = 1 << 0,
    }
}
