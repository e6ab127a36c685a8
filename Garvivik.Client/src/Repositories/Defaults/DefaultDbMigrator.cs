/*
 * Upgrades a Realm database from a stored schema version to version 4 by running each registered
 * step above that version, in ascending order. The migrator holds an old Realm, a new Realm and
 * the last schema version. TryBackup copies the database file into a Backup folder beside it.
 * Execute walks the versions from the stored one plus one through LatestSchemaVersion. The steps
 * shown change objects only in the new Realm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Data;
using Mio;
using Mio.Destructive;
using Nito.AsyncEx;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    public class DefaultDbMigrator
    {
        /// <summary>
        /// This is the loop's upper bound: with a stored version of 1, Execute runs steps 2, 3 and
        /// 4.
        /// </summary>
        private const UInt64 LatestSchemaVersion = 4;

        private readonly Realm _oldRealm;
        private readonly Realm _newRealm;
        private readonly UInt64 _lastSchemaVersion;

        public DefaultDbMigrator(Realm oldRealm, Realm newRealm, UInt64 lastSchemaVersion)
        {
            _oldRealm = oldRealm;
            _newRealm = newRealm;
            _lastSchemaVersion = lastSchemaVersion;
        }

        /// <summary>
        /// Steps are keyed by the version they produce. A version with no entry is skipped, and
        /// step 2 is registered but changes nothing.
        /// </summary>
        private static readonly Dictionary<UInt64, Operation> _operations = new Dictionary<ulong, Operation>
        {
            {
                0x0002,
                (oldRealm, newRealm) =>
                {
                    // No-op
                }
            },
            {
                0x0003,
                (oldRealm, newRealm) =>
                {
                    // The version 3 step sets PromotionEnabled to true on every preference object
                    // in the new Realm.
                    foreach (var userClientPreferenceRealmObjectV1 in newRealm.All<UserClientPreferenceRealmObjectV1>())
                    {
                        userClientPreferenceRealmObjectV1.PromotionEnabled = true;
                    }
                }
            },
            {
                0x0004,
                (oldRealm, newRealm) =>
                {
                    foreach (var userPlanStatusRealmObjectV1 in newRealm.All<UserPlanStatusRealmObjectV1>())
                    {
                        // The version 4 step resets both fields to zero on every plan status
                        // object.
                        userPlanStatusRealmObjectV1.AssignedService = 0;
                        userPlanStatusRealmObjectV1.Attributes = 0;
                    }
                }
            }
        };

        public delegate void Operation(Realm oldRealm, Realm newRealm);

        /// <summary>
        /// Any failure is logged and swallowed, so the caller continues even without a backup.
        /// </summary>
        public void TryBackup(FilePath databasePath)
        {
            try
            {
                var backupDirectoryPath = databasePath.Parent.ChildDirectory("Backup").EnsureCreated().AsDestructive();
                backupDirectoryPath.DeleteEntriesSafely();

                // The name joins the database name, the current UTC ticks and the pre-migration
                // version, so a file named db at version 3 becomes db.<ticks>-ver-3.backup.
                var backupFileName =
                    $"{databasePath.Name}.{DateTimeOffset.UtcNow.Ticks}-ver-{_lastSchemaVersion}.backup";
                var backupDatabasePath = backupDirectoryPath.ChildFile(backupFileName).AsDestructive();

                databasePath.CopyTo(backupDatabasePath);

                Logger.Info("DB バックアップ完了: " + backupDatabasePath.Name);
            }
            catch (Exception e)
            {
                Logger.Error(e, "DB バックアップ失敗; 残念ですがスルーします");
            }
        }

        public void Execute()
        {
            var oldVersion = _lastSchemaVersion;
            Logger.Info($"Realm Schema Update: version {oldVersion} -> {LatestSchemaVersion}");

            // The loop starts just above the stored version, so a stored version of 4 or more runs
            // no step.
            for (UInt64 newVersion = oldVersion + 1; newVersion <= LatestSchemaVersion; newVersion++)
            {
                if (_operations.TryGetValue(newVersion, out var operation))
                {
                    try
                    {
                        Logger.Info($"Realm Migration: for version {oldVersion} -> {newVersion} started.");
                        operation.Invoke(_oldRealm, _newRealm);
                        Logger.Info($"Realm Migration: for version {oldVersion} -> {newVersion} finished.");
                        
                        // Only versions with a registered step advance oldVersion, so after a gap
                        // the log reads, for example, 0 -> 2.
                        oldVersion = newVersion;
                    }
                    catch (Exception e)
                    {
                        Logger.Fatal(e);
                        // Rethrowing reports the failure to the caller and stops any later steps
                        // from running.
                        throw;
                    }
                }
            }
        }
    }
}
