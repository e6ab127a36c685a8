/*
 * Three sort keys numbered 1 to 3, zero left undefined.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum NoteSortType
    {
        UpdatedAt = 1,
        CreatedAt = 2,
        Title = 3,
    }
}
