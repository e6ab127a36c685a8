/*
 * Two flags, MultiScheduleParent (1) and MultiScheduleChild (2), in separate bits; None is zero
 * and carries neither.
 */
#nullable enable
using System;

namespace Garvivik.Shared
{
    [Flags]
    public enum TaskAttributes
    {
        None = 0,

        /// <summary>
        /// 親タスクである（タスクが複数設定である）
        /// </summary>
        MultiScheduleParent = 1,

        /// <summary>
        /// 子タスクである（タスクが複数設定である）
        /// </summary>
        MultiScheduleChild = 2,
    }
}
