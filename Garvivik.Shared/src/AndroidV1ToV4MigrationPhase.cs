/*
 * Nine phases numbered 0 to 8 in declaration order, so comparing values orders them; NotStarted is
 * the zero default.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum AndroidV1ToV4MigrationPhase
    {
        NotStarted = 0,

        Started = 1,

        DatabaseFileCopied = 2,

        ContentPackaged = 3,

        Requested = 4,

        CompletedOnServer = 5,

        Received = 6,

        Loggedin = 7,

        Completed = 8,
    }
}
