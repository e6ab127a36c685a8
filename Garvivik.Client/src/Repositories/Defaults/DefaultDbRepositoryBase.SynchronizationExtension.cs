/*
 * Gives the inbound synchronization code read access to the local Realm database through an
 * explicit implementation of IInboundSyncRepositoryImpl, so these members can only be reached
 * through that interface. For each stored record type there is a pair of readers: one returns
 * every object of that type, the other only those whose SynchronizationState is not 255. Both
 * query the Realm held by the class and copy the matches into an array, so the caller gets a list
 * whose membership stays fixed after the call. A separate lookup maps a client task id to its
 * server task id by finding the local task by primary key.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    partial class DefaultDbRepositoryBase : IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// Realm's query provider applies the Where filter before AsEnumerable switches to
        /// in-memory LINQ. ToArray then enumerates once, so the count and order are fixed at call
        /// time even if later writes change which objects match. Any SynchronizationState other
        /// than 255 counts as not synchronized, and an empty store gives an empty array, not null.
        /// </summary>
        IReadOnlyList<StandaloneStampRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedStandaloneStampRealmObjects() => Realm.All<StandaloneStampRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        /// <summary>
        /// Same materialization without the filter, so the result is a superset of the filtered
        /// list taken at the same moment: for example, 5 stamps of which 2 have state 255 give 5
        /// here and 3 from the member above.
        /// </summary>
        IReadOnlyList<StandaloneStampRealmObjectV1> IInboundSyncRepositoryImpl.GetAllStandaloneStampRealmObjects() => Realm.All<StandaloneStampRealmObjectV1>().AsEnumerable().ToArray();
        
        /// <summary>
        /// Gives null when the task cannot be mapped to a server id, so callers must handle a
        /// missing mapping as a value rather than an exception.
        /// </summary>
        TaskId? IInboundSyncRepositoryImpl.ResolveClientTaskIdOrNull(ClientTaskId id)
        {
            // A default client id returns here before any database work, so Realm.Find is never
            // asked for the default key.
            if (id == default) return default(TaskId);

            // The raw value unwrapped from the client id is used as the task's primary key, and
            // Realm.Find returns null when no task has that key.
            var realmObject = Realm.Find<TaskRealmObjectV1>(ClientTaskId.UnsafeGetValue(id));
            // Both checks are needed, because the task may be missing locally or may exist without
            // a server id, and reading Value without the null check would throw.
            if (realmObject != null && realmObject.ServerTaskId != null) return new TaskId(realmObject.ServerTaskId.Value);
            // Reached for an unknown task or for one that has no server id yet, and the result is
            // null.
            return default;
        }
        /// <summary>
        /// Unlike the lookup above, this pair ignores ServerTaskId, so whether a task is treated as
        /// synchronized depends only on SynchronizationState.
        /// </summary>
        IReadOnlyList<TaskRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedTaskRealmObjects() => Realm.All<TaskRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        /// <summary>
        /// Includes tasks whether or not they have a server id.
        /// </summary>
        IReadOnlyList<TaskRealmObjectV1> IInboundSyncRepositoryImpl.GetAllTaskRealmObjects() => Realm.All<TaskRealmObjectV1>().AsEnumerable().ToArray();
        
        /// <summary>
        /// Each remaining pair repeats the same shape for another record type. If the interface
        /// gains a pair for a new type, both members must be added here in this pattern, since the
        /// class has to implement every interface member.
        /// </summary>
        IReadOnlyList<TaskFamilyLabelRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedTaskFamilyLabelRealmObjects() => Realm.All<TaskFamilyLabelRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<TaskFamilyLabelRealmObjectV1> IInboundSyncRepositoryImpl.GetAllTaskFamilyLabelRealmObjects() => Realm.All<TaskFamilyLabelRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<TaskReminderRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedTaskReminderRealmObjects() => Realm.All<TaskReminderRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<TaskReminderRealmObjectV1> IInboundSyncRepositoryImpl.GetAllTaskReminderRealmObjects() => Realm.All<TaskReminderRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserAppPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserAppPreferenceRealmObjects() => Realm.All<UserAppPreferenceRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserAppPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserAppPreferenceRealmObjects() => Realm.All<UserAppPreferenceRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserAttachmentFilePreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserAttachmentFilePreferenceRealmObjects() => Realm.All<UserAttachmentFilePreferenceRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserAttachmentFilePreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserAttachmentFilePreferenceRealmObjects() => Realm.All<UserAttachmentFilePreferenceRealmObjectV1>().AsEnumerable().ToArray();
        
        /// <summary>
        /// Each call runs a fresh query, so two calls in a row can return different lists if writes
        /// happen between them.
        /// </summary>
        IReadOnlyList<UserClientRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserClientRealmObjects() => Realm.All<UserClientRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserClientRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserClientRealmObjects() => Realm.All<UserClientRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserClientPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserClientPreferenceRealmObjects() => Realm.All<UserClientPreferenceRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserClientPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserClientPreferenceRealmObjects() => Realm.All<UserClientPreferenceRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserClientWidgetCountMetricsRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserClientWidgetCountMetricsRealmObjects() => Realm.All<UserClientWidgetCountMetricsRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserClientWidgetCountMetricsRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserClientWidgetCountMetricsRealmObjects() => Realm.All<UserClientWidgetCountMetricsRealmObjectV1>().AsEnumerable().ToArray();
        
        /// <summary>
        /// Every pair compares against the literal 255, so changing that value means editing each
        /// Where clause in this class.
        /// </summary>
        IReadOnlyList<UserDefaultAllDayReminderPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserDefaultAllDayReminderPreferenceRealmObjects() => Realm.All<UserDefaultAllDayReminderPreferenceRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserDefaultAllDayReminderPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserDefaultAllDayReminderPreferenceRealmObjects() => Realm.All<UserDefaultAllDayReminderPreferenceRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserDefaultCalendarLabelDefinitionPreferenceRealmObjects() => Realm.All<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserDefaultCalendarLabelDefinitionPreferenceRealmObjects() => Realm.All<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserDefaultScheduleReminderPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserDefaultScheduleReminderPreferenceRealmObjects() => Realm.All<UserDefaultScheduleReminderPreferenceRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserDefaultScheduleReminderPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserDefaultScheduleReminderPreferenceRealmObjects() => Realm.All<UserDefaultScheduleReminderPreferenceRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserExternalScheduleHistoryRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserExternalScheduleHistoryRealmObjects() => Realm.All<UserExternalScheduleHistoryRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserExternalScheduleHistoryRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserExternalScheduleHistoryRealmObjects() => Realm.All<UserExternalScheduleHistoryRealmObjectV1>().AsEnumerable().ToArray();
        
        /// <summary>
        /// No OrderBy is applied, so results arrive in whatever order Realm yields them, and
        /// callers should not depend on a particular order.
        /// </summary>
        IReadOnlyList<UserPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserPreferenceRealmObjects() => Realm.All<UserPreferenceRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserPreferenceRealmObjects() => Realm.All<UserPreferenceRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserReadOnlyCalendarPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserReadOnlyCalendarPreferenceRealmObjects() => Realm.All<UserReadOnlyCalendarPreferenceRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserReadOnlyCalendarPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserReadOnlyCalendarPreferenceRealmObjects() => Realm.All<UserReadOnlyCalendarPreferenceRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserRoutineFamilyPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserRoutineFamilyPreferenceRealmObjects() => Realm.All<UserRoutineFamilyPreferenceRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserRoutineFamilyPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserRoutineFamilyPreferenceRealmObjects() => Realm.All<UserRoutineFamilyPreferenceRealmObjectV1>().AsEnumerable().ToArray();
        
        /// <summary>
        /// History records get no date or range filter here, so the GetAll member reads the whole
        /// table into memory and its cost grows with the number of stored rows.
        /// </summary>
        IReadOnlyList<UserScheduleHistoryRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserScheduleHistoryRealmObjects() => Realm.All<UserScheduleHistoryRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserScheduleHistoryRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserScheduleHistoryRealmObjects() => Realm.All<UserScheduleHistoryRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserStampHistoryRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserStampHistoryRealmObjects() => Realm.All<UserStampHistoryRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserStampHistoryRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserStampHistoryRealmObjects() => Realm.All<UserStampHistoryRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserStampSetPositionRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserStampSetPositionRealmObjects() => Realm.All<UserStampSetPositionRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserStampSetPositionRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserStampSetPositionRealmObjects() => Realm.All<UserStampSetPositionRealmObjectV1>().AsEnumerable().ToArray();
        
        IReadOnlyList<UserTaskFamilyPositionRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserTaskFamilyPositionRealmObjects() => Realm.All<UserTaskFamilyPositionRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserTaskFamilyPositionRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserTaskFamilyPositionRealmObjects() => Realm.All<UserTaskFamilyPositionRealmObjectV1>().AsEnumerable().ToArray();
        
        /// <summary>
        /// All members read the Realm property of this class, and Realm instances are confined to
        /// the thread that opened them, so these calls must run on that thread.
        /// </summary>
        IReadOnlyList<UserTaskPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedUserTaskPreferenceRealmObjects() => Realm.All<UserTaskPreferenceRealmObjectV1>().Where(x => x.SynchronizationState != 255).AsEnumerable().ToArray();
        IReadOnlyList<UserTaskPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllUserTaskPreferenceRealmObjects() => Realm.All<UserTaskPreferenceRealmObjectV1>().AsEnumerable().ToArray();
    }
}
