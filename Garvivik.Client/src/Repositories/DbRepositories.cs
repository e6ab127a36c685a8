/*
 * Static factory that hands out database repositories by interface type. Every public method
 * forwards to CreateDbRepository, which asks the repository factory on GarvivikApplication.Current
 * for an implementation of the requested interface; the WithTransaction variants also switch the
 * instance into transaction mode before returning it. Some repositories are offered only in plain
 * form, some only in transactional form, and the rest in both. GarvivikStampSetCollection shows
 * the usage pattern: a using block around the instance, EnableTransaction before writes and
 * CompleteTransaction after them. CS0618, the obsolete-member warning, stays off for the whole
 * class and is restored after it.
 */
#pragma warning disable 618 // 置換対象のメソッドで置換対象のクラスを戻り値としているため

namespace Garvivik.Client.Repositories
{
    public static class DbRepositories
    {
        /// <summary>
        /// Plain instance with no transaction enabled; the caller can still call EnableTransaction
        /// later on the same object.
        /// </summary>
        public static IAttachmentFileRepository AttachmentFile()
            => CreateDbRepository<IAttachmentFileRepository>();

        /// <summary>
        /// Same interface as AttachmentFile, but already in transaction mode when returned.
        /// </summary>
        public static IAttachmentFileRepository AttachmentFileWithTransaction()
            => CreateDbRepositoryWithTransaction<IAttachmentFileRepository>();

        /// <summary>
        /// Calendar repositories from here through CalendarTask come in both forms, except the
        /// external schedule one just above this.
        /// </summary>
        public static ICalendarDiaryRepository CalendarDiary()
            => CreateDbRepository<ICalendarDiaryRepository>();

        public static ICalendarDiaryRepository CalendarDiaryWithTransaction()
            => CreateDbRepositoryWithTransaction<ICalendarDiaryRepository>();

        /// <summary>
        /// Only a transactional accessor exists for the external schedule repository; there is no
        /// plain counterpart in this class.
        /// </summary>
        public static ICalendarExternalScheduleRepository CalendarExternalScheduleWithTransaction()
            => CreateDbRepositoryWithTransaction<ICalendarExternalScheduleRepository>();

        public static ICalendarRepository Calendar()
            => CreateDbRepository<ICalendarRepository>();

        public static ICalendarRepository CalendarWithTransaction()
            => CreateDbRepositoryWithTransaction<ICalendarRepository>();

        public static ICalendarRoutineRepository CalendarRoutine()
            => CreateDbRepository<ICalendarRoutineRepository>();

        public static ICalendarRoutineRepository CalendarRoutineWithTransaction()
            => CreateDbRepositoryWithTransaction<ICalendarRoutineRepository>();

        public static ICalendarScheduleRepository CalendarSchedule()
            => CreateDbRepository<ICalendarScheduleRepository>();

        public static ICalendarScheduleRepository CalendarScheduleWithTransaction()
            => CreateDbRepositoryWithTransaction<ICalendarScheduleRepository>();

        public static ICalendarStandaloneStampRepository CalendarStandaloneStamp()
            => CreateDbRepository<ICalendarStandaloneStampRepository>();

        public static ICalendarStandaloneStampRepository CalendarStandaloneStampWithTransaction()
            => CreateDbRepositoryWithTransaction<ICalendarStandaloneStampRepository>();

        public static ICalendarTaskRepository CalendarTask()
            => CreateDbRepository<ICalendarTaskRepository>();

        public static ICalendarTaskRepository CalendarTaskWithTransaction()
            => CreateDbRepositoryWithTransaction<ICalendarTaskRepository>();

        /// <summary>
        /// Plain-only accessor: the external calendar repository has no WithTransaction variant
        /// here, so a caller that needs one enables it on the returned instance.
        /// </summary>
        public static IExternalCalendarRepository ExternalCalendar()
            => CreateDbRepository<IExternalCalendarRepository>();

        public static IScheduleHistoryRepository ScheduleHistory()
            => CreateDbRepository<IScheduleHistoryRepository>();

        public static IScheduleHistoryRepository ScheduleHistoryWithTransaction()
            => CreateDbRepositoryWithTransaction<IScheduleHistoryRepository>();

        /// <summary>
        /// ScheduleTemplate has no transactional accessor, unlike ScheduleTemplateEdit and
        /// ScheduleTemplateManagement further down.
        /// </summary>
        public static IScheduleTemplateRepository ScheduleTemplate()
            => CreateDbRepository<IScheduleTemplateRepository>();

        /// <summary>
        /// Color selection and label selection are offered only in plain form, while label edit
        /// between them comes in both.
        /// </summary>
        public static IColorSelectionRepository ColorSelection()
            => CreateDbRepository<IColorSelectionRepository>();

        public static ILabelEditRepository LabelEdit()
            => CreateDbRepository<ILabelEditRepository>();

        public static ILabelEditRepository LabelEditWithTransaction()
            => CreateDbRepositoryWithTransaction<ILabelEditRepository>();

        public static ILabelSelectionRepository LabelSelection()
            => CreateDbRepository<ILabelSelectionRepository>();

        /// <summary>
        /// Passcode has only a transactional accessor.
        /// </summary>
        public static IPasscodeRepository PasscodeWithTransaction()
            => CreateDbRepositoryWithTransaction<IPasscodeRepository>();

        /// <summary>
        /// Diary detail, edit, list and search each come in both forms.
        /// </summary>
        public static IDiaryDetailRepository DiaryDetail()
            => CreateDbRepository<IDiaryDetailRepository>();

        public static IDiaryDetailRepository DiaryDetailWithTransaction()
            => CreateDbRepositoryWithTransaction<IDiaryDetailRepository>();

        public static IDiaryEditRepository DiaryEdit()
            => CreateDbRepository<IDiaryEditRepository>();

        public static IDiaryEditRepository DiaryEditWithTransaction()
            => CreateDbRepositoryWithTransaction<IDiaryEditRepository>();

        public static IDiaryListRepository DiaryList()
            => CreateDbRepository<IDiaryListRepository>();

        public static IDiaryListRepository DiaryListWithTransaction()
            => CreateDbRepositoryWithTransaction<IDiaryListRepository>();

        public static IDiarySearchRepository DiarySearch()
            => CreateDbRepository<IDiarySearchRepository>();

        public static IDiarySearchRepository DiarySearchWithTransaction()
            => CreateDbRepositoryWithTransaction<IDiarySearchRepository>();

        /// <summary>
        /// This accessor and the next two, for ad removal and account creation, exist only in
        /// transactional form.
        /// </summary>
        public static IUserClientWidgetCountMetricsRepository UserClientWidgetCountMetricsWithTransaction()
            => CreateDbRepositoryWithTransaction<IUserClientWidgetCountMetricsRepository>();

        public static IAdRemovalRepository AdRemovalWithTransaction()
            => CreateDbRepositoryWithTransaction<IAdRemovalRepository>();

        public static IAccountCreationRepository AccountCreationWithTransaction()
            => CreateDbRepositoryWithTransaction<IAccountCreationRepository>();

        /// <summary>
        /// Account detail is the only account-related accessor here that comes without a
        /// transaction; user below is transactional only.
        /// </summary>
        public static IAccountDetailRepository AccountDetail()
            => CreateDbRepository<IAccountDetailRepository>();

        public static IUserRepository UserWithTransaction()
            => CreateDbRepositoryWithTransaction<IUserRepository>();

        /// <summary>
        /// Band design selection, daily reminder selection, reminder settings and settings are
        /// transactional only, while creation defaults come in both forms.
        /// </summary>
        public static ICalendarBandDesignSelectionRepository CalendarBandDesignSelectionWithTransaction()
            => CreateDbRepositoryWithTransaction<ICalendarBandDesignSelectionRepository>();

        public static ICalendarItemCreationDefaultsRepository CalendarItemCreationDefaults()
            => CreateDbRepository<ICalendarItemCreationDefaultsRepository>();

        public static ICalendarItemCreationDefaultsRepository CalendarItemCreationDefaultsWithTransaction()
            => CreateDbRepositoryWithTransaction<ICalendarItemCreationDefaultsRepository>();

        public static IDailyReminderSelectionRepository DailyReminderSelectionWithTransaction()
            => CreateDbRepositoryWithTransaction<IDailyReminderSelectionRepository>();

        public static IReminderSettingsRepository ReminderSettingsWithTransaction()
            => CreateDbRepositoryWithTransaction<IReminderSettingsRepository>();

        public static IScheduleTemplateEditRepository ScheduleTemplateEdit()
            => CreateDbRepository<IScheduleTemplateEditRepository>();

        public static IScheduleTemplateEditRepository ScheduleTemplateEditWithTransaction()
            => CreateDbRepositoryWithTransaction<IScheduleTemplateEditRepository>();

        public static IScheduleTemplateManagementRepository ScheduleTemplateManagement()
            => CreateDbRepository<IScheduleTemplateManagementRepository>();

        public static IScheduleTemplateManagementRepository ScheduleTemplateManagementWithTransaction()
            => CreateDbRepositoryWithTransaction<IScheduleTemplateManagementRepository>();

        public static ISettingsRepository SettingsWithTransaction()
            => CreateDbRepositoryWithTransaction<ISettingsRepository>();

        /// <summary>
        /// Notebook edit and selection come in both forms; notebook list is plain only.
        /// </summary>
        public static INotebookEditRepository NotebookEdit()
            => CreateDbRepository<INotebookEditRepository>();

        public static INotebookEditRepository NotebookEditWithTransaction()
            => CreateDbRepositoryWithTransaction<INotebookEditRepository>();

        public static INotebookListRepository NotebookList()
            => CreateDbRepository<INotebookListRepository>();

        public static INotebookSelectionRepository NotebookSelection()
            => CreateDbRepository<INotebookSelectionRepository>();

        public static INotebookSelectionRepository NotebookSelectionWithTransaction()
            => CreateDbRepositoryWithTransaction<INotebookSelectionRepository>();

        /// <summary>
        /// Note detail, edit, list and search each come in both forms.
        /// </summary>
        public static INoteDetailRepository NoteDetail()
            => CreateDbRepository<INoteDetailRepository>();

        public static INoteDetailRepository NoteDetailWithTransaction()
            => CreateDbRepositoryWithTransaction<INoteDetailRepository>();

        public static INoteEditRepository NoteEdit()
            => CreateDbRepository<INoteEditRepository>();

        public static INoteEditRepository NoteEditWithTransaction()
            => CreateDbRepositoryWithTransaction<INoteEditRepository>();

        public static INoteListRepository NoteList()
            => CreateDbRepository<INoteListRepository>();

        public static INoteListRepository NoteListWithTransaction()
            => CreateDbRepositoryWithTransaction<INoteListRepository>();

        public static INoteSearchRepository NoteSearch()
            => CreateDbRepository<INoteSearchRepository>();

        public static INoteSearchRepository NoteSearchWithTransaction()
            => CreateDbRepositoryWithTransaction<INoteSearchRepository>();

        public static IStampSetPositionRepository StampSetPosition()
            => CreateDbRepository<IStampSetPositionRepository>();

        public static IStampSetPositionRepository StampSetPositionWithTransaction()
            => CreateDbRepositoryWithTransaction<IStampSetPositionRepository>();

        /// <summary>
        /// Inbound sync comes in both forms, while outbound sync below is offered only with a
        /// transaction.
        /// </summary>
        public static IInboundSyncRepository InboundSync()
            => CreateDbRepository<IInboundSyncRepository>();

        public static IInboundSyncRepository InboundSyncWithTransaction()
            => CreateDbRepositoryWithTransaction<IInboundSyncRepository>();

        public static IOutboundSyncRepository OutboundSyncWithTransaction()
            => CreateDbRepositoryWithTransaction<IOutboundSyncRepository>();

        public static IProjectEditRepository ProjectEdit()
            => CreateDbRepository<IProjectEditRepository>();

        public static IProjectEditRepository ProjectEditWithTransaction()
            => CreateDbRepositoryWithTransaction<IProjectEditRepository>();

        /// <summary>
        /// Project list and project selection are plain only, while project edit above comes in
        /// both forms.
        /// </summary>
        public static IProjectListRepository ProjectList()
            => CreateDbRepository<IProjectListRepository>();

        public static IProjectSelectionRepository ProjectSelection()
            => CreateDbRepository<IProjectSelectionRepository>();

        public static ITaskListRepository TaskList()
            => CreateDbRepository<ITaskListRepository>();

        public static ITaskListRepository TaskListWithTransaction()
            => CreateDbRepositoryWithTransaction<ITaskListRepository>();

        /// <summary>
        /// Resolves through GarvivikApplication.Current, so the application must be set up before
        /// any accessor is called. The explicit cast throws InvalidCastException if the factory
        /// hands back an object that does not implement TDbRepository. The IDbRepository constraint
        /// is what lets the transactional helper call EnableTransaction on the generic result.
        /// </summary>
        private static TDbRepository CreateDbRepository<TDbRepository>() where TDbRepository : IDbRepository
            => (TDbRepository)GarvivikApplication.Current.Repositories.RepositoryFactory.CreateDbRepository(typeof(TDbRepository));

        /// <summary>
        /// Builds on CreateDbRepository and enables the transaction before the instance leaves this
        /// method, so callers receive it already in transaction mode;
        /// GarvivikStampSetCollection.Refresh does the same two steps by hand because it needs a
        /// transaction only when it has rows to insert.
        /// </summary>
        private static TDbRepository CreateDbRepositoryWithTransaction<TDbRepository>() where TDbRepository : IDbRepository
        {
            var repository = CreateDbRepository<TDbRepository>();
            repository.EnableTransaction();
            return repository;
        }

        /// <summary>
        /// The migrator and starred list edit accessors exist only in transactional form, while
        /// user context comes in both.
        /// </summary>
        public static IFromV1MigratorRepository FromV1MigratorWithTransaction()
            => CreateDbRepositoryWithTransaction<IFromV1MigratorRepository>();

        public static IStarredListEditRepository StarredListEditWithTransaction()
            => CreateDbRepositoryWithTransaction<IStarredListEditRepository>();

        public static IUserContextRepository UserContext()
            => CreateDbRepository<IUserContextRepository>();

        public static IUserContextRepository UserContextWithTransaction()
            => CreateDbRepositoryWithTransaction<IUserContextRepository>();
    }
}

#pragma warning restore 618
