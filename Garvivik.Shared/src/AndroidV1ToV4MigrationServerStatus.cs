/*
 * Two server states; InProgress is zero, so it is the default value.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum AndroidV1ToV4MigrationServerStatus
    {
        InProgress = 0,

        Completed = 1,
    }
}
