/*
 * Collects, for each kind of synchronization request, a set of typed object ids in one container.
 * Every set sits in a single dictionary keyed by the request's System.Type and stored as object.
 * Each typed property and both generic methods read or write that same dictionary, so
 * GetOrAdd<UserClientId, UserClientRequest>() and the UserClient property reach the same HashSet
 * instance. Getters cast the stored object back to the element type they expect and return null
 * when the key is absent, and setters replace whatever their key held. Nothing ties an id type to
 * a request type at runtime, so a mismatch only shows up as an InvalidCastException on a later
 * typed read.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Shared.Collections.Generic
{
    /// <summary>
    /// Mutable container with no locking of its own. Sets are handed out and stored by reference,
    /// so adding ids to a set taken from a getter or GetOrAdd changes what every later read of that
    /// key returns.
    /// </summary>
    public class UserDataObjectIdSet
    {
        /// <summary>
        /// Key is the request Type and value is a HashSet&lt;TId&gt; held as object, so the element
        /// type is only checked at the cast in each reader. A key holding null still counts as
        /// present, both for HasValue and for TryGetValue.
        /// </summary>
        private readonly Dictionary<System.Type, object> _sets;

        /// <summary>
        /// Tests for keys, not contents. After one GetOrAdd call that adds no ids, HasValue is
        /// already true, and a set the caller later empties keeps it true. Only an instance with no
        /// keys at all returns false.
        /// </summary>
        public bool HasValue => _sets.Any();

        /// <summary>
        /// Starts with no keys, so every typed getter returns null and HasValue is false until some
        /// set is stored.
        /// </summary>
        public UserDataObjectIdSet()
        {
            _sets = new Dictionary<System.Type, object>();
        }

        /// <summary>
        /// Looks up typeof(TRequest), passing a factory that builds an empty HashSet&lt;TId&gt;,
        /// and casts whatever comes back. The cast throws InvalidCastException if the key already
        /// holds a set of another element type. For example, after Set&lt;UserId,
        /// UserClientRequest&gt;(...), a call to GetOrAdd&lt;UserClientId, UserClientRequest&gt;()
        /// fails. It suits callers that want to append ids without a null check.
        /// </summary>
        public HashSet<TId> GetOrAdd<TId, TRequest>()
            where TId : struct, IObjectId<long>
            where TRequest : SynchronizationRequestBase
            => (HashSet<TId>)_sets.GetOrAdd(typeof(TRequest), _ => new HashSet<TId>());

        /// <summary>
        /// Overwrites any entry under typeof(TRequest) with the given reference, and the old set
        /// and its ids are dropped. The caller's set is stored as is, so ids the caller adds to it
        /// afterwards are visible through the matching property. TId is not checked against
        /// TRequest here.
        /// </summary>
        public void Set<TId, TRequest>(HashSet<TId> value)
            where TId : struct, IObjectId<long>
            where TRequest : SynchronizationRequestBase
            => _sets[typeof(TRequest)] = value;


        /// <summary>
        /// Every property below follows this pattern: the getter looks up its own request type and
        /// casts, returning null when nothing was stored, and the setter replaces that entry.
        /// UserClient and UserClientPreference both hold UserClientId values under different
        /// request keys, so they are two independent sets.
        /// </summary>
        public HashSet<UserClientId>? UserClient
        {
            // TryGetValue separates a missing key, which gives null, from a present one. The cast
            // that follows is unconditional, so a wrong element type throws here instead of
            // yielding null.
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserClientRequest), out var value)
                ? (HashSet<UserClientId>)value
                : null;
            // DisallowNull only tells nullable analysis that callers should not assign null; it
            // does not stop a null from being stored at runtime. A stored null reads back as null
            // yet still makes HasValue true.
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserClientRequest)] = value;
        }
        /// <summary>
        /// Keyed by CalendarSetRequest. Reading this property after Set&lt;CalendarSetItemId,
        /// CalendarSetRequest&gt;(...) throws, because the stored element type differs from
        /// CalendarSetId.
        /// </summary>
        public HashSet<CalendarSetId>? CalendarSet
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.CalendarSetRequest), out var value)
                ? (HashSet<CalendarSetId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.CalendarSetRequest)] = value;
        }
        public HashSet<CalendarSetItemId>? CalendarSetItem
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.CalendarSetItemRequest), out var value)
                ? (HashSet<CalendarSetItemId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.CalendarSetItemRequest)] = value;
        }
        public HashSet<CalendarSetItemPositionId>? CalendarSetItemPosition
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.CalendarSetItemPositionRequest), out var value)
                ? (HashSet<CalendarSetItemPositionId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.CalendarSetItemPositionRequest)] = value;
        }
        /// <summary>
        /// Reading never creates the DailyReminderPreferenceRequest entry, so two reads on a fresh
        /// instance both return null. By contrast, one GetOrAdd call with the matching pair makes
        /// later reads non-null.
        /// </summary>
        public HashSet<DailyReminderPreferenceId>? DailyReminderPreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.DailyReminderPreferenceRequest), out var value)
                ? (HashSet<DailyReminderPreferenceId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.DailyReminderPreferenceRequest)] = value;
        }
        /// <summary>
        /// Holds UserId elements, as UserPreference does, but under UserAppPreferenceRequest, so
        /// ids added here do not appear in UserPreference.
        /// </summary>
        public HashSet<UserId>? UserAppPreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserAppPreferenceRequest), out var value)
                ? (HashSet<UserId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserAppPreferenceRequest)] = value;
        }
        /// <summary>
        /// Holds UserClientId values under UserClientPreferenceRequest. GetOrAdd&lt;UserClientId,
        /// UserClientPreferenceRequest&gt;() and this property share one set, distinct from
        /// UserClient.
        /// </summary>
        public HashSet<UserClientId>? UserClientPreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserClientPreferenceRequest), out var value)
                ? (HashSet<UserClientId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserClientPreferenceRequest)] = value;
        }
        public HashSet<UserDefaultAllDayReminderPreferenceId>? UserDefaultAllDayReminderPreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserDefaultAllDayReminderPreferenceRequest), out var value)
                ? (HashSet<UserDefaultAllDayReminderPreferenceId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserDefaultAllDayReminderPreferenceRequest)] = value;
        }
        public HashSet<UserDefaultCalendarLabelDefinitionPreferenceId>? UserDefaultCalendarLabelDefinitionPreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserDefaultCalendarLabelDefinitionPreferenceRequest), out var value)
                ? (HashSet<UserDefaultCalendarLabelDefinitionPreferenceId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserDefaultCalendarLabelDefinitionPreferenceRequest)] = value;
        }
        public HashSet<UserDefaultScheduleReminderPreferenceId>? UserDefaultScheduleReminderPreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserDefaultScheduleReminderPreferenceRequest), out var value)
                ? (HashSet<UserDefaultScheduleReminderPreferenceId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserDefaultScheduleReminderPreferenceRequest)] = value;
        }
        public HashSet<UserExternalScheduleHistoryId>? UserExternalScheduleHistory
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserExternalScheduleHistoryRequest), out var value)
                ? (HashSet<UserExternalScheduleHistoryId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserExternalScheduleHistoryRequest)] = value;
        }
        /// <summary>
        /// Separate from UserAppPreference despite the shared UserId element type. Assigning one
        /// HashSet instance to both would make them share contents, since setters store the
        /// reference.
        /// </summary>
        public HashSet<UserId>? UserPreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserPreferenceRequest), out var value)
                ? (HashSet<UserId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserPreferenceRequest)] = value;
        }
        public HashSet<UserReadOnlyCalendarPreferenceId>? UserReadOnlyCalendarPreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserReadOnlyCalendarPreferenceRequest), out var value)
                ? (HashSet<UserReadOnlyCalendarPreferenceId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserReadOnlyCalendarPreferenceRequest)] = value;
        }
        public HashSet<UserRoutineFamilyPreferenceId>? UserRoutineFamilyPreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserRoutineFamilyPreferenceRequest), out var value)
                ? (HashSet<UserRoutineFamilyPreferenceId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserRoutineFamilyPreferenceRequest)] = value;
        }
        public HashSet<UserScheduleHistoryId>? UserScheduleHistory
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserScheduleHistoryRequest), out var value)
                ? (HashSet<UserScheduleHistoryId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserScheduleHistoryRequest)] = value;
        }

        /// <summary>
        /// A call with the matching pair, such as GetOrAdd&lt;UserStampHistoryId,
        /// UserStampHistoryRequest&gt;(), creates the entry that this getter then returns instead
        /// of null.
        /// </summary>
        public HashSet<UserStampHistoryId>? UserStampHistory
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserStampHistoryRequest), out var value)
                ? (HashSet<UserStampHistoryId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserStampHistoryRequest)] = value;
        }
        public HashSet<UserStampSetPositionId>? UserStampSetPosition
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserStampSetPositionRequest), out var value)
                ? (HashSet<UserStampSetPositionId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserStampSetPositionRequest)] = value;
        }
        public HashSet<UserTaskFamilyPositionId>? UserTaskFamilyPosition
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserTaskFamilyPositionRequest), out var value)
                ? (HashSet<UserTaskFamilyPositionId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserTaskFamilyPositionRequest)] = value;
        }
        public HashSet<UserTaskPreferenceId>? UserTaskPreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserTaskPreferenceRequest), out var value)
                ? (HashSet<UserTaskPreferenceId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserTaskPreferenceRequest)] = value;
        }
        /// <summary>
        /// The key is the request type, not CalendarId, so properties that hold the same id type
        /// under other request keys never collide with this one.
        /// </summary>
        public HashSet<CalendarId>? Calendar
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.CalendarRequest), out var value)
                ? (HashSet<CalendarId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.CalendarRequest)] = value;
        }
        public HashSet<CalendarLabelDefinitionId>? CalendarLabelDefinition
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.CalendarLabelDefinitionRequest), out var value)
                ? (HashSet<CalendarLabelDefinitionId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.CalendarLabelDefinitionRequest)] = value;
        }
        public HashSet<ExternalCalendarId>? ExternalCalendar
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ExternalCalendarRequest), out var value)
                ? (HashSet<ExternalCalendarId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ExternalCalendarRequest)] = value;
        }
        /// <summary>
        /// Returns null rather than an empty set when no ScheduleRequest entry exists. A caller
        /// that wants to add ids must first assign a set or go through GetOrAdd&lt;ScheduleId,
        /// ScheduleRequest&gt;().
        /// </summary>
        public HashSet<ScheduleId>? Schedule
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ScheduleRequest), out var value)
                ? (HashSet<ScheduleId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ScheduleRequest)] = value;
        }
        public HashSet<ScheduleFamilyLabelId>? ScheduleFamilyLabel
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ScheduleFamilyLabelRequest), out var value)
                ? (HashSet<ScheduleFamilyLabelId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ScheduleFamilyLabelRequest)] = value;
        }
        public HashSet<ScheduleReminderId>? ScheduleReminder
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ScheduleReminderRequest), out var value)
                ? (HashSet<ScheduleReminderId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ScheduleReminderRequest)] = value;
        }
        /// <summary>
        /// Holds ScheduleId values instead of an id type of its own. It stays a separate set from
        /// Schedule because its key is ScheduleStampRequest.
        /// </summary>
        public HashSet<ScheduleId>? ScheduleStamp
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ScheduleStampRequest), out var value)
                ? (HashSet<ScheduleId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ScheduleStampRequest)] = value;
        }
        public HashSet<ScheduleTemplateId>? ScheduleTemplate
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ScheduleTemplateRequest), out var value)
                ? (HashSet<ScheduleTemplateId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ScheduleTemplateRequest)] = value;
        }
        public HashSet<ScheduleTemplateLabelId>? ScheduleTemplateLabel
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ScheduleTemplateLabelRequest), out var value)
                ? (HashSet<ScheduleTemplateLabelId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ScheduleTemplateLabelRequest)] = value;
        }
        /// <summary>
        /// Element type is ScheduleTemplateId, the same as ScheduleTemplate, stored under its own
        /// ScheduleTemplatePositionRequest key.
        /// </summary>
        public HashSet<ScheduleTemplateId>? ScheduleTemplatePosition
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ScheduleTemplatePositionRequest), out var value)
                ? (HashSet<ScheduleTemplateId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ScheduleTemplatePositionRequest)] = value;
        }
        public HashSet<ScheduleTemplateReminderId>? ScheduleTemplateReminder
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ScheduleTemplateReminderRequest), out var value)
                ? (HashSet<ScheduleTemplateReminderId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ScheduleTemplateReminderRequest)] = value;
        }
        public HashSet<StandaloneStampId>? StandaloneStamp
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.StandaloneStampRequest), out var value)
                ? (HashSet<StandaloneStampId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.StandaloneStampRequest)] = value;
        }
        /// <summary>
        /// Project, ProjectFolder and ProjectGlobalLabelDefinition are separate entries, each with
        /// its own id and request type.
        /// </summary>
        public HashSet<ProjectId>? Project
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ProjectRequest), out var value)
                ? (HashSet<ProjectId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ProjectRequest)] = value;
        }
        public HashSet<ProjectFolderId>? ProjectFolder
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ProjectFolderRequest), out var value)
                ? (HashSet<ProjectFolderId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ProjectFolderRequest)] = value;
        }
        public HashSet<ProjectGlobalLabelDefinitionId>? ProjectGlobalLabelDefinition
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.ProjectGlobalLabelDefinitionRequest), out var value)
                ? (HashSet<ProjectGlobalLabelDefinitionId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.ProjectGlobalLabelDefinitionRequest)] = value;
        }
        /// <summary>
        /// The getter returns the stored reference itself, so task ids added through it are kept
        /// for later reads. The null check is still needed, because a fresh instance has no
        /// TaskRequest entry.
        /// </summary>
        public HashSet<TaskId>? Task
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.TaskRequest), out var value)
                ? (HashSet<TaskId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.TaskRequest)] = value;
        }
        public HashSet<TaskFamilyLabelId>? TaskFamilyLabel
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.TaskFamilyLabelRequest), out var value)
                ? (HashSet<TaskFamilyLabelId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.TaskFamilyLabelRequest)] = value;
        }
        public HashSet<TaskReminderId>? TaskReminder
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.TaskReminderRequest), out var value)
                ? (HashSet<TaskReminderId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.TaskReminderRequest)] = value;
        }
        /// <summary>
        /// Holds AnomalyRoutineId values under AnomalyRoutineRequest. The three properties that
        /// follow reuse the same element type with other keys.
        /// </summary>
        public HashSet<AnomalyRoutineId>? AnomalyRoutine
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.AnomalyRoutineRequest), out var value)
                ? (HashSet<AnomalyRoutineId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.AnomalyRoutineRequest)] = value;
        }
        public HashSet<AnomalyRoutineReminderId>? AnomalyRoutineReminder
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.AnomalyRoutineReminderRequest), out var value)
                ? (HashSet<AnomalyRoutineReminderId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.AnomalyRoutineReminderRequest)] = value;
        }
        /// <summary>
        /// AnomalyRoutineStamp, AnomalySchedule and AnomalyTask all hold AnomalyRoutineId values,
        /// each under its own request key. The three sets stay apart from each other and from
        /// AnomalyRoutine.
        /// </summary>
        public HashSet<AnomalyRoutineId>? AnomalyRoutineStamp
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.AnomalyRoutineStampRequest), out var value)
                ? (HashSet<AnomalyRoutineId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.AnomalyRoutineStampRequest)] = value;
        }
        public HashSet<AnomalyRoutineId>? AnomalySchedule
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.AnomalyScheduleRequest), out var value)
                ? (HashSet<AnomalyRoutineId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.AnomalyScheduleRequest)] = value;
        }
        /// <summary>
        /// Although its name points at tasks, the element type here is AnomalyRoutineId. Callers
        /// using the generic methods for AnomalyTaskRequest must therefore pass AnomalyRoutineId as
        /// TId, or the cast throws.
        /// </summary>
        public HashSet<AnomalyRoutineId>? AnomalyTask
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.AnomalyTaskRequest), out var value)
                ? (HashSet<AnomalyRoutineId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.AnomalyTaskRequest)] = value;
        }
        /// <summary>
        /// Base set for RoutineRequest. The Schedule, Stamp and Task variants below also hold
        /// RoutineId values, but under different keys.
        /// </summary>
        public HashSet<RoutineId>? Routine
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.RoutineRequest), out var value)
                ? (HashSet<RoutineId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.RoutineRequest)] = value;
        }
        public HashSet<RoutineReminderId>? RoutineReminder
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.RoutineReminderRequest), out var value)
                ? (HashSet<RoutineReminderId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.RoutineReminderRequest)] = value;
        }
        /// <summary>
        /// RoutineSchedule, RoutineStamp and RoutineTask reuse RoutineId elements with separate
        /// request keys. For example, GetOrAdd&lt;RoutineId, RoutineTaskRequest&gt;() returns the
        /// same set as the RoutineTask property.
        /// </summary>
        public HashSet<RoutineId>? RoutineSchedule
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.RoutineScheduleRequest), out var value)
                ? (HashSet<RoutineId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.RoutineScheduleRequest)] = value;
        }
        public HashSet<RoutineId>? RoutineStamp
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.RoutineStampRequest), out var value)
                ? (HashSet<RoutineId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.RoutineStampRequest)] = value;
        }
        public HashSet<RoutineId>? RoutineTask
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.RoutineTaskRequest), out var value)
                ? (HashSet<RoutineId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.RoutineTaskRequest)] = value;
        }
        /// <summary>
        /// Unlike RoutineTask, this set uses its own RoutineTaskStatusId element type under
        /// RoutineTaskStatusRequest.
        /// </summary>
        public HashSet<RoutineTaskStatusId>? RoutineTaskStatus
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.RoutineTaskStatusRequest), out var value)
                ? (HashSet<RoutineTaskStatusId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.RoutineTaskStatusRequest)] = value;
        }
        /// <summary>
        /// Note, Notebook and NoteFolder each have their own id and request types, so their sets
        /// never share a key.
        /// </summary>
        public HashSet<NoteId>? Note
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.NoteRequest), out var value)
                ? (HashSet<NoteId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.NoteRequest)] = value;
        }
        public HashSet<NotebookId>? Notebook
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.NotebookRequest), out var value)
                ? (HashSet<NotebookId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.NotebookRequest)] = value;
        }
        public HashSet<NoteFolderId>? NoteFolder
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.NoteFolderRequest), out var value)
                ? (HashSet<NoteFolderId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.NoteFolderRequest)] = value;
        }
        /// <summary>
        /// Diary and Diarybook follow the same split: separate id types, separate request keys and
        /// independent sets.
        /// </summary>
        public HashSet<DiaryId>? Diary
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.DiaryRequest), out var value)
                ? (HashSet<DiaryId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.DiaryRequest)] = value;
        }
        public HashSet<DiarybookId>? Diarybook
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.DiarybookRequest), out var value)
                ? (HashSet<DiarybookId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.DiarybookRequest)] = value;
        }
        /// <summary>
        /// AttachmentFile and AttachmentFileSet are distinct entries. Assigning one does not touch
        /// the other or UserAttachmentFilePreference.
        /// </summary>
        public HashSet<AttachmentFileId>? AttachmentFile
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.AttachmentFileRequest), out var value)
                ? (HashSet<AttachmentFileId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.AttachmentFileRequest)] = value;
        }
        public HashSet<AttachmentFileSetId>? AttachmentFileSet
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.AttachmentFileSetRequest), out var value)
                ? (HashSet<AttachmentFileSetId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.AttachmentFileSetRequest)] = value;
        }
        public HashSet<UserAttachmentFilePreferenceId>? UserAttachmentFilePreference
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserAttachmentFilePreferenceRequest), out var value)
                ? (HashSet<UserAttachmentFilePreferenceId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserAttachmentFilePreferenceRequest)] = value;
        }
        /// <summary>
        /// Keyed by UserClientWidgetCountMetricsRequest. As with every setter, assigning here
        /// replaces any set added earlier through GetOrAdd for the same request type, and that
        /// set's ids are lost from this container.
        /// </summary>
        public HashSet<UserClientWidgetCountMetricsId>? UserClientWidgetCountMetrics
        {
            get => _sets.TryGetValue(typeof(Garvivik.Shared.Requests.Synchronization.UserClientWidgetCountMetricsRequest), out var value)
                ? (HashSet<UserClientWidgetCountMetricsId>)value
                : null;
            [param: DisallowNull]
            set => _sets[typeof(Garvivik.Shared.Requests.Synchronization.UserClientWidgetCountMetricsRequest)] = value;
        }
    }
}
