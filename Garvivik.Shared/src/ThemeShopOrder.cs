/*
 * Three orderings numbered 1 to 3, zero left undefined.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum ThemeShopOrder
    {
        Rank = 1,
        New = 2,
        Free = 3,
    }
}
