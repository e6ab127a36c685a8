/*
 * Flags Finished (1) and Incomplete (2) combine, so 3 covers both; None at zero selects neither.
 */
#nullable enable
using System;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    [Flags]
    public enum TasksVisibility
    {
        None = 0,

        ///<summary>
        ///完了済みと合わせて表示
        ///</summary>
        Finished = 1,

        ///<summary>
        ///未完了と合わせて表示
        ///</summary>
        Incomplete = 2,
    }
}
