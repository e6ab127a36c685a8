/*
 * A schedule that carries an attached stamp: the constructor keeps the raw stamp data and wraps it
 * together with a back-reference to this schedule, and calendar updates pass that stamp data along
 * with the schedule's own data.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using System.Collections.Generic;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class StampSchedule : Schedule, IStampSchedule
    {
        [NotNull] private readonly ScheduleStampData _scheduleStampData;

        public ScheduleAttachedStamp Stamp { get; }

        /// <summary>
        /// Interface callers get the same ScheduleAttachedStamp object through the Stamp type.
        /// </summary>
        Stamp IStampSchedule.Stamp => Stamp;

        public StampSchedule([NotNull] ScheduleData scheduleData, ScheduleFamilyLabelData scheduleLabelData, [NotNull] IReadOnlyList<ScheduleReminderData> reminders, [NotNull] IReadOnlyList<AttachmentFileData> images,
            [NotNull] ScheduleStampData scheduleStampData)
            : base(scheduleData, scheduleLabelData, reminders, images)
        {
            _scheduleStampData = scheduleStampData;

            Stamp = new ScheduleAttachedStamp(scheduleStampData, this);
        }

        protected override void UpdateCalendar(ScheduleData scheduleData, ScheduleFamilyLabelData label, IReadOnlyList<ScheduleReminderData> reminders,
            IReadOnlyList<AttachmentFileData> attachmentFiles)
        {
            // The using block disposes the updater after AddOrUpdate, and the stamp data stored at
            // construction is passed so that the calendar entry keeps its stamp.
            using (var updater = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                updater.AddOrUpdate(scheduleData.ScheduleId, scheduleData, label, reminders,
                    attachmentFiles, _scheduleStampData);
            }
        }
    }
}
