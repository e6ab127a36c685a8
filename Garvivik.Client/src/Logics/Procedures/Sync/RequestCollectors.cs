/*
 * Gives each listed synchronized record type a concrete request collector with a nested request
 * provider. A collector is built with an IInboundSyncRepository, which goes straight to its base.
 * Its CreateRequestProvider override wraps one realm record of its type, together with the
 * inherited Repository and the sendAll flag, in a new provider. The providers add no members and
 * pass all three arguments on to their own base, so the rules for which requests come out live in
 * those bases. None of these classes keeps state of its own.
 */
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    // The concrete collectors of the types whose collector bases stood without one. Like their
    // siblings (e.g. AnomalyScheduleRequestCollector) they only bind the base to its provider;
    // InboundSynchronizer finds them by type.
    public class ProjectRequestCollector : ProjectRequestCollectorBase
    {
        /// <summary>
        /// The [NotNull] markers are JetBrains annotations for static analysis; nothing in these
        /// constructors checks for null at run time.
        /// </summary>
        public ProjectRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Gets one ProjectRealmObjectV1; the provider is given the collector's inherited
        /// Repository rather than a new one, and sendAll exactly as received.
        /// </summary>
        protected override SyncRequestProvider<ProjectRequest> CreateRequestProvider(ProjectRealmObjectV1 data, bool sendAll)
            => new ProjectRequestProvider(data, Repository, sendAll);

        /// <summary>
        /// Being a protected nested class, this provider can be named only inside the collector and
        /// its subclasses; it adds nothing to ProjectRequestProviderBase.
        /// </summary>
        protected class ProjectRequestProvider : ProjectRequestProviderBase
        {
            public ProjectRequestProvider([NotNull] ProjectRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs ProjectGlobalLabelDefinitionRealmObjectV1 records with
    /// ProjectGlobalLabelDefinitionRequest output.
    /// </summary>
    public class ProjectGlobalLabelDefinitionRequestCollector : ProjectGlobalLabelDefinitionRequestCollectorBase
    {
        public ProjectGlobalLabelDefinitionRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// The return type requires ProjectGlobalLabelDefinitionRequestProviderBase to be a
        /// SyncRequestProvider of ProjectGlobalLabelDefinitionRequest; arguments pass through in
        /// the order data, repository, sendAll.
        /// </summary>
        protected override SyncRequestProvider<ProjectGlobalLabelDefinitionRequest> CreateRequestProvider(ProjectGlobalLabelDefinitionRealmObjectV1 data, bool sendAll)
            => new ProjectGlobalLabelDefinitionRequestProvider(data, Repository, sendAll);

        protected class ProjectGlobalLabelDefinitionRequestProvider : ProjectGlobalLabelDefinitionRequestProviderBase
        {
            public ProjectGlobalLabelDefinitionRequestProvider([NotNull] ProjectGlobalLabelDefinitionRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs RoutineRealmObjectV1 records with RoutineRequest output.
    /// </summary>
    public class RoutineRequestCollector : RoutineRequestCollectorBase
    {
        public RoutineRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Builds a fresh provider per record with the shared Repository; sendAll is forwarded
        /// untouched, so the base alone decides what it changes.
        /// </summary>
        protected override SyncRequestProvider<RoutineRequest> CreateRequestProvider(RoutineRealmObjectV1 data, bool sendAll)
            => new RoutineRequestProvider(data, Repository, sendAll);

        protected class RoutineRequestProvider : RoutineRequestProviderBase
        {
            public RoutineRequestProvider([NotNull] RoutineRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs RoutineReminderRealmObjectV1 records with RoutineReminderRequest output.
    /// </summary>
    public class RoutineReminderRequestCollector : RoutineReminderRequestCollectorBase
    {
        public RoutineReminderRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Wraps the reminder record, the collector's Repository and sendAll in a new
        /// RoutineReminderRequestProvider.
        /// </summary>
        protected override SyncRequestProvider<RoutineReminderRequest> CreateRequestProvider(RoutineReminderRealmObjectV1 data, bool sendAll)
            => new RoutineReminderRequestProvider(data, Repository, sendAll);

        protected class RoutineReminderRequestProvider : RoutineReminderRequestProviderBase
        {
            public RoutineReminderRequestProvider([NotNull] RoutineReminderRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs RoutineScheduleRealmObjectV1 records with RoutineScheduleRequest output.
    /// </summary>
    public class RoutineScheduleRequestCollector : RoutineScheduleRequestCollectorBase
    {
        public RoutineScheduleRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Each call creates a separate provider; nothing is cached between records.
        /// </summary>
        protected override SyncRequestProvider<RoutineScheduleRequest> CreateRequestProvider(RoutineScheduleRealmObjectV1 data, bool sendAll)
            => new RoutineScheduleRequestProvider(data, Repository, sendAll);

        protected class RoutineScheduleRequestProvider : RoutineScheduleRequestProviderBase
        {
            public RoutineScheduleRequestProvider([NotNull] RoutineScheduleRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs RoutineStampRealmObjectV1 records with RoutineStampRequest output.
    /// </summary>
    public class RoutineStampRequestCollector : RoutineStampRequestCollectorBase
    {
        public RoutineStampRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Hands the stamp record, the inherited Repository and the unchanged sendAll flag to a new
        /// RoutineStampRequestProvider.
        /// </summary>
        protected override SyncRequestProvider<RoutineStampRequest> CreateRequestProvider(RoutineStampRealmObjectV1 data, bool sendAll)
            => new RoutineStampRequestProvider(data, Repository, sendAll);

        protected class RoutineStampRequestProvider : RoutineStampRequestProviderBase
        {
            public RoutineStampRequestProvider([NotNull] RoutineStampRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs RoutineTaskRealmObjectV1 records with RoutineTaskRequest output.
    /// </summary>
    public class RoutineTaskRequestCollector : RoutineTaskRequestCollectorBase
    {
        public RoutineTaskRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Returns a RoutineTaskRequestProvider typed as its SyncRequestProvider base; the three
        /// arguments go straight through.
        /// </summary>
        protected override SyncRequestProvider<RoutineTaskRequest> CreateRequestProvider(RoutineTaskRealmObjectV1 data, bool sendAll)
            => new RoutineTaskRequestProvider(data, Repository, sendAll);

        protected class RoutineTaskRequestProvider : RoutineTaskRequestProviderBase
        {
            public RoutineTaskRequestProvider([NotNull] RoutineTaskRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs RoutineTaskStatusRealmObjectV1 records with RoutineTaskStatusRequest output.
    /// </summary>
    public class RoutineTaskStatusRequestCollector : RoutineTaskStatusRequestCollectorBase
    {
        public RoutineTaskStatusRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// A new status provider per record, sharing the collector's Repository and keeping sendAll
        /// as given.
        /// </summary>
        protected override SyncRequestProvider<RoutineTaskStatusRequest> CreateRequestProvider(RoutineTaskStatusRealmObjectV1 data, bool sendAll)
            => new RoutineTaskStatusRequestProvider(data, Repository, sendAll);

        protected class RoutineTaskStatusRequestProvider : RoutineTaskStatusRequestProviderBase
        {
            public RoutineTaskStatusRequestProvider([NotNull] RoutineTaskStatusRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs ScheduleRealmObjectV1 records with ScheduleRequest output.
    /// </summary>
    public class ScheduleRequestCollector : ScheduleRequestCollectorBase
    {
        public ScheduleRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Wraps one schedule record; the collector adds no filtering of its own before the
        /// provider is built.
        /// </summary>
        protected override SyncRequestProvider<ScheduleRequest> CreateRequestProvider(ScheduleRealmObjectV1 data, bool sendAll)
            => new ScheduleRequestProvider(data, Repository, sendAll);

        protected class ScheduleRequestProvider : ScheduleRequestProviderBase
        {
            public ScheduleRequestProvider([NotNull] ScheduleRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs ScheduleFamilyLabelRealmObjectV1 records with ScheduleFamilyLabelRequest output.
    /// </summary>
    public class ScheduleFamilyLabelRequestCollector : ScheduleFamilyLabelRequestCollectorBase
    {
        public ScheduleFamilyLabelRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Builds a ScheduleFamilyLabelRequestProvider from the record, the inherited Repository
        /// and sendAll, in that order.
        /// </summary>
        protected override SyncRequestProvider<ScheduleFamilyLabelRequest> CreateRequestProvider(ScheduleFamilyLabelRealmObjectV1 data, bool sendAll)
            => new ScheduleFamilyLabelRequestProvider(data, Repository, sendAll);

        protected class ScheduleFamilyLabelRequestProvider : ScheduleFamilyLabelRequestProviderBase
        {
            public ScheduleFamilyLabelRequestProvider([NotNull] ScheduleFamilyLabelRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs ScheduleReminderRealmObjectV1 records with ScheduleReminderRequest output.
    /// </summary>
    public class ScheduleReminderRequestCollector : ScheduleReminderRequestCollectorBase
    {
        public ScheduleReminderRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Each reminder record gets its own provider; sendAll passes through unchanged.
        /// </summary>
        protected override SyncRequestProvider<ScheduleReminderRequest> CreateRequestProvider(ScheduleReminderRealmObjectV1 data, bool sendAll)
            => new ScheduleReminderRequestProvider(data, Repository, sendAll);

        protected class ScheduleReminderRequestProvider : ScheduleReminderRequestProviderBase
        {
            public ScheduleReminderRequestProvider([NotNull] ScheduleReminderRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs ScheduleStampRealmObjectV1 records with ScheduleStampRequest output.
    /// </summary>
    public class ScheduleStampRequestCollector : ScheduleStampRequestCollectorBase
    {
        public ScheduleStampRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Creates the stamp provider with the collector's Repository, the same one every provider
        /// from this collector receives.
        /// </summary>
        protected override SyncRequestProvider<ScheduleStampRequest> CreateRequestProvider(ScheduleStampRealmObjectV1 data, bool sendAll)
            => new ScheduleStampRequestProvider(data, Repository, sendAll);

        protected class ScheduleStampRequestProvider : ScheduleStampRequestProviderBase
        {
            public ScheduleStampRequestProvider([NotNull] ScheduleStampRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs ScheduleTemplateRealmObjectV1 records with ScheduleTemplateRequest output.
    /// </summary>
    public class ScheduleTemplateRequestCollector : ScheduleTemplateRequestCollectorBase
    {
        public ScheduleTemplateRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Wraps one template record in a new ScheduleTemplateRequestProvider; no state is kept
        /// across calls.
        /// </summary>
        protected override SyncRequestProvider<ScheduleTemplateRequest> CreateRequestProvider(ScheduleTemplateRealmObjectV1 data, bool sendAll)
            => new ScheduleTemplateRequestProvider(data, Repository, sendAll);

        protected class ScheduleTemplateRequestProvider : ScheduleTemplateRequestProviderBase
        {
            public ScheduleTemplateRequestProvider([NotNull] ScheduleTemplateRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs ScheduleTemplateLabelRealmObjectV1 records with ScheduleTemplateLabelRequest output.
    /// </summary>
    public class ScheduleTemplateLabelRequestCollector : ScheduleTemplateLabelRequestCollectorBase
    {
        public ScheduleTemplateLabelRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Forwards the label record, the inherited Repository and sendAll to a fresh provider.
        /// </summary>
        protected override SyncRequestProvider<ScheduleTemplateLabelRequest> CreateRequestProvider(ScheduleTemplateLabelRealmObjectV1 data, bool sendAll)
            => new ScheduleTemplateLabelRequestProvider(data, Repository, sendAll);

        protected class ScheduleTemplateLabelRequestProvider : ScheduleTemplateLabelRequestProviderBase
        {
            public ScheduleTemplateLabelRequestProvider([NotNull] ScheduleTemplateLabelRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs ScheduleTemplatePositionRealmObjectV1 records with ScheduleTemplatePositionRequest
    /// output.
    /// </summary>
    public class ScheduleTemplatePositionRequestCollector : ScheduleTemplatePositionRequestCollectorBase
    {
        public ScheduleTemplatePositionRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// A new position provider per record; the collector itself changes none of the arguments.
        /// </summary>
        protected override SyncRequestProvider<ScheduleTemplatePositionRequest> CreateRequestProvider(ScheduleTemplatePositionRealmObjectV1 data, bool sendAll)
            => new ScheduleTemplatePositionRequestProvider(data, Repository, sendAll);

        protected class ScheduleTemplatePositionRequestProvider : ScheduleTemplatePositionRequestProviderBase
        {
            public ScheduleTemplatePositionRequestProvider([NotNull] ScheduleTemplatePositionRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs ScheduleTemplateReminderRealmObjectV1 records with ScheduleTemplateReminderRequest
    /// output.
    /// </summary>
    public class ScheduleTemplateReminderRequestCollector : ScheduleTemplateReminderRequestCollectorBase
    {
        public ScheduleTemplateReminderRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Wraps the template reminder record with the shared Repository and the sendAll flag as
        /// received.
        /// </summary>
        protected override SyncRequestProvider<ScheduleTemplateReminderRequest> CreateRequestProvider(ScheduleTemplateReminderRealmObjectV1 data, bool sendAll)
            => new ScheduleTemplateReminderRequestProvider(data, Repository, sendAll);

        protected class ScheduleTemplateReminderRequestProvider : ScheduleTemplateReminderRequestProviderBase
        {
            public ScheduleTemplateReminderRequestProvider([NotNull] ScheduleTemplateReminderRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs StandaloneStampRealmObjectV1 records with StandaloneStampRequest output.
    /// </summary>
    public class StandaloneStampRequestCollector : StandaloneStampRequestCollectorBase
    {
        public StandaloneStampRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Creates a StandaloneStampRequestProvider for the record; sendAll goes through untouched.
        /// </summary>
        protected override SyncRequestProvider<StandaloneStampRequest> CreateRequestProvider(StandaloneStampRealmObjectV1 data, bool sendAll)
            => new StandaloneStampRequestProvider(data, Repository, sendAll);

        protected class StandaloneStampRequestProvider : StandaloneStampRequestProviderBase
        {
            public StandaloneStampRequestProvider([NotNull] StandaloneStampRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs TaskRealmObjectV1 records with TaskRequest output.
    /// </summary>
    public class TaskRequestCollector : TaskRequestCollectorBase
    {
        public TaskRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Each task record gets a fresh TaskRequestProvider built on the collector's inherited
        /// Repository.
        /// </summary>
        protected override SyncRequestProvider<TaskRequest> CreateRequestProvider(TaskRealmObjectV1 data, bool sendAll)
            => new TaskRequestProvider(data, Repository, sendAll);

        protected class TaskRequestProvider : TaskRequestProviderBase
        {
            public TaskRequestProvider([NotNull] TaskRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs TaskFamilyLabelRealmObjectV1 records with TaskFamilyLabelRequest output.
    /// </summary>
    public class TaskFamilyLabelRequestCollector : TaskFamilyLabelRequestCollectorBase
    {
        public TaskFamilyLabelRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Forwards record, Repository and sendAll, in that order, to a new
        /// TaskFamilyLabelRequestProvider.
        /// </summary>
        protected override SyncRequestProvider<TaskFamilyLabelRequest> CreateRequestProvider(TaskFamilyLabelRealmObjectV1 data, bool sendAll)
            => new TaskFamilyLabelRequestProvider(data, Repository, sendAll);

        protected class TaskFamilyLabelRequestProvider : TaskFamilyLabelRequestProviderBase
        {
            public TaskFamilyLabelRequestProvider([NotNull] TaskFamilyLabelRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs TaskReminderRealmObjectV1 records with TaskReminderRequest output.
    /// </summary>
    public class TaskReminderRequestCollector : TaskReminderRequestCollectorBase
    {
        public TaskReminderRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Builds one reminder provider per record; nothing is cached or reused.
        /// </summary>
        protected override SyncRequestProvider<TaskReminderRequest> CreateRequestProvider(TaskReminderRealmObjectV1 data, bool sendAll)
            => new TaskReminderRequestProvider(data, Repository, sendAll);

        protected class TaskReminderRequestProvider : TaskReminderRequestProviderBase
        {
            public TaskReminderRequestProvider([NotNull] TaskReminderRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs UserAppPreferenceRealmObjectV1 records with UserAppPreferenceRequest output.
    /// </summary>
    public class UserAppPreferenceRequestCollector : UserAppPreferenceRequestCollectorBase
    {
        public UserAppPreferenceRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Wraps the preference record with the inherited Repository and sendAll as given.
        /// </summary>
        protected override SyncRequestProvider<UserAppPreferenceRequest> CreateRequestProvider(UserAppPreferenceRealmObjectV1 data, bool sendAll)
            => new UserAppPreferenceRequestProvider(data, Repository, sendAll);

        protected class UserAppPreferenceRequestProvider : UserAppPreferenceRequestProviderBase
        {
            public UserAppPreferenceRequestProvider([NotNull] UserAppPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs UserAttachmentFilePreferenceRealmObjectV1 records with
    /// UserAttachmentFilePreferenceRequest output.
    /// </summary>
    public class UserAttachmentFilePreferenceRequestCollector : UserAttachmentFilePreferenceRequestCollectorBase
    {
        public UserAttachmentFilePreferenceRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// A new provider per record; the three arguments reach
        /// UserAttachmentFilePreferenceRequestProviderBase unchanged.
        /// </summary>
        protected override SyncRequestProvider<UserAttachmentFilePreferenceRequest> CreateRequestProvider(UserAttachmentFilePreferenceRealmObjectV1 data, bool sendAll)
            => new UserAttachmentFilePreferenceRequestProvider(data, Repository, sendAll);

        protected class UserAttachmentFilePreferenceRequestProvider : UserAttachmentFilePreferenceRequestProviderBase
        {
            public UserAttachmentFilePreferenceRequestProvider([NotNull] UserAttachmentFilePreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs UserClientRealmObjectV1 records with UserClientRequest output.
    /// </summary>
    public class UserClientRequestCollector : UserClientRequestCollectorBase
    {
        public UserClientRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Creates a UserClientRequestProvider from the record, the collector's Repository and
        /// sendAll.
        /// </summary>
        protected override SyncRequestProvider<UserClientRequest> CreateRequestProvider(UserClientRealmObjectV1 data, bool sendAll)
            => new UserClientRequestProvider(data, Repository, sendAll);

        protected class UserClientRequestProvider : UserClientRequestProviderBase
        {
            public UserClientRequestProvider([NotNull] UserClientRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs UserClientPreferenceRealmObjectV1 records with UserClientPreferenceRequest output.
    /// </summary>
    public class UserClientPreferenceRequestCollector : UserClientPreferenceRequestCollectorBase
    {
        public UserClientPreferenceRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Each record gets its own provider; sendAll is passed on exactly as received.
        /// </summary>
        protected override SyncRequestProvider<UserClientPreferenceRequest> CreateRequestProvider(UserClientPreferenceRealmObjectV1 data, bool sendAll)
            => new UserClientPreferenceRequestProvider(data, Repository, sendAll);

        protected class UserClientPreferenceRequestProvider : UserClientPreferenceRequestProviderBase
        {
            public UserClientPreferenceRequestProvider([NotNull] UserClientPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs UserClientWidgetCountMetricsRealmObjectV1 records with
    /// UserClientWidgetCountMetricsRequest output.
    /// </summary>
    public class UserClientWidgetCountMetricsRequestCollector : UserClientWidgetCountMetricsRequestCollectorBase
    {
        public UserClientWidgetCountMetricsRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Wraps the metrics record with the shared Repository in a new
        /// UserClientWidgetCountMetricsRequestProvider.
        /// </summary>
        protected override SyncRequestProvider<UserClientWidgetCountMetricsRequest> CreateRequestProvider(UserClientWidgetCountMetricsRealmObjectV1 data, bool sendAll)
            => new UserClientWidgetCountMetricsRequestProvider(data, Repository, sendAll);

        protected class UserClientWidgetCountMetricsRequestProvider : UserClientWidgetCountMetricsRequestProviderBase
        {
            public UserClientWidgetCountMetricsRequestProvider([NotNull] UserClientWidgetCountMetricsRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs UserDefaultAllDayReminderPreferenceRealmObjectV1 records with
    /// UserDefaultAllDayReminderPreferenceRequest output.
    /// </summary>
    public class UserDefaultAllDayReminderPreferenceRequestCollector : UserDefaultAllDayReminderPreferenceRequestCollectorBase
    {
        public UserDefaultAllDayReminderPreferenceRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Builds a fresh provider per record; record, Repository and sendAll pass straight to its
        /// base.
        /// </summary>
        protected override SyncRequestProvider<UserDefaultAllDayReminderPreferenceRequest> CreateRequestProvider(UserDefaultAllDayReminderPreferenceRealmObjectV1 data, bool sendAll)
            => new UserDefaultAllDayReminderPreferenceRequestProvider(data, Repository, sendAll);

        protected class UserDefaultAllDayReminderPreferenceRequestProvider : UserDefaultAllDayReminderPreferenceRequestProviderBase
        {
            public UserDefaultAllDayReminderPreferenceRequestProvider([NotNull] UserDefaultAllDayReminderPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }

    /// <summary>
    /// Pairs UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1 records with
    /// UserDefaultCalendarLabelDefinitionPreferenceRequest output.
    /// </summary>
    public class UserDefaultCalendarLabelDefinitionPreferenceRequestCollector : UserDefaultCalendarLabelDefinitionPreferenceRequestCollectorBase
    {
        public UserDefaultCalendarLabelDefinitionPreferenceRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Creates the provider from the record, the inherited Repository and the unchanged sendAll
        /// flag, with no state kept between calls.
        /// </summary>
        protected override SyncRequestProvider<UserDefaultCalendarLabelDefinitionPreferenceRequest> CreateRequestProvider(UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1 data, bool sendAll)
            => new UserDefaultCalendarLabelDefinitionPreferenceRequestProvider(data, Repository, sendAll);

        /// <summary>
        /// Like the other nested providers, it adds no members; its constructor passes everything
        /// to UserDefaultCalendarLabelDefinitionPreferenceRequestProviderBase.
        /// </summary>
        protected class UserDefaultCalendarLabelDefinitionPreferenceRequestProvider : UserDefaultCalendarLabelDefinitionPreferenceRequestProviderBase
        {
            public UserDefaultCalendarLabelDefinitionPreferenceRequestProvider([NotNull] UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }
}
