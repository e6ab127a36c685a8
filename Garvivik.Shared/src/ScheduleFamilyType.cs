/*
 * Three kinds numbered 1 to 3; Routine is 2 and Anomaly 3 here but 1 and 2 in RoutineFamilyType,
 * so the values do not convert by cast.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum ScheduleFamilyType
    {
        ///<summary>スケジュール</summary>
        Normal = 1,

        ///<summary>ルーチンスケジュール</summary>
        Routine = 2,

        ///<summary>非定型ルーチンスケジュール</summary>
        Anomaly = 3,
    }
}
