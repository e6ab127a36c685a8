/*
 * Write-side repository for calendar items. It inserts schedules, tasks and routines together with
 * their reminders, family labels, stamps, routine links and user preferences. It also updates
 * tasks and deletes the four reminder kinds. Each method passes its argument straight to a
 * base-class helper, and the data or id type picks the overload and so the helper that runs.
 * Because the class derives from DefaultAttachmentFileRepository, the attachment lookups and
 * upload tracking of that class are also available on this object.
 */
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    // ReSharper disable once InconsistentNaming
    internal class DefaultCalendarItemCommonRepository : DefaultAttachmentFileRepository, ICalendarItemCommonRepository
    {
        #region DefaultDbRepositoryBase

        public DefaultCalendarItemCommonRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        #endregion

        /// <summary>
        /// Only the schedule, task and routine inserts hand back the new client id; every other
        /// insert in this class returns nothing to the caller.
        /// </summary>
        public ClientScheduleId Insert(ScheduleData data)
        {
            return this.InsertData(data);
        }

        public ClientTaskId Insert(TaskData data)
        {
            return this.InsertData(data);
        }

        public ClientRoutineId Insert(RoutineData data)
        {
            return this.InsertData(data);
        }

        public void Insert(ScheduleReminderData data)
        {
            this.InsertData(data);
        }

        public void Insert(TaskReminderData data)
        {
            this.InsertData(data);
        }

        public void Insert(ScheduleFamilyLabelData data)
        {
            this.InsertData(data);
        }

        public void Insert(RoutineScheduleData data)
        {
            this.InsertData(data);
        }

        public void Insert(ScheduleStampData data)
        {
            this.InsertData(data);
        }

        public void Insert(RoutineStampData data)
        {
            this.InsertData(data);
        }

        public void Insert(RoutineTaskData data)
        {
            this.InsertData(data);
        }

        public void Insert(TaskFamilyLabelData data)
        {
            this.InsertData(data);
        }

        public void Insert(UserRoutineFamilyPreferenceData data)
        {
            this.InsertData(data);
        }

        public void Insert(UserTaskFamilyPositionData data)
        {
            this.InsertData(data);
        }

        public void Insert(UserTaskPreferenceData data)
        {
            this.InsertData(data);
        }

        public void Insert(RoutineReminderData data)
        {
            this.InsertData(data);
        }

        public void Insert(AnomalyRoutineReminderData data)
        {
            this.InsertData(data);
        }

        /// <summary>
        /// Tasks are the only item kind this class updates; schedules and routines have inserts
        /// here but no update.
        /// </summary>
        public void Update(TaskData data)
        {
            this.UpdateData(data);
        }

        /// <summary>
        /// Each delete passes the caller's timestamp through along with the id, and the reminder
        /// kind to delete is chosen by the id's type.
        /// </summary>
        public void Delete(ClientScheduleReminderId id, JstClientDateTime now)
        {
            this.DeleteScheduleReminder(id, now);
        }

        public void Delete(ClientTaskReminderId id, JstClientDateTime now)
        {
            this.DeleteTaskReminder(id, now);
        }

        public void Delete(ClientRoutineReminderId id, JstClientDateTime now)
        {
            this.DeleteRoutineReminder(id, now);
        }

        public void Delete(ClientAnomalyRoutineReminderId id, JstClientDateTime now)
        {
            this.DeleteAnomalyRoutineReminder(id, now);
        }
    }
}
