/*
 * Five family kinds numbered 1 to 5; the numbering differs from RoutineFamilyType (Routine is 2
 * here and 1 there), so values do not map across by cast.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum TaskFamilyType
    {
        ///<summary>タスク</summary>
        Normal = 1,

        ///<summary>ルーチンタスク</summary>
        Routine = 2,

        ///<summary>非定型ルーチンタスク</summary>
        Anomaly = 3,

        ///<summary>ルーチンサブタスク</summary>
        RoutineSubtask = 4,

        ///<summary>非定型ルーチンサブタスク</summary>
        AnomalySubtask = 5,
    }
}
