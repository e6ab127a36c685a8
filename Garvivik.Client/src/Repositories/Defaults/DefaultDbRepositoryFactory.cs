/*
 * Creates repositories on request by interface type, giving each one the Realm configuration built
 * from the current settings. The constructor and SetRepositorySettings follow the same steps:
 * store the settings, rebuild the configuration, then invoke the optional callback. Repositories
 * created after a settings change open the database with the new path and schema version. Those
 * created earlier keep the configuration object they were handed. When Realm opens a file with an
 * older schema version, the configuration's migration callback attempts a backup and then runs the
 * migrator.
 */
using System;
using System.Collections.Generic;
using Garvivik.Client.Repositories;
using Mio.Destructive;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// Carries the configuration into each repository constructor. A fresh copy is made for every
    /// creation call, holding whatever configuration the factory had at that moment.
    /// </summary>
    internal struct DefaultDbRepositoryConstructionArgs
    {
        public RealmConfigurationBase RealmConfig { get; }

        public DefaultDbRepositoryConstructionArgs(RealmConfigurationBase realmConfig)
        {
            RealmConfig = realmConfig;
        }
    }

    public class DefaultDbRepositoryFactory
    {
        /// <summary>
        /// Maps each requested interface to a constructor of its default implementation. Lookup is
        /// by exact Type, so an unregistered type, a concrete class or a related interface finds no
        /// entry and makes CreateDbRepository throw.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, Func<DefaultDbRepositoryConstructionArgs, IDbRepository>> _factories =
            new Dictionary<Type, Func<DefaultDbRepositoryConstructionArgs, IDbRepository>>
            {
                [typeof(IAccountCreationRepository)] = x => new DefaultAccountCreationRepository(x),
                [typeof(IAccountDetailRepository)] = x => new DefaultAccountDetailRepository(x),
                [typeof(IAdRemovalRepository)] = x => new DefaultAdRemovalRepository(x),
                [typeof(IAttachmentFileRepository)] = x => new DefaultAttachmentFileRepository(x),
                [typeof(ICalendarBandDesignSelectionRepository)] = x => new DefaultCalendarBandDesignSelectionRepository(x),
                [typeof(ICalendarDiaryRepository)] = x => new DefaultCalendarDiaryRepository(x),
                [typeof(ICalendarExternalScheduleRepository)] = x => new DefaultCalendarExternalScheduleRepository(x),
                [typeof(ICalendarItemCommonRepository)] = x => new DefaultCalendarItemCommonRepository(x),
                [typeof(ICalendarItemCreationDefaultsRepository)] = x => new DefaultCalendarItemCreationDefaultsRepository(x),
                [typeof(ICalendarRepository)] = x => new DefaultCalendarRepository(x),
                [typeof(ICalendarRoutineRepository)] = x => new DefaultCalendarRoutineRepository(x),
                [typeof(ICalendarScheduleRepository)] = x => new DefaultCalendarScheduleRepository(x),
                [typeof(ICalendarStandaloneStampRepository)] = x => new DefaultCalendarStandaloneStampRepository(x),
                [typeof(ICalendarTaskRepository)] = x => new DefaultCalendarTaskRepository(x),
                [typeof(IColorSelectionRepository)] = x => new DefaultColorSelectionRepository(x),
                [typeof(IDailyReminderSelectionRepository)] = x => new DefaultDailyReminderSelectionRepository(x),
                [typeof(IDebugRepository)] = x => new DefaultDebugRepository(x),
                [typeof(IDiaryDetailRepository)] = x => new DefaultDiaryDetailRepository(x),
                [typeof(IDiaryEditRepository)] = x => new DefaultDiaryEditRepository(x),
                [typeof(IDiaryListRepository)] = x => new DefaultDiaryListRepository(x),
                [typeof(IDiarySearchRepository)] = x => new DefaultDiarySearchRepository(x),
                [typeof(IExternalCalendarRepository)] = x => new DefaultExternalCalendarRepository(x),
                [typeof(IFromV1MigratorRepository)] = x => new DefaultFromV1MigratorRepository(x),
                [typeof(IFromV3MigratorRepository)] = x => new DefaultFromV3MigratorRepository(x),
                [typeof(IInboundSyncRepository)] = x => new DefaultInboundSyncRepository(x),
                [typeof(IIssuanceRepository)] = x => new DefaultIssuanceRepository(x),
                [typeof(ILabelEditRepository)] = x => new DefaultLabelEditRepository(x),
                [typeof(ILabelSelectionRepository)] = x => new DefaultLabelSelectionRepository(x),
                [typeof(INotebookEditRepository)] = x => new DefaultNotebookEditRepository(x),
                [typeof(INotebookListRepository)] = x => new DefaultNotebookListRepository(x),
                [typeof(INotebookSelectionRepository)] = x => new DefaultNotebookSelectionRepository(x),
                [typeof(INoteDetailRepository)] = x => new DefaultNoteDetailRepository(x),
                [typeof(INoteEditRepository)] = x => new DefaultNoteEditRepository(x),
                [typeof(INoteListRepository)] = x => new DefaultNoteListRepository(x),
                [typeof(INoteSearchRepository)] = x => new DefaultNoteSearchRepository(x),
                [typeof(IOutboundSyncRepository)] = x => new DefaultOutboundSyncRepository(x),
                [typeof(IPasscodeRepository)] = x => new DefaultPasscodeRepository(x),
                [typeof(IProjectEditRepository)] = x => new DefaultProjectEditRepository(x),
                [typeof(IProjectListRepository)] = x => new DefaultProjectListRepository(x),
                [typeof(IProjectSelectionRepository)] = x => new DefaultProjectSelectionRepository(x),
                [typeof(IReminderRepository)] = x => new DefaultReminderRepository(x),
                [typeof(IReminderSettingsRepository)] = x => new DefaultReminderSettingsRepository(x),
                [typeof(IRescueFullSynchronizedUserRepository)] = x => new DefaultRescueFullSynchronizedUserRepository(x),
                [typeof(IScheduleHistoryRepository)] = x => new DefaultScheduleHistoryRepository(x),
                [typeof(IScheduleTemplateEditRepository)] = x => new DefaultScheduleTemplateEditRepository(x),
                [typeof(IScheduleTemplateManagementRepository)] = x => new DefaultScheduleTemplateManagementRepository(x),
                [typeof(IScheduleTemplateRepository)] = x => new DefaultScheduleTemplateRepository(x),
                [typeof(ISettingsRepository)] = x => new DefaultSettingsRepository(x),
                [typeof(IStampSetPositionRepository)] = x => new DefaultStampSetPositionRepository(x),
                [typeof(IStarredListEditRepository)] = x => new DefaultStarredListEditRepository(x),
                [typeof(ITaskListRepository)] = x => new DefaultTaskListRepository(x),
                [typeof(IUserClientWidgetCountMetricsRepository)] = x => new DefaultUserClientWidgetCountMetricsRepository(x),
                [typeof(IUserContextRepository)] = x => new DefaultUserContextRepository(x),
                [typeof(IUserRepository)] = x => new DefaultUserRepository(x),
            };

        /// <summary>
        /// Last settings applied; always replaced together with the configuration.
        /// </summary>
        public DefaultDbRepositorySettings RepositorySettings { get; private set; }

        /// <summary>
        /// Shared by every repository created until the settings change again.
        /// </summary>
        private RealmConfiguration _realmConfig;

        /// <summary>
        /// Delegates to SetRepositorySettings, so the callback already fires during construction.
        /// </summary>
        public DefaultDbRepositoryFactory(DefaultDbRepositorySettings settings, Action onRepositorySettingsUpdated)
        {
            SetRepositorySettings(settings, onRepositorySettingsUpdated);
        }

        /// <summary>
        /// Each call runs the registered lambda, so repeated requests for one type return distinct
        /// instances that share the same configuration object.
        /// </summary>
        public IDbRepository CreateDbRepository(Type repositoryType)
        {
            // An unregistered type yields null from the lookup, which turns into an
            // InvalidOperationException naming that type.
            return (_factories.GetValueOrDefault(repositoryType)
                ?? throw new InvalidOperationException($"{repositoryType.Name} は { nameof(DefaultDbRepositoryFactory)} に登録されていません。"))
                .Invoke(new DefaultDbRepositoryConstructionArgs(_realmConfig));
        }

        /// <summary>
        /// The configuration is rebuilt before the callback runs, so code in the callback that
        /// creates repositories already gets the new settings.
        /// </summary>
        public void SetRepositorySettings(DefaultDbRepositorySettings settings, Action onRepositorySettingsUpdated)
        {
            RepositorySettings = settings;
            _realmConfig = CreateRealmConfig(settings);
            onRepositorySettingsUpdated?.Invoke();
        }

        private static RealmConfiguration CreateRealmConfig(DefaultDbRepositorySettings settings)
        {
            // Realm opens the database file at the full path string taken from the settings.
            var realmConfig = new RealmConfiguration(settings.DatabasePath.AsDestructive().FullName);
            // With default settings this is 4; a file stored under a lower version triggers the
            // migration callback on open.
            realmConfig.SchemaVersion = settings.SchemaVersion;
            // The lambda captures settings, so the backup is taken of the same database path this
            // configuration opens.
            realmConfig.MigrationCallback = (migration, lastVersion) =>
            {
                // lastVersion is the schema version the file had before this open, giving the
                // migrator its starting point.
                var migrator = new DefaultDbMigrator(migration.OldRealm, migration.NewRealm, lastVersion);
                // The backup is attempted before Execute runs the migration steps.
                migrator.TryBackup(settings.DatabasePath);
                migrator.Execute();
            };
            return realmConfig;
        }
    }
}
