/*
 * Converts between raw numbers and the strongly typed id structs used across the program. Two
 * static dictionaries, keyed by id type, hold one delegate per type that wraps a raw int or long
 * into the id and another that reads it back. The generic Create and UnsafeGetValue look up the
 * delegate by typeof(TId), cast it to the exact Func shape and call it. The one-type-argument
 * overloads only fix the value type. RegisterNewTypes changes both dictionaries at run time, so
 * the types it adds work only after it has run; FormatTypeName is a separate helper that shortens
 * names.
 */
using System;
using System.Collections.Generic;

namespace Garvivik.Shared
{
    /// <summary>
    /// Both dictionaries are static fields, built in textual order before any member reads them,
    /// and every later call shares those two instances, including entries added by
    /// RegisterNewTypes. They are filled with index initializers, which use the indexer setter. A
    /// type listed twice in either initializer would therefore keep its later entry and not throw
    /// when the class loads.
    /// </summary>
    public static class ObjectId
    {
        /// <summary>
        /// Maps each id type to a factory taking its raw number. Most ids wrap a long, but UserId
        /// and the catalogue and shop ids wrap an int, so each entry's Func parameter type must
        /// match the wrapped value type.
        /// </summary>
        private static readonly Dictionary<Type, Delegate> _createFunctions = new Dictionary<Type, Delegate>
        {
            [typeof(AnomalyRoutineId)] = new Func<long, AnomalyRoutineId>(x => new AnomalyRoutineId(x)),
            [typeof(AnomalyRoutineReminderId)] = new Func<long, AnomalyRoutineReminderId>(x => new AnomalyRoutineReminderId(x)),
            [typeof(AttachmentFileId)] = new Func<long, AttachmentFileId>(x => new AttachmentFileId(x)),
            [typeof(AttachmentFileSetId)] = new Func<long, AttachmentFileSetId>(x => new AttachmentFileSetId(x)),
            [typeof(CalendarId)] = new Func<long, CalendarId>(x => new CalendarId(x)),
            [typeof(CalendarLabelDefinitionId)] = new Func<long, CalendarLabelDefinitionId>(x => new CalendarLabelDefinitionId(x)),
            [typeof(CalendarSetId)] = new Func<long, CalendarSetId>(x => new CalendarSetId(x)),
            [typeof(CalendarSetItemId)] = new Func<long, CalendarSetItemId>(x => new CalendarSetItemId(x)),
            [typeof(CalendarSetItemPositionId)] = new Func<long, CalendarSetItemPositionId>(x => new CalendarSetItemPositionId(x)),
            [typeof(DailyReminderPreferenceId)] = new Func<long, DailyReminderPreferenceId>(x => new DailyReminderPreferenceId(x)),
            [typeof(DiarybookId)] = new Func<long, DiarybookId>(x => new DiarybookId(x)),
            [typeof(DiaryId)] = new Func<long, DiaryId>(x => new DiaryId(x)),
            [typeof(ExternalCalendarId)] = new Func<long, ExternalCalendarId>(x => new ExternalCalendarId(x)),
            [typeof(NotebookId)] = new Func<long, NotebookId>(x => new NotebookId(x)),
            [typeof(NoteFolderId)] = new Func<long, NoteFolderId>(x => new NoteFolderId(x)),
            [typeof(NoteId)] = new Func<long, NoteId>(x => new NoteId(x)),
            [typeof(ProjectFolderId)] = new Func<long, ProjectFolderId>(x => new ProjectFolderId(x)),
            [typeof(ProjectGlobalLabelDefinitionId)] = new Func<long, ProjectGlobalLabelDefinitionId>(x => new ProjectGlobalLabelDefinitionId(x)),
            [typeof(ProjectId)] = new Func<long, ProjectId>(x => new ProjectId(x)),
            [typeof(RoutineId)] = new Func<long, RoutineId>(x => new RoutineId(x)),
            [typeof(RoutineReminderId)] = new Func<long, RoutineReminderId>(x => new RoutineReminderId(x)),
            [typeof(RoutineTaskStatusId)] = new Func<long, RoutineTaskStatusId>(x => new RoutineTaskStatusId(x)),
            [typeof(ScheduleFamilyLabelId)] = new Func<long, ScheduleFamilyLabelId>(x => new ScheduleFamilyLabelId(x)),
            [typeof(ScheduleId)] = new Func<long, ScheduleId>(x => new ScheduleId(x)),
            [typeof(ScheduleReminderId)] = new Func<long, ScheduleReminderId>(x => new ScheduleReminderId(x)),
            [typeof(ScheduleTemplateId)] = new Func<long, ScheduleTemplateId>(x => new ScheduleTemplateId(x)),
            [typeof(ScheduleTemplateLabelId)] = new Func<long, ScheduleTemplateLabelId>(x => new ScheduleTemplateLabelId(x)),
            [typeof(ScheduleTemplateReminderId)] = new Func<long, ScheduleTemplateReminderId>(x => new ScheduleTemplateReminderId(x)),
            [typeof(StandaloneStampId)] = new Func<long, StandaloneStampId>(x => new StandaloneStampId(x)),
            [typeof(TaskFamilyLabelId)] = new Func<long, TaskFamilyLabelId>(x => new TaskFamilyLabelId(x)),
            [typeof(TaskId)] = new Func<long, TaskId>(x => new TaskId(x)),
            [typeof(TaskReminderId)] = new Func<long, TaskReminderId>(x => new TaskReminderId(x)),
            [typeof(UserAttachmentFilePreferenceId)] = new Func<long, UserAttachmentFilePreferenceId>(x => new UserAttachmentFilePreferenceId(x)),
            [typeof(UserClientId)] = new Func<long, UserClientId>(x => new UserClientId(x)),
            [typeof(UserClientDeviceInformationMetricsId)] = new Func<long, UserClientDeviceInformationMetricsId>(x => new UserClientDeviceInformationMetricsId(x)),
            [typeof(UserClientStatisticsId)] = new Func<long, UserClientStatisticsId>(x => new UserClientStatisticsId(x)),
            [typeof(UserClientWidgetCountMetricsId)] = new Func<long, UserClientWidgetCountMetricsId>(x => new UserClientWidgetCountMetricsId(x)),
            [typeof(UserDefaultAllDayReminderPreferenceId)] = new Func<long, UserDefaultAllDayReminderPreferenceId>(x => new UserDefaultAllDayReminderPreferenceId(x)),
            [typeof(UserDefaultCalendarLabelDefinitionPreferenceId)] = new Func<long, UserDefaultCalendarLabelDefinitionPreferenceId>(x => new UserDefaultCalendarLabelDefinitionPreferenceId(x)),
            [typeof(UserDefaultScheduleReminderPreferenceId)] = new Func<long, UserDefaultScheduleReminderPreferenceId>(x => new UserDefaultScheduleReminderPreferenceId(x)),
            [typeof(UserExternalScheduleHistoryId)] = new Func<long, UserExternalScheduleHistoryId>(x => new UserExternalScheduleHistoryId(x)),
            [typeof(UserId)] = new Func<int, UserId>(x => new UserId(x)),
            [typeof(UserPlanStatusId)] = new Func<long, UserPlanStatusId>(x => new UserPlanStatusId(x)),
            [typeof(UserReadOnlyCalendarPreferenceId)] = new Func<long, UserReadOnlyCalendarPreferenceId>(x => new UserReadOnlyCalendarPreferenceId(x)),
            [typeof(UserRoutineFamilyPreferenceId)] = new Func<long, UserRoutineFamilyPreferenceId>(x => new UserRoutineFamilyPreferenceId(x)),
            [typeof(UserScheduleHistoryId)] = new Func<long, UserScheduleHistoryId>(x => new UserScheduleHistoryId(x)),
            [typeof(UserSpecialObjectReferenceId)] = new Func<long, UserSpecialObjectReferenceId>(x => new UserSpecialObjectReferenceId(x)),
            [typeof(UserStampHistoryId)] = new Func<long, UserStampHistoryId>(x => new UserStampHistoryId(x)),
            [typeof(UserStampSetPositionId)] = new Func<long, UserStampSetPositionId>(x => new UserStampSetPositionId(x)),
            [typeof(UserStampSetStatusId)] = new Func<long, UserStampSetStatusId>(x => new UserStampSetStatusId(x)),
            [typeof(UserTaskFamilyPositionId)] = new Func<long, UserTaskFamilyPositionId>(x => new UserTaskFamilyPositionId(x)),
            [typeof(UserTaskPreferenceId)] = new Func<long, UserTaskPreferenceId>(x => new UserTaskPreferenceId(x)),
            [typeof(UserThemeStatusId)] = new Func<long, UserThemeStatusId>(x => new UserThemeStatusId(x)),
            [typeof(AdDisplayRatioId)] = new Func<int, AdDisplayRatioId>(x => new AdDisplayRatioId(x)),
            [typeof(AdRemovalCommodityId)] = new Func<int, AdRemovalCommodityId>(x => new AdRemovalCommodityId(x)),
            [typeof(BillingPlatformId)] = new Func<int, BillingPlatformId>(x => new BillingPlatformId(x)),
            [typeof(BuiltinStampSetMasterId)] = new Func<int, BuiltinStampSetMasterId>(x => new BuiltinStampSetMasterId(x)),
            [typeof(MasterNotificationFeedMasterId)] = new Func<int, MasterNotificationFeedMasterId>(x => new MasterNotificationFeedMasterId(x)),
            [typeof(PlanCommodityId)] = new Func<int, PlanCommodityId>(x => new PlanCommodityId(x)),
            [typeof(PlanFeatureMapId)] = new Func<int, PlanFeatureMapId>(x => new PlanFeatureMapId(x)),
            [typeof(PlanId)] = new Func<int, PlanId>(x => new PlanId(x)),
            [typeof(PredefinedContentUriId)] = new Func<int, PredefinedContentUriId>(x => new PredefinedContentUriId(x)),
            [typeof(ReadOnlyCalendarId)] = new Func<long, ReadOnlyCalendarId>(x => new ReadOnlyCalendarId(x)),
            [typeof(ReadOnlyScheduleId)] = new Func<long, ReadOnlyScheduleId>(x => new ReadOnlyScheduleId(x)),
            [typeof(ShopExternalLinkTemplateId)] = new Func<int, ShopExternalLinkTemplateId>(x => new ShopExternalLinkTemplateId(x)),
            [typeof(StampId)] = new Func<int, StampId>(x => new StampId(x)),
            [typeof(StampSetCommodityId)] = new Func<int, StampSetCommodityId>(x => new StampSetCommodityId(x)),
            [typeof(StampSetCommoditySKUId)] = new Func<int, StampSetCommoditySKUId>(x => new StampSetCommoditySKUId(x)),
            [typeof(StampSetContentId)] = new Func<int, StampSetContentId>(x => new StampSetContentId(x)),
            [typeof(StampSetId)] = new Func<int, StampSetId>(x => new StampSetId(x)),
            [typeof(StampShopExternalLinkId)] = new Func<int, StampShopExternalLinkId>(x => new StampShopExternalLinkId(x)),
            [typeof(StampShopId)] = new Func<int, StampShopId>(x => new StampShopId(x)),
            [typeof(ThemeCommodityId)] = new Func<int, ThemeCommodityId>(x => new ThemeCommodityId(x)),
            [typeof(ThemeCommoditySKUId)] = new Func<int, ThemeCommoditySKUId>(x => new ThemeCommoditySKUId(x)),
            [typeof(ThemeId)] = new Func<int, ThemeId>(x => new ThemeId(x)),
            [typeof(ThemeShopExternalLinkId)] = new Func<int, ThemeShopExternalLinkId>(x => new ThemeShopExternalLinkId(x)),
            [typeof(ThemeShopId)] = new Func<int, ThemeShopId>(x => new ThemeShopId(x)),
        };

        /// <summary>
        /// Reverse of _createFunctions. Every type registered there should also appear here with
        /// the same value type, so an id can be built from a number and read back.
        /// </summary>
        private static readonly Dictionary<Type, Delegate> _getValueFunctions = new Dictionary<Type, Delegate>
        {
            [typeof(AnomalyRoutineId)] = new Func<AnomalyRoutineId, long>(AnomalyRoutineId.UnsafeGetValue),
            [typeof(AnomalyRoutineReminderId)] = new Func<AnomalyRoutineReminderId, long>(AnomalyRoutineReminderId.UnsafeGetValue),
            [typeof(AttachmentFileId)] = new Func<AttachmentFileId, long>(AttachmentFileId.UnsafeGetValue),
            [typeof(AttachmentFileSetId)] = new Func<AttachmentFileSetId, long>(AttachmentFileSetId.UnsafeGetValue),
            [typeof(CalendarId)] = new Func<CalendarId, long>(CalendarId.UnsafeGetValue),
            [typeof(CalendarLabelDefinitionId)] = new Func<CalendarLabelDefinitionId, long>(CalendarLabelDefinitionId.UnsafeGetValue),
            [typeof(CalendarSetId)] = new Func<CalendarSetId, long>(CalendarSetId.UnsafeGetValue),
            [typeof(CalendarSetItemId)] = new Func<CalendarSetItemId, long>(CalendarSetItemId.UnsafeGetValue),
            [typeof(CalendarSetItemPositionId)] = new Func<CalendarSetItemPositionId, long>(CalendarSetItemPositionId.UnsafeGetValue),
            [typeof(DailyReminderPreferenceId)] = new Func<DailyReminderPreferenceId, long>(DailyReminderPreferenceId.UnsafeGetValue),
            [typeof(DiarybookId)] = new Func<DiarybookId, long>(DiarybookId.UnsafeGetValue),
            [typeof(DiaryId)] = new Func<DiaryId, long>(DiaryId.UnsafeGetValue),
            [typeof(ExternalCalendarId)] = new Func<ExternalCalendarId, long>(ExternalCalendarId.UnsafeGetValue),
            [typeof(NotebookId)] = new Func<NotebookId, long>(NotebookId.UnsafeGetValue),
            [typeof(NoteFolderId)] = new Func<NoteFolderId, long>(NoteFolderId.UnsafeGetValue),
            [typeof(NoteId)] = new Func<NoteId, long>(NoteId.UnsafeGetValue),
            [typeof(ProjectFolderId)] = new Func<ProjectFolderId, long>(ProjectFolderId.UnsafeGetValue),
            [typeof(ProjectGlobalLabelDefinitionId)] = new Func<ProjectGlobalLabelDefinitionId, long>(ProjectGlobalLabelDefinitionId.UnsafeGetValue),
            [typeof(ProjectId)] = new Func<ProjectId, long>(ProjectId.UnsafeGetValue),
            [typeof(RoutineId)] = new Func<RoutineId, long>(RoutineId.UnsafeGetValue),
            [typeof(RoutineReminderId)] = new Func<RoutineReminderId, long>(RoutineReminderId.UnsafeGetValue),
            [typeof(RoutineTaskStatusId)] = new Func<RoutineTaskStatusId, long>(RoutineTaskStatusId.UnsafeGetValue),
            [typeof(ScheduleFamilyLabelId)] = new Func<ScheduleFamilyLabelId, long>(ScheduleFamilyLabelId.UnsafeGetValue),
            [typeof(ScheduleId)] = new Func<ScheduleId, long>(ScheduleId.UnsafeGetValue),
            [typeof(ScheduleReminderId)] = new Func<ScheduleReminderId, long>(ScheduleReminderId.UnsafeGetValue),
            [typeof(ScheduleTemplateId)] = new Func<ScheduleTemplateId, long>(ScheduleTemplateId.UnsafeGetValue),
            [typeof(ScheduleTemplateLabelId)] = new Func<ScheduleTemplateLabelId, long>(ScheduleTemplateLabelId.UnsafeGetValue),
            [typeof(ScheduleTemplateReminderId)] = new Func<ScheduleTemplateReminderId, long>(ScheduleTemplateReminderId.UnsafeGetValue),
            [typeof(StandaloneStampId)] = new Func<StandaloneStampId, long>(StandaloneStampId.UnsafeGetValue),
            [typeof(TaskFamilyLabelId)] = new Func<TaskFamilyLabelId, long>(TaskFamilyLabelId.UnsafeGetValue),
            [typeof(TaskId)] = new Func<TaskId, long>(TaskId.UnsafeGetValue),
            [typeof(TaskReminderId)] = new Func<TaskReminderId, long>(TaskReminderId.UnsafeGetValue),
            [typeof(UserAttachmentFilePreferenceId)] = new Func<UserAttachmentFilePreferenceId, long>(UserAttachmentFilePreferenceId.UnsafeGetValue),
            [typeof(UserClientId)] = new Func<UserClientId, long>(UserClientId.UnsafeGetValue),
            [typeof(UserClientDeviceInformationMetricsId)] = new Func<UserClientDeviceInformationMetricsId, long>(UserClientDeviceInformationMetricsId.UnsafeGetValue),
            [typeof(UserClientStatisticsId)] = new Func<UserClientStatisticsId, long>(UserClientStatisticsId.UnsafeGetValue),
            [typeof(UserClientWidgetCountMetricsId)] = new Func<UserClientWidgetCountMetricsId, long>(UserClientWidgetCountMetricsId.UnsafeGetValue),
            [typeof(UserDefaultAllDayReminderPreferenceId)] = new Func<UserDefaultAllDayReminderPreferenceId, long>(UserDefaultAllDayReminderPreferenceId.UnsafeGetValue),
            [typeof(UserDefaultCalendarLabelDefinitionPreferenceId)] = new Func<UserDefaultCalendarLabelDefinitionPreferenceId, long>(UserDefaultCalendarLabelDefinitionPreferenceId.UnsafeGetValue),
            [typeof(UserDefaultScheduleReminderPreferenceId)] = new Func<UserDefaultScheduleReminderPreferenceId, long>(UserDefaultScheduleReminderPreferenceId.UnsafeGetValue),
            [typeof(UserExternalScheduleHistoryId)] = new Func<UserExternalScheduleHistoryId, long>(UserExternalScheduleHistoryId.UnsafeGetValue),
            [typeof(UserId)] = new Func<UserId, int>(UserId.UnsafeGetValue),
            [typeof(UserPlanStatusId)] = new Func<UserPlanStatusId, long>(UserPlanStatusId.UnsafeGetValue),
            [typeof(UserReadOnlyCalendarPreferenceId)] = new Func<UserReadOnlyCalendarPreferenceId, long>(UserReadOnlyCalendarPreferenceId.UnsafeGetValue),
            [typeof(UserRoutineFamilyPreferenceId)] = new Func<UserRoutineFamilyPreferenceId, long>(UserRoutineFamilyPreferenceId.UnsafeGetValue),
            [typeof(UserScheduleHistoryId)] = new Func<UserScheduleHistoryId, long>(UserScheduleHistoryId.UnsafeGetValue),
            [typeof(UserSpecialObjectReferenceId)] = new Func<UserSpecialObjectReferenceId, long>(UserSpecialObjectReferenceId.UnsafeGetValue),
            [typeof(UserStampHistoryId)] = new Func<UserStampHistoryId, long>(UserStampHistoryId.UnsafeGetValue),
            [typeof(UserStampSetPositionId)] = new Func<UserStampSetPositionId, long>(UserStampSetPositionId.UnsafeGetValue),
            [typeof(UserStampSetStatusId)] = new Func<UserStampSetStatusId, long>(UserStampSetStatusId.UnsafeGetValue),
            [typeof(UserTaskFamilyPositionId)] = new Func<UserTaskFamilyPositionId, long>(UserTaskFamilyPositionId.UnsafeGetValue),
            [typeof(UserTaskPreferenceId)] = new Func<UserTaskPreferenceId, long>(UserTaskPreferenceId.UnsafeGetValue),
            [typeof(UserThemeStatusId)] = new Func<UserThemeStatusId, long>(UserThemeStatusId.UnsafeGetValue),
            [typeof(AdDisplayRatioId)] = new Func<AdDisplayRatioId, int>(AdDisplayRatioId.UnsafeGetValue),
            [typeof(AdRemovalCommodityId)] = new Func<AdRemovalCommodityId, int>(AdRemovalCommodityId.UnsafeGetValue),
            [typeof(BillingPlatformId)] = new Func<BillingPlatformId, int>(BillingPlatformId.UnsafeGetValue),
            [typeof(BuiltinStampSetMasterId)] = new Func<BuiltinStampSetMasterId, int>(BuiltinStampSetMasterId.UnsafeGetValue),
            [typeof(MasterNotificationFeedMasterId)] = new Func<MasterNotificationFeedMasterId, int>(MasterNotificationFeedMasterId.UnsafeGetValue),
            [typeof(PlanCommodityId)] = new Func<PlanCommodityId, int>(PlanCommodityId.UnsafeGetValue),
            [typeof(PlanFeatureMapId)] = new Func<PlanFeatureMapId, int>(PlanFeatureMapId.UnsafeGetValue),
            [typeof(PlanId)] = new Func<PlanId, int>(PlanId.UnsafeGetValue),
            [typeof(PredefinedContentUriId)] = new Func<PredefinedContentUriId, int>(PredefinedContentUriId.UnsafeGetValue),
            [typeof(ReadOnlyCalendarId)] = new Func<ReadOnlyCalendarId, long>(ReadOnlyCalendarId.UnsafeGetValue),
            [typeof(ReadOnlyScheduleId)] = new Func<ReadOnlyScheduleId, long>(ReadOnlyScheduleId.UnsafeGetValue),
            [typeof(ShopExternalLinkTemplateId)] = new Func<ShopExternalLinkTemplateId, int>(ShopExternalLinkTemplateId.UnsafeGetValue),
            [typeof(StampId)] = new Func<StampId, int>(StampId.UnsafeGetValue),
            [typeof(StampSetCommodityId)] = new Func<StampSetCommodityId, int>(StampSetCommodityId.UnsafeGetValue),
            [typeof(StampSetCommoditySKUId)] = new Func<StampSetCommoditySKUId, int>(StampSetCommoditySKUId.UnsafeGetValue),
            [typeof(StampSetContentId)] = new Func<StampSetContentId, int>(StampSetContentId.UnsafeGetValue),
            [typeof(StampSetId)] = new Func<StampSetId, int>(StampSetId.UnsafeGetValue),
            [typeof(StampShopExternalLinkId)] = new Func<StampShopExternalLinkId, int>(StampShopExternalLinkId.UnsafeGetValue),
            [typeof(StampShopId)] = new Func<StampShopId, int>(StampShopId.UnsafeGetValue),
            [typeof(ThemeCommodityId)] = new Func<ThemeCommodityId, int>(ThemeCommodityId.UnsafeGetValue),
            [typeof(ThemeCommoditySKUId)] = new Func<ThemeCommoditySKUId, int>(ThemeCommoditySKUId.UnsafeGetValue),
            [typeof(ThemeId)] = new Func<ThemeId, int>(ThemeId.UnsafeGetValue),
            [typeof(ThemeShopExternalLinkId)] = new Func<ThemeShopExternalLinkId, int>(ThemeShopExternalLinkId.UnsafeGetValue),
            [typeof(ThemeShopId)] = new Func<ThemeShopId, int>(ThemeShopId.UnsafeGetValue),
        };

        /// <summary>
        /// Builds a typed id from a raw value through the registry.
        /// </summary>
        public static TId Create<TId, TValue>(TValue value)
            where TId : struct, IObjectId<TValue>
            where TValue : struct, IComparable<TValue>, IEquatable<TValue>
        {
            // Going through a typed Func avoids DynamicInvoke, so the value is not boxed and no
            // reflection runs per call.
            return (
                (Func<TValue, TId>)_createFunctions[typeof(TId)]
            )(value);
        }

        /// <summary>
        /// Convenience overload for long-valued ids, so callers write Create&lt;TaskId&gt;(5L)
        /// without naming the value type.
        /// </summary>
        public static TId Create<TId>(long value)
            where TId : struct, IObjectId<long>
        {
            // Example: Create<TaskId>(5L) forwards to Create<TaskId, long>, which looks up
            // typeof(TaskId), casts the stored delegate to Func<long, TaskId> and returns new
            // TaskId(5). A TId with no entry in the create map makes the dictionary indexer throw
            // KeyNotFoundException. The compiler cannot catch this, because the constraint checks
            // only the interface and not whether the type is registered.
            return Create<TId, long>(value);
        }

        /// <summary>
        /// Same as above for int-valued ids. Overload resolution picks this one from the argument
        /// type, and the constraint keeps a long-valued TId out.
        /// </summary>
        public static TId Create<TId>(int value)
            where TId : struct, IObjectId<int>
        {
            // Example: Create<UserId>(7) reaches Create<UserId, int>, finds the Func<int, UserId>
            // entry and returns new UserId(7). The value type in each registry entry must match
            // the IObjectId<TValue> that the struct implements. An int-valued id registered with a
            // Func<long, ...> would make this call fail at the cast.
            return Create<TId, int>(value);
        }

        /// <summary>
        /// Reads the raw number back out of an id. Same failure modes as Create: a missing entry or
        /// a mismatched value type throws.
        /// </summary>
        public static TValue UnsafeGetValue<TId, TValue>(TId id)
            where TId : struct, IObjectId<TValue>
            where TValue : struct, IComparable<TValue>, IEquatable<TValue>
        {
            // The cast requires the stored delegate to be exactly Func<TId, TValue>. Delegate
            // variance does not apply to value types, so a Func<TaskId, long> is never accepted as
            // any other Func. An entry of the wrong shape, which RegisterNewTypes does not check,
            // throws InvalidCastException here. A TId missing from this map throws
            // KeyNotFoundException, even when the create map has it.
            return (
                (Func<TId, TValue>)_getValueFunctions[typeof(TId)]
            )(id);
        }

        /// <summary>
        /// Covers only long-valued ids. An int-valued id such as UserId needs the two-argument
        /// form, UnsafeGetValue&lt;UserId, int&gt;.
        /// </summary>
        public static long UnsafeGetValue<TId>(TId id)
            where TId : struct, IObjectId<long>
        {
            // TId is inferred from the argument, so UnsafeGetValue(id) needs no type arguments.
            // For an id made by Create<TaskId>(5L), this forwards to UnsafeGetValue<TaskId, long>
            // and returns the result of the Func<TaskId, long> entry, which wraps
            // TaskId.UnsafeGetValue.
            return UnsafeGetValue<TId, long>(id);
        }

        /// <summary>
        /// These properties return the zero value of each id type. They only carry a type, for
        /// example to pick a generic overload, and never name a real record.
        /// </summary>
        public static AnomalyRoutineId AnomalyRoutine => default;

        /// <summary>
        /// These getters return default instead of calling Create, so they never touch the
        /// dictionaries and would work even for a type with no registry entry. Only some id types
        /// have a marker here, and adding one needs no entry in either map. Each read yields a
        /// fresh copy of the zero struct, so comparing against a marker is a comparison with that
        /// type's default id.
        /// </summary>
        public static CalendarId Calendar => default;

        public static CalendarLabelDefinitionId CalendarLabelDefinition => default;

        public static CalendarSetId CalendarSet => default;

        public static DiarybookId Diarybook => default;

        public static DiaryId Diary => default;

        public static ExternalCalendarId ExternalCalendar => default;

        public static NotebookId Notebook => default;

        public static NoteFolderId NoteFolder => default;

        public static NoteId Note => default;

        public static ProjectFolderId ProjectFolder => default;

        public static ProjectId Project => default;

        public static RoutineId Routine => default;

        public static ScheduleId Schedule => default;

        public static TaskId Task => default;

        public static ReadOnlyCalendarId ReadOnlyCalendar => default;

        /// <summary>
        /// Adds or replaces entries in both registries. An existing key is overwritten, so the last
        /// registration for a type wins.
        /// </summary>
        public static object RegisterNewTypes
        (
            IDictionary<Type, Delegate> createFunctions,
            IDictionary<Type, Delegate> getValueFunctions
        )
        {
            // Create entries are copied first and getValue entries second. If getValueFunctions is
            // null, the second foreach throws only after the create map has already changed; if
            // createFunctions is null, nothing changes before the throw. Nothing here checks that
            // a delegate is a Func whose parameter and return types match its key. A mismatch is
            // stored without error and shows up only when Create or UnsafeGetValue casts it.
            foreach (var createFunction in createFunctions)
            {
                // Indexer assignment does not throw on an existing key the way Dictionary.Add
                // would. A key that is already registered, including a built-in one such as
                // typeof(TaskId), therefore has its delegate replaced.
                _createFunctions[createFunction.Key] = createFunction.Value;
            }

            // The two maps are filled independently, and nothing requires the same keys in both. A
            // type passed only in createFunctions can be built by Create, but UnsafeGetValue on it
            // throws KeyNotFoundException. The reverse case leaves Create failing the same way.
            foreach (var getValueFunction in getValueFunctions)
            {
                // A registered type whose value type is neither int nor long works only with the
                // two-type-argument Create and UnsafeGetValue. The one-type-argument overloads are
                // fixed to int or long.
                _getValueFunctions[getValueFunction.Key] = getValueFunction.Value;
            }

            // The returned object carries no state.
            return new object();
        }

        /// <summary>
        /// Shortens type names that begin with "Client" by swapping that prefix for a single marker
        /// character. For example, "ClientTask" becomes "𝓒Task"; any other name is returned
        /// unchanged.
        /// </summary>
        internal static string FormatTypeName(Type t)
        {
            // Type.Name carries no namespace or declaring type, and for a generic type it keeps
            // the arity suffix, so a generic ClientFoo<T> comes out as the marker followed by
            // Foo`1. The prefix test is case-sensitive, so a name starting with lowercase client
            // is returned unchanged. The marker lies outside the Basic Multilingual Plane and
            // takes two UTF-16 chars, so a shortened name is four chars shorter: ClientTask, 10
            // chars, becomes a 6-char string. A null t throws NullReferenceException here.
            var tName = t.Name;
            // Ordinal comparison keeps the prefix test independent of the current culture.
            if (!tName.StartsWith("Client", StringComparison.Ordinal)) return tName;
            // Substring(6) drops exactly the six characters of "Client". A type named just
            // "Client" yields the marker alone.
            return "𝓒" + tName.Substring(6);
        }
    }
}
