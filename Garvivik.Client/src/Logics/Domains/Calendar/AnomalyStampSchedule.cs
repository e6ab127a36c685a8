/*
 * Wraps stamp data in an AnomalyRoutineItemAttachedStamp bound to this schedule, after the base
 * schedule is built from the same routine, preference, label, reminder and image data. The two
 * constructors differ only in whether the stamp comes from routine or anomaly-routine stamp data.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

using Garvivik.Client.Repositories;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// 通常のスタンプ予定。
    /// </summary>
    public class AnomalyStampSchedule : AnomalySchedule, IStampSchedule
    {

        /// <inheritdoc/>
        public Stamp Stamp { get; }

        /// <inheritdoc/>
        public AnomalyStampSchedule([NotNull] Routine routine, [NotNull] AnomalyRoutineData anomalyRoutineData, UserRoutineFamilyPreferenceData? anomalyPreferenceData, [NotNull] AnomalyScheduleData anomalyScheduleData, ScheduleFamilyLabelData? anomalyLabelData, IReadOnlyList<AnomalyRoutineReminderData> anomalyReminders, IReadOnlyList<AttachmentFileData> anomalyImages, [NotNull] RoutineStampData stamp)
            : base(routine, anomalyRoutineData, anomalyPreferenceData, anomalyScheduleData, anomalyLabelData, anomalyReminders, anomalyImages)
        {
            // Term is read here, after the base constructor has set it. The stamp gets this
            // schedule and only the calendar day of the start, so a start at 09:30 passes that day
            // at midnight.
            Stamp = new AnomalyRoutineItemAttachedStamp(stamp, this, Term.StartsAt.Date);
        }

        /// <inheritdoc/>
        public AnomalyStampSchedule([NotNull] Routine routine, [NotNull] AnomalyRoutineData anomalyRoutineData, UserRoutineFamilyPreferenceData? anomalyPreferenceData, [NotNull] AnomalyScheduleData anomalyScheduleData, ScheduleFamilyLabelData? anomalyLabelData, IReadOnlyList<AnomalyRoutineReminderData> anomalyReminders, IReadOnlyList<AttachmentFileData> anomalyImages, [NotNull] AnomalyRoutineStampData stamp)
            : base(routine, anomalyRoutineData, anomalyPreferenceData, anomalyScheduleData, anomalyLabelData, anomalyReminders, anomalyImages)
        {
            // The compiler picks this overload when the stamp's static type is
            // AnomalyRoutineStampData. Otherwise it builds the stamp the same way as the other
            // constructor.
            Stamp = new AnomalyRoutineItemAttachedStamp(stamp, this, Term.StartsAt.Date);
        }
    }
}
