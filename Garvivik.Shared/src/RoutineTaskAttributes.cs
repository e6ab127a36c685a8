/*
 * A flag set with one defined bit, Completed (bit 0); None is zero.
 */
#nullable enable
using System;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    [Flags]
    public enum RoutineTaskAttributes
    {
        None = 0,

        ///<summary>
        ///完了済み
        ///</summary>
        Completed = 1 << 0,
    }
}
