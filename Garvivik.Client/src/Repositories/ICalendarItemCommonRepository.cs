/*
 * Declares the writes shared by calendar items: schedules, tasks and routines, plus the reminders,
 * labels, stamps and preferences attached to them. The Insert overload used is chosen at compile
 * time from the data type. Through this interface only TaskData can be updated, and each of the
 * four reminder kinds is deleted by its client id together with the current time.
 */
using System;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared;
using Realms;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface ICalendarItemCommonRepository : IAttachmentFileRepository, IDbRepository, System.IDisposable
    {
        /// <summary>
        /// Main rows return their new client ids; linked rows return nothing, so insert the owner
        /// first and use its id.
        /// </summary>
        ClientScheduleId Insert(ScheduleData data);
        ClientTaskId Insert(TaskData data);
        ClientRoutineId Insert(RoutineData data);
        void Insert(ScheduleReminderData data);
        void Insert(TaskReminderData data);
        void Insert(RoutineReminderData data);
        void Insert(AnomalyRoutineReminderData data);
        void Insert(ScheduleFamilyLabelData data);
        void Insert(RoutineScheduleData data);
        void Insert(ScheduleStampData data);
        void Insert(RoutineStampData data);
        void Insert(RoutineTaskData data);
        void Insert(TaskFamilyLabelData data);
        void Insert(UserRoutineFamilyPreferenceData data);
        void Insert(UserTaskFamilyPositionData data);
        void Insert(UserTaskPreferenceData data);
        void Update(TaskData data);
        /// <summary>
        /// Each reminder kind has its own id type, so a schedule reminder id can never reach the
        /// task reminder overload.
        /// </summary>
        void Delete(ClientScheduleReminderId id, JstClientDateTime now);
        void Delete(ClientTaskReminderId id, JstClientDateTime now);
        void Delete(ClientRoutineReminderId id, JstClientDateTime now);
        void Delete(ClientAnomalyRoutineReminderId id, JstClientDateTime now);
    }
}
