/*
 * Drives the screen that runs data migration from the first version. The saved state is only the
 * IMigratorProvider. Preparing calls it to get a migrator and, when that migrator's status is
 * Initial, starts migration at once. Progress and Status expose the migrator's reactive properties
 * and throw if read before preparation.
 */
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Migration.FromV1;
using Garvivik.Client.Reactive;
using System.Threading.Tasks;
using MessagePack;
using Garvivik.Client.Droid.Diagnostics;

namespace Garvivik.Client.Droid.ViewModels
{
    public class DataMigrationViewModel : MessagePackViewModelBase<DataMigrationViewModel.IMigratorProvider>
    {
        private IMigratorProvider? _migratorProvider;
        private IMigrator? _migrator;

        public IReadOnlyReactiveProperty<MigrationProgress>? Progress => _migrator!.Progress;

        public IReadOnlyReactiveProperty<MigrationStatus>? Status => _migrator!.Status;

        public bool IsDetectMultipleMigration { get; private set; }

        public DataMigrationViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        protected override IMigratorProvider GetSerializableData()
            => _migratorProvider ?? throw GetSaveStateBeforePreparedException();

        public Task InitializeAsync(IMigratorProvider migratorProvider)
            => PrepareAsync(migratorProvider);

        protected override Task PrepareCoreAsync(IMigratorProvider data)
        {
            _migratorProvider = data;
            _migrator = data.CreateMigrator();
            if (_migrator.Status.Value is MigrationStatus.Initial) {
                // RunMigration returning false marks a detected multiple migration. A restored
                // view model whose migrator has left Initial skips this step and keeps the flag
                // false.
                IsDetectMultipleMigration = !_migrator.RunMigration();
            }
            return Task.CompletedTask;
        }

        public void RunMigration()
        {
            _migrator!.RunMigration();
        }

        public void Cleanup()
        {
            _migrator?.Cleanup();
        }

        /// <summary>
        /// Union key 4 lets MessagePack record which provider type was saved.
        /// </summary>
        [Union(4, typeof(IMigratorProvider.FromV1))]
        public interface IMigratorProvider
        {
            IMigrator CreateMigrator();

            [MessagePackObject]
            public class FromV1 : IMigratorProvider
            {
                /// <summary>
                /// Returns the application-wide migrator, so a restored provider reconnects to the
                /// same migration instance.
                /// </summary>
                public IMigrator CreateMigrator() => PlatformGarvivikApplication.Current.Migrator;
            }
        }
    }
}
