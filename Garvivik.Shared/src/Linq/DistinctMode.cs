/*
 * Two modes numbered from 0; TakeFirst is the default.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared.Linq
{
    public enum DistinctMode
    {
        TakeFirst,
        TakeLast
    }
}
