/*
 * Holds the database file location and schema version for the repository factory. A bare file name
 * is resolved through the app directories, and defaults are filled in when arguments are omitted.
 */
using System;
using Garvivik.Client.Infrastructures;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// <see cref="DefaultDbRepositoryFactory"/> に渡す初期化引数。
    /// </summary>
    public class DefaultDbRepositorySettings
    {
        /// <summary>
        /// データベースファイルのパス。
        /// </summary>
        public FilePath DatabasePath { get; }

        /// <summary>
        /// データベースファイルのスキーマバージョン。
        /// </summary>
        public ulong SchemaVersion { get; }

        /// <summary>
        /// インスタンスを初期化する。
        /// </summary>
        public DefaultDbRepositorySettings(GarvivikDirectories garvivikDirectories, string databasePath = null, ulong? schemaVersion = null)
        {
            if (databasePath != null)
            {
                // Only a bare file name is accepted: any forward or back slash throws
                // ArgumentException, so the caller cannot supply its own directory part.
                if (databasePath.Contains("/") || databasePath.Contains("\\")) throw new ArgumentException(nameof(databasePath));
            }
            // A null name falls back to garvivik.realm before being resolved by GetDatabase.
            this.DatabasePath = garvivikDirectories.GetDatabase(databasePath ?? "garvivik.realm");
            // A null version gives 4, the schema version passed to Realm by default.
            this.SchemaVersion = schemaVersion ?? 4;
        }
    }
}
