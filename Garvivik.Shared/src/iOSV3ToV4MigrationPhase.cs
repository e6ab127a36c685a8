/*
 * Ten phases numbered 0 to 9; the extra DatabaseMigrated step shifts every value from 3 on
 * relative to the Android phase enum.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum iOSV3ToV4MigrationPhase
    {
        NotStarted = 0,

        Started = 1,

        DatabaseFileCopied = 2,

        DatabaseMigrated = 3,

        ContentPackaged = 4,

        Requested = 5,

        CompletedOnServer = 6,

        Received = 7,

        Loggedin = 8,

        Completed = 9,
    }
}
