/*
 * Flag set whose bits combine; None is zero, meaning no flag set.
 */
#nullable enable
using System;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    [Flags]
    public enum AnomalyRoutineAttributes
    {
        None = 0,
        Cancelled = 1,
        Independent = 2,
    }
}
