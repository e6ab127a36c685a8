/*
 * A migration run that reports progress and status as observable properties; Cleanup is marked as
 * used by means the analyzer cannot see.
 */
using JetBrains.Annotations;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Migration.FromV1
{
    public interface IMigrator
    {
        IReadOnlyReactiveProperty<MigrationProgress> Progress { get; }
        IReadOnlyReactiveProperty<MigrationStatus> Status { get; }

        bool RunMigration();

        [UsedImplicitly]
        void Cleanup();
    }
}
