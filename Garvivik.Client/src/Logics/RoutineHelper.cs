/*
 * Turns stored routine data into a date provider, and a provider back into routine parameters.
 */
using Garvivik.Shared;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Logics
{
    public static class RoutineHelper
    {
        /// <summary>
        /// Rewrites count-based routines as date-based ones. A provider bounded only by the count
        /// gives the last date it reaches, and the stored end date is narrowed with Earlier against
        /// that date. The final provider is then built with a date finish. If the count produces no
        /// date, the day before the start is used, which places the end before the first repeat.
        /// </summary>
        public static IRoutineDateProvider ToRoutineDateProvider(this Repositories.RoutineData routineData)
        {
            var repeatSettings = RepeatSettingsBase.FromRepeatSettings(routineData.Interval, routineData.RepeatType,
                routineData.RepeatParameter1, routineData.RepeatParameter2);
            var repeatEndsOn = routineData.RepeatEndsOn;
            var repeatFinishType = routineData.FinishType;
            if (routineData.FinishType == RepeatFinishType.Count)
            {
                var countFinishSettings = new RoutineFinishSettings(RepeatFinishType.Count, repeatCount: routineData.RepeatCount, repeatEndsOn: null);
                var lastValidDate = repeatSettings.ToDateProvider(routineData.RepeatStartsOn, countFinishSettings).LastValidDate?.Item1
                    ?? routineData.RepeatStartsOn.AddDays(-1);
                repeatEndsOn = repeatEndsOn.Earlier(lastValidDate);
                repeatFinishType = RepeatFinishType.Date;
            }

            var finishSettings = new RoutineFinishSettings(repeatFinishType, repeatCount: null, repeatEndsOn: repeatEndsOn);
            return repeatSettings.ToDateProvider(routineData.RepeatStartsOn, finishSettings);
        }

        public static RoutineParameters ToRoutineParameters(this IRoutineDateProvider routineDateProvider)
        {
            return RoutineParameters.FromRoutineDateProvider(routineDateProvider);
        }
    }
}
