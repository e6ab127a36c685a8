/*
 * Holds one routine's repeat rule in flat, editable form: an enabled flag, an interval, a repeat
 * type, two encoded parameters and an optional end date. A rule enters either from a date provider
 * or as a disabled instance. When the routine's date moves, Update rebuilds the two parameters
 * from a settings object of the matching type. GetRepeatSettings and GetFinishSettings decode the
 * flat values back into settings objects. IsSameParameters and Clone let callers snapshot a rule
 * and detect edits.
 */
using System;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics
{
    public class RoutineParameters
    {
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Update passes this unchanged into every settings object it rebuilds, so only the
        /// day-dependent parameters change when the date moves.
        /// </summary>
        public int Interval { get; set; }
        public RepeatType RepeatType { get; set; }
        /// <summary>
        /// The two parameters are never edited piece by piece. Update overwrites both from a
        /// freshly built settings object, and GetRepeatSettings decodes them together with Interval
        /// and RepeatType.
        /// </summary>
        public int? RepeatParameter1 { get; set; }
        public int? RepeatParameter2 { get; set; }
        public UserDate? RepeatEndsOn { get; set; }

        /// <summary>
        /// Only finish types other than Count are accepted. A count-based end can't be held
        /// here, so this throws rather than silently dropping the count.
        /// </summary>
        public static RoutineParameters FromRoutineDateProvider(IRoutineDateProvider routineDateProvider)
        {
            if (routineDateProvider.FinishSettings.FinishType == RepeatFinishType.Count)
                throw new InvalidOperationException($"Yeso 初期リリース版では FinishType '{routineDateProvider.FinishSettings.FinishType}' はサポートされません。");

            // Any instance built from a provider is enabled. RepeatEndsOn is copied as is, so a
            // provider with no end date yields null, which GetFinishSettings later reports as no
            // finish.
            return new RoutineParameters
            {
                IsEnabled = true,
                Interval = routineDateProvider.RepeatSettings.RepeatInterval,
                RepeatType = routineDateProvider.RepeatSettings.RepeatType,
                RepeatParameter1 = routineDateProvider.RepeatSettings.RepeatParameter1,
                RepeatParameter2 = routineDateProvider.RepeatSettings.RepeatParameter2,
                RepeatEndsOn = routineDateProvider.FinishSettings.RepeatEndsOn,
            };
        }

        /// <summary>
        /// A new instance is built on every read, so callers can change the result without
        /// affecting one another. Every field except IsEnabled keeps its default value.
        /// </summary>
        public static RoutineParameters Disable => new RoutineParameters { IsEnabled = false };

        /// <summary>
        /// Adjusts the encoded parameters after the routine's date moves from beforeDate to
        /// afterDate. A disabled rule is left untouched.
        /// </summary>
        public void Update(UserDate? beforeDate, UserDate afterDate)
        {
            if (!IsEnabled) return;

            switch (RepeatType)
            {
                // No parameter depends on the date for this type, so nothing is rewritten.
                case RepeatType.Daily:
                    break;
                case RepeatType.Weekly:
                {
                    // The day of beforeDate is cleared and the day of afterDate is added, and any
                    // other chosen days are kept. For example, Mon|Wed moved from a Monday to a
                    // Friday becomes Wed|Fri.
                    if (GetRepeatSettings() is WeeklyRepeatSettings repeatSettings)
                    {
                        var dayOfWeeks = repeatSettings.DayOfWeek;
                        if (beforeDate != null) dayOfWeeks &= ~beforeDate.Value.DayOfWeek.ToDayOfWeeks();
                        dayOfWeeks |= afterDate.DayOfWeek.ToDayOfWeeks();
                        var newSettings = new WeeklyRepeatSettings(Interval, dayOfWeeks);
                        RepeatParameter1 = newSettings.RepeatParameter1;
                        RepeatParameter2 = newSettings.RepeatParameter2;
                    }
                    else
                    {
                        // If the stored values don't decode to weekly settings, the day set is
                        // reset to afterDate's day alone.
                        var newSettings = new WeeklyRepeatSettings(Interval, afterDate.DayOfWeek.ToDayOfWeeks());
                        RepeatParameter1 = newSettings.RepeatParameter1;
                        RepeatParameter2 = newSettings.RepeatParameter2;
                    }
                    break;
                }
                case RepeatType.MonthlyDay:
                {
                    // In this case and the following ones, the new parameters come only from
                    // afterDate and Interval; beforeDate plays no part.
                    var newSettings = new MonthlyDayRepeatSettings(Interval, afterDate);
                    RepeatParameter1 = newSettings.RepeatParameter1;
                    RepeatParameter2 = newSettings.RepeatParameter2;
                    break;
                }
                case RepeatType.MonthlyDayOfWeek:
                {
                    var newSettings = new MonthlyDayOfWeekRepeatSettings(Interval, afterDate);
                    RepeatParameter1 = newSettings.RepeatParameter1;
                    RepeatParameter2 = newSettings.RepeatParameter2;
                    break;
                }
                case RepeatType.Yearly:
                {
                    var newSettings = new YearlyRepeatSettings(Interval, afterDate);
                    RepeatParameter1 = newSettings.RepeatParameter1;
                    RepeatParameter2 = newSettings.RepeatParameter2;
                    break;
                }
                case RepeatType.MonthlyReverseDayOfWeek:
                {
                    var newSettings = new MonthlyReverseDayOfWeekRepeatSettings(Interval, afterDate);
                    RepeatParameter1 = newSettings.RepeatParameter1;
                    RepeatParameter2 = newSettings.RepeatParameter2;
                    break;
                }
                default:
                    // An unrecognised repeat type disables the rule instead of keeping parameters
                    // that can't be adjusted for the new date.
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Returns null when disabled. Otherwise it decodes the four stored values through
        /// RepeatSettingsBase.
        /// </summary>
        public IRepeatSettings? GetRepeatSettings()
        {
            if (!IsEnabled) return null;
            return RepeatSettingsBase.FromRepeatSettings(Interval, RepeatType, RepeatParameter1, RepeatParameter2);
        }

        [NotNull]
        public IRoutineFinishSettings GetFinishSettings
        {
            get
            {
                // A Date finish is reported only when an end date is set, and a Count finish is
                // never produced, which matches the rejection in FromRoutineDateProvider. A
                // disabled rule always reports no finish.
                if (IsEnabled)
                {
                    return RepeatEndsOn != null
                        ? new RoutineFinishSettings(RepeatFinishType.Date, repeatCount: null, repeatEndsOn: RepeatEndsOn)
                        : RoutineFinishSettings.None;
                }
                else return RoutineFinishSettings.None;
            }
        }

        public string? ToDetailString()
        {
            return GetRepeatSettings().ToDetailString(RepeatEndsOn);
        }

        /// <summary>
        /// Compares all six stored properties. Nullable values compare as equal when both are null.
        /// </summary>
        public bool IsSameParameters(RoutineParameters other)
        {
            if (IsEnabled != other.IsEnabled) return false;
            if (Interval != other.Interval) return false;
            if (RepeatType != other.RepeatType) return false;
            if (RepeatParameter1 != other.RepeatParameter1) return false;
            if (RepeatParameter2 != other.RepeatParameter2) return false;
            if (RepeatEndsOn != other.RepeatEndsOn) return false;
            return true;
        }

        /// <summary>
        /// A copy of the six properties, so later assignments on the clone leave this instance
        /// unchanged.
        /// </summary>
        public RoutineParameters Clone() => (RoutineParameters)MemberwiseClone();
    }
}
