/*
 * Converts between a calendar provider event's recurrence rule and the app's RoutineParameters:
 * repeat type, interval, two repeat parameters and an end date. GetRoutineParameters reads a
 * CpEvent and returns disabled parameters for anything it cannot express. GetRecurrenceRule builds
 * a rule back from parameters. The interval is offset by one between the two sides: routine 0
 * means every period, while the rule's INTERVAL is 1. A COUNT is turned into an end date on
 * reading, so only UNTIL is ever produced on writing.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Droid.Interop {

    public static class RecurrenceRuleMapper {

        [NotNull]
        public static RoutineParameters GetRoutineParameters(CpEvent cpEvent) {
            // Returned for a null rule, for Hourly, Minutely or Secondly frequencies, and for a
            // monthly BYDAY without an ordinal.
            var disabled = new RoutineParameters() {
                IsEnabled = false,
            };

            var rRule = cpEvent.RecurrenceRule;

            if (rRule == null) {
                return disabled;
            }

            // An INTERVAL of 2 (every other period) gives 1, and an absent INTERVAL gives 0.
            var interval = (rRule.Interval ?? 1) - 1;
            // The event start's local date supplies the weekday, day and month when the rule omits
            // them.
            var start = new UserDateTime(cpEvent.Start.LocalDateTime).Date;

            var param = new RoutineParameters() {
                IsEnabled = true,
                Interval = interval,
            };

            switch (rRule.Frequency) {
                case CalendarProviderRecurrenceRule.FrequencyKind.Daily:
                    param.RepeatType = RepeatType.Daily;
                    param.RepeatParameter1 = null;
                    param.RepeatParameter2 = null;
                    break;
                case CalendarProviderRecurrenceRule.FrequencyKind.Weekly:
                    param.RepeatType = RepeatType.Weekly;
                    // Every BYDAY weekday is OR-ed into one DayOfWeeks mask and ordinals are
                    // ignored; "MO,WE" gives Monday|Wednesday. Without BYDAY the start's weekday
                    // is used, and an empty array gives None.
                    param.RepeatParameter1 = (int)(rRule.ByDay?.Aggregate(DayOfWeeks.None, (x, y) => x | y.DayOfWeek.ToDayOfWeeks()) ?? start.DayOfWeek.ToDayOfWeeks());
                    param.RepeatParameter2 = null;
                    break;
                case CalendarProviderRecurrenceRule.FrequencyKind.Monthly:
                    if (rRule.ByDay != null && rRule.ByDay.Any()) {
                        // Only the first entry's ordinal is kept for all weekdays. "2MO,2FR" gives
                        // week 2 and Monday|Friday, while "-1FR" gives MonthlyReverseDayOfWeek
                        // with RepeatParameter1 1.
                        var weekNumber = rRule.ByDay.Select(x => x.Nth).First();
                        var daysOfWeek = rRule.ByDay.Aggregate(DayOfWeeks.None, (x, y) => x | y.DayOfWeek.ToDayOfWeeks());

                        // A monthly rule on every given weekday, such as "BYDAY=MO", has no
                        // ordinal and cannot be represented.
                        if (weekNumber == null) {
                            return disabled;
                        }

                        param.RepeatType = weekNumber < 0 ? RepeatType.MonthlyReverseDayOfWeek : RepeatType.MonthlyDayOfWeek;
                        param.RepeatParameter1 = Math.Abs(weekNumber.Value);
                        param.RepeatParameter2 = (int)daysOfWeek;
                    } else {
                        param.RepeatType = RepeatType.MonthlyDay;
                        // Only the first BYMONTHDAY value is used. If it is absent, the day of the
                        // month of the event start is used.
                        // The last day of the month (-1) is read back as the 31st.
                        var monthDay = rRule.ByMonthDay?.FirstOrDefault();
                        // An empty BYMONTHDAY array gives 0 from FirstOrDefault, not the start
                        // day. Negative values other than -1 pass through unchanged.
                        param.RepeatParameter1 = monthDay == -1 ? 31 : monthDay ?? start.Day;
                        param.RepeatParameter2 = null;
                    }
                    break;
                case CalendarProviderRecurrenceRule.FrequencyKind.Yearly:
                    param.RepeatType = RepeatType.Yearly;
                    // As with the monthly day, an empty array gives 0 instead of the start's month
                    // or day.
                    param.RepeatParameter1 = rRule.ByMonth?.FirstOrDefault() ?? start.Month;
                    param.RepeatParameter2 = rRule.ByMonthDay?.FirstOrDefault() ?? start.Day;
                    break;
                default:
                    return disabled;
            }

            // A null or non-positive Count fails this test. A positive count is turned into the
            // date of the last occurrence, counted from the event start. If there is no valid
            // date, the day before the start is used, so the routine ends before it begins.
            if (rRule.Count > 0) {
                var today = new UserDateTime(cpEvent.Start.LocalDateTime).Date;

                param.RepeatEndsOn = param.GetRepeatSettings()
                    .ToDateProvider(today, new RoutineFinishSettings(RepeatFinishType.Count, rRule.Count.Value, null))
                    .LastValidDate?.Item1 ?? today.AddDays(-1);
            } else if (rRule.Until.HasValue) {
                // Only the date part of UNTIL is kept.
                param.RepeatEndsOn = new UserDateTime(rRule.Until.Value).Date;
            } else {
                param.RepeatEndsOn = null;
            }

            return param;
        }

        public static CalendarProviderRecurrenceRule GetRecurrenceRule(RoutineParameters param) {
            // Reverses the offset: routine Interval 0 becomes INTERVAL=1.
            var interval = param.Interval + 1;

            // Turns an end date into the last tick of that day in local time, so an occurrence on
            // the end day stays included. ToString later converts it to UTC and drops the
            // fractional seconds.
            DateTime? GetUntilDate(UserDate? date) {
                if (!date.HasValue) {
                    return null;
                }

                var localDate = new DateTime((int)date.Value.Year, (int)date.Value.Month, (int)date.Value.Day, 0, 0, 0, DateTimeKind.Local);
                return localDate.AddDays(1).AddTicks(-1);
            }

            // IsEnabled is not consulted here; the rule is built from RepeatType alone.
            switch (param.RepeatType) {
                case RepeatType.Daily:
                    return new CalendarProviderRecurrenceRule() {
                        Frequency = CalendarProviderRecurrenceRule.FrequencyKind.Daily,
                        Interval = interval,
                        Until = GetUntilDate(param.RepeatEndsOn),
                    };

                case RepeatType.Weekly: {
                        Logger.Assert(param.RepeatParameter1 != null, "param.RepeatParameter1 != null");
                        // Each weekday flag in the mask becomes an ordinal-less BYDAY entry, so
                        // Monday|Thursday is written as "MO,TH".
                        var weekdays = ((DayOfWeeks)param.RepeatParameter1.Value).Enumerate().Select(x => new CalendarProviderRecurrenceRule.NthDayOfWeek(null, x))
                            .ToArray();

                        return new CalendarProviderRecurrenceRule() {
                            Frequency = CalendarProviderRecurrenceRule.FrequencyKind.Weekly,
                            ByDay = weekdays,
                            Interval = interval,
                            Until = GetUntilDate(param.RepeatEndsOn),
                        };
                    }

                case RepeatType.MonthlyDay: {
                        Logger.Assert(param.RepeatParameter1 != null, "param.RepeatParameter1 != null");

                        var day = param.RepeatParameter1.Value;

                        // The 31st is written as the last day of the month.
                        if (day == 31) {
                            day = -1;
                        }

                        return new CalendarProviderRecurrenceRule() {
                            Frequency = CalendarProviderRecurrenceRule.FrequencyKind.Monthly,
                            ByMonthDay = new[] { day },
                            Interval = interval,
                            Until = GetUntilDate(param.RepeatEndsOn),
                        };
                    }

                case RepeatType.MonthlyDayOfWeek: {
                        Logger.Assert(param.RepeatParameter1 != null, "param.RepeatParameter1 != null");
                        Logger.Assert(param.RepeatParameter2 != null, "param.RepeatParameter2 != null");
                        var weekNumber = param.RepeatParameter1.Value;
                        // The same ordinal goes on every weekday: week 2 with Tuesday|Thursday is
                        // written as "+2TU,+2TH".
                        var weekdays = ((DayOfWeeks)param.RepeatParameter2.Value).Enumerate().Select(x => new CalendarProviderRecurrenceRule.NthDayOfWeek(weekNumber, x))
                            .ToArray();

                        return new CalendarProviderRecurrenceRule() {
                            Frequency = CalendarProviderRecurrenceRule.FrequencyKind.Monthly,
                            ByDay = weekdays,
                            Interval = interval,
                            Until = GetUntilDate(param.RepeatEndsOn),
                        };
                    }

                case RepeatType.Yearly: {
                        Logger.Assert(param.RepeatParameter1 != null, "param.RepeatParameter1 != null");
                        Logger.Assert(param.RepeatParameter2 != null, "param.RepeatParameter2 != null");
                        var month = param.RepeatParameter1.Value;
                        var day = param.RepeatParameter2.Value;

                        return new CalendarProviderRecurrenceRule() {
                            Frequency = CalendarProviderRecurrenceRule.FrequencyKind.Yearly,
                            ByMonth = new[] { month },
                            ByMonthDay = new[] { day },
                            Interval = interval,
                            Until = GetUntilDate(param.RepeatEndsOn),
                        };
                    }

                case RepeatType.MonthlyReverseDayOfWeek: {
                        Logger.Assert(param.RepeatParameter1 != null, "param.RepeatParameter1 != null");
                        Logger.Assert(param.RepeatParameter2 != null, "param.RepeatParameter2 != null");
                        // Negated so the entries are written as "-1FR" style, mirroring the
                        // Math.Abs taken when reading.
                        var weekNumber = -param.RepeatParameter1.Value;
                        var weekdays = ((DayOfWeeks)param.RepeatParameter2.Value).Enumerate().Select(x => new CalendarProviderRecurrenceRule.NthDayOfWeek(weekNumber, x))
                            .ToArray();

                        return new CalendarProviderRecurrenceRule() {
                            Frequency = CalendarProviderRecurrenceRule.FrequencyKind.Monthly,
                            ByDay = weekdays,
                            Interval = interval,
                            Until = GetUntilDate(param.RepeatEndsOn),
                        };
                    }

                default:
                    // Any RepeatType outside the six handled cases throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

}
