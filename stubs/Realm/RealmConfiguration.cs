// Stand-in for the configuration and migration types of the Realm .NET library (not served here):
// where the store file lives, its schema version and the callback run when an older file is opened.
using System;
using System.IO;

namespace Realms
{
    public abstract class RealmConfigurationBase
    {
        protected RealmConfigurationBase(string databasePath)
        {
            if (string.IsNullOrEmpty(databasePath)) throw new ArgumentException("A database path is required.", nameof(databasePath));
            DatabasePath = Path.GetFullPath(databasePath);
        }

        /// <summary>Full path of the store file.</summary>
        public string DatabasePath { get; }

        /// <summary>Version written into a new or migrated file.</summary>
        public ulong SchemaVersion { get; set; }
    }

    /// <summary>Called once, inside the opening write, when the file's version is below SchemaVersion.</summary>
    public delegate void MigrationCallbackDelegate(Migration migration, ulong oldSchemaVersion);

    public class RealmConfiguration : RealmConfigurationBase
    {
        public RealmConfiguration(string optionalPath) : base(optionalPath)
        {
        }

        public MigrationCallbackDelegate MigrationCallback { get; set; }
    }

    /// <summary>
    /// The two views a migration callback gets: OldRealm reads the file as it was, NewRealm is the
    /// store being migrated (already in a write transaction).
    /// </summary>
    public class Migration
    {
        internal Migration(Realm oldRealm, Realm newRealm)
        {
            OldRealm = oldRealm;
            NewRealm = newRealm;
        }

        public Realm OldRealm { get; }
        public Realm NewRealm { get; }
    }
}
