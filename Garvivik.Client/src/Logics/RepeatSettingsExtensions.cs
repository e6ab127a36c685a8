/*
 * Renders repeat settings as a short Japanese summary: the frequency and days, followed by an
 * optional end date. Each supported settings type appends its own wording to one StringBuilder.
 * Null or an unsupported type returns "なし" at once, without any end date.
 */
using System;
using System.Linq;
using System.Text;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Logics
{
    public static class RepeatSettingsExtensions
    {
        public static string ToDetailString(this IRepeatSettings repeatSettings, UserDate? repeatEndsOn)
        {
            if (repeatSettings is null)
            {
                return "なし";
            }

            var stringBuilder = new StringBuilder();

            switch (repeatSettings)
            {
                case DailyRepeatSettings daily:
                {
                    // RepeatInterval counts extra periods: 0 means every day, and 2 gives "3日ごと".
                    // Every case below uses the same n + 1 rule.
                    stringBuilder.Append(daily.RepeatInterval == 0 ? "毎日" : $"{daily.RepeatInterval + 1}日ごと");
                    break;
                }

                case WeeklyRepeatSettings weekly:
                {
                    stringBuilder.Append(weekly.RepeatInterval == 0 ? "毎週" : $"{weekly.RepeatInterval + 1}週間ごとの");
                    // Weekday names start from the user's preferred first day of the week, while
                    // the monthly cases below always start from Sunday.
                    var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();
                    stringBuilder.Append(weekly.DayOfWeek.Enumerate(headDayOfWeek).Select(x => x.ToShortName()).JoinString("・"));
                    stringBuilder.Append("曜日");
                    break;
                }

                case MonthlyDayRepeatSettings monthlyDay:
                {
                    stringBuilder.Append(monthlyDay.RepeatInterval == 0 ? "毎月" : $"{monthlyDay.RepeatInterval + 1}ヶ月ごとの");
                    stringBuilder.Append($"{monthlyDay.Day}日");
                    break;
                }

                case MonthlyDayOfWeekRepeatSettings monthlyDayOfWeek:
                {
                    stringBuilder.Append(monthlyDayOfWeek.RepeatInterval == 0 ? "毎月" : $"{monthlyDayOfWeek.RepeatInterval + 1}ヶ月ごとの");
                    stringBuilder.Append($"第{monthlyDayOfWeek.Week}");
                    stringBuilder.Append(monthlyDayOfWeek.DayOfWeek.Enumerate(DayOfWeek.Sunday).Select(x => x.ToShortName()).JoinString("・"));
                    stringBuilder.Append("曜日");
                    break;
                }

                case MonthlyReverseDayOfWeekRepeatSettings monthlyReverseDayOfWeek:
                {
                    stringBuilder.Append(monthlyReverseDayOfWeek.RepeatInterval == 0 ? "毎月" : $"{monthlyReverseDayOfWeek.RepeatInterval + 1}ヶ月ごとの");
                    // A WeekFromLast of 1 reads as the last week; larger values count weeks back
                    // from the end of the month.
                    stringBuilder.Append(monthlyReverseDayOfWeek.WeekFromLast == 1 ? "最終" : $"月末から第{monthlyReverseDayOfWeek.WeekFromLast}");
                    stringBuilder.Append(monthlyReverseDayOfWeek.DayOfWeek.Enumerate(DayOfWeek.Sunday).Select(x => x.ToShortName()).JoinString("・"));
                    stringBuilder.Append("曜日");
                    break;
                }

                case YearlyRepeatSettings yearly:
                {
                    stringBuilder.Append(yearly.RepeatInterval == 0 ? "毎年" : $"{yearly.RepeatInterval + 1}年ごとの");
                    stringBuilder.Append($"{yearly.Month}月{yearly.Day}日");
                    break;
                }

                default:
                    return "なし";
            }

            if (repeatEndsOn.HasValue)
            {
                // The year appears only when the end date's year differs from the current user
                // year, giving "M/D" within this year and "Y/M/D" otherwise, followed by "まで".
                var now = GarvivikApplication.Current.Clock.Now().UserDate;
                var yearPart = now.Year != repeatEndsOn.Value.Year ? $"{repeatEndsOn.Value.Year}/" : string.Empty;
                stringBuilder.Append($"、{yearPart}{repeatEndsOn.Value.Month}/{repeatEndsOn.Value.Day}まで");
            }

            return stringBuilder.ToString();
        }
    }
}
