/*
 * Holds the preset reminder margins and turns margins into display text. Positive margins render
 * as before an event (前) and negative ones as after it (後). The ReminderSelection overloads keep
 * only the selected entries, sort them ascending and hand them to the MarginMinutes overloads.
 * All-day text goes through ToAlldayMarginString and ToDateString, and timed text through
 * ToScheduleMarginString.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Procedures.Reminder
{
    public static class ReminderHelper
    {
        /// <summary>選択肢に表示できる予定のリマインダーの間</summary>
        public static readonly ImmutableSortedSet<MarginMinutes> SelectableScheduleMarginMinutes = ImmutableSortedSet.ToImmutableSortedSet(new[]
        {
            new MarginMinutes(0),
            new MarginMinutes(5),
            new MarginMinutes(15),
            new MarginMinutes(30),

            new MarginMinutes(1 * 60),
            new MarginMinutes(2 * 60),
            new MarginMinutes(3 * 60),
            new MarginMinutes(12 * 60),

            new MarginMinutes(1 * 24 * 60),
            new MarginMinutes(2 * 24 * 60),
            new MarginMinutes(7 * 24 * 60),
        });

        /// <summary>
        /// The values are written in descending order, but the set keeps them ascending by
        /// MarginMinutes comparison, and null sorts before every value.
        /// </summary>
        public static readonly ImmutableSortedSet<MarginMinutes?> SelectableDailyMarginMinutes = ImmutableSortedSet.ToImmutableSortedSet(new MarginMinutes?[]
        {
            null,
            new MarginMinutes(29 * 60),
            new MarginMinutes(28 * 60),
            new MarginMinutes(27 * 60),
            new MarginMinutes(26 * 60),
            new MarginMinutes(25 * 60),

            new MarginMinutes(24 * 60),
            new MarginMinutes(23 * 60),
            new MarginMinutes(19 * 60),
            new MarginMinutes(18 * 60),
            new MarginMinutes(17 * 60),
            new MarginMinutes(16 * 60),
            new MarginMinutes(15 * 60),
            new MarginMinutes(14 * 60),
        });

        private static readonly TimeSpan _anHour = TimeSpan.FromHours(1);
        private static readonly TimeSpan _aDay = TimeSpan.FromDays(1);


        /// <summary>予定の始期前後のリマインダをUI表示するための文字列</summary>
        public static string ToScheduleMarginString(MarginMinutes marginMinutes)
        {
            var ts = marginMinutes.ToTimeSpan();
            // Unary minus binds before the division, so each branch divides a positive minute
            // count and truncates. For example, -3000 minutes gives 3000 / 1440 = 2 and the text
            // 2日後.
            if (ts <= -_aDay)
            {
                return $"{-(int)ts.TotalMinutes / (60 * 24)}日後";
            }
            else if (ts <= -_anHour)
            {
                return $"{-(int)ts.TotalMinutes / 60}時間後";
            }
            else if (ts < TimeSpan.Zero)
            {
                return $"{-(int)ts.TotalMinutes}分後";
            }
            else if (ts < _anHour)
            {
                // Zero minutes falls here and reads 0分前; a TimeSpan of 90 minutes reaches the next
                // branch and reads 1時間前.
                return $"{(int)ts.TotalMinutes}分前";
            }
            else if (ts < _aDay)
            {
                return $"{(int)ts.TotalMinutes / 60}時間前";
            }
            else
            {
                return $"{(int)ts.TotalMinutes / (60 * 24)}日前";
            }
        }

        /// <summary>終日前後のリマインダをUI表示するための文字列</summary>
        public static string ToAlldayMarginString(MarginMinutes marginMinutes)
        {
            // Splits the margin into a day offset and the clock time on that day. Subtracting 1
            // first puts an exact day multiple at 0:00 of the later day. For example, 1440 gives
            // days 0 and 当日 0:00, and 900 gives 当日 9:00.
            var minutes = MarginMinutes.UnsafeGetValue(marginMinutes);
            var days = (minutes - 1) / (60 * 24);
            // Integer division truncates toward zero, so negatives step down one more day. For
            // example, -60 gives days -1, minutes 1380 and 1日後 1:00.
            if (minutes < 0) days--;
            minutes -= days * (60 * 24);

            // A margin of 0 gives 24 hours here, and so 当日 24:00.
            var ts=TimeSpan.FromHours(24) - TimeSpan.FromMinutes(minutes);

            return $"{ToDateString(days)} {Math.Floor(ts.TotalHours):0}:{ts.Minutes:00}";
        }

        public static string ToTaskDetailString(IReadOnlyCollection<ReminderSelection> startReminders, IReadOnlyCollection<ReminderSelection> endReminders, UserDateTime? startsAt, UserDateTime? endsAt, bool isAllday)
        {
            var startMarginMinutes = startReminders.Where(x => x.IsSelected).Select(x => x.MarginMinutes).OrderBy(x => x).ToArray();
            var endMarginMinutes = endReminders.Where(x => x.IsSelected).Select(x => x.MarginMinutes).OrderBy(x => x).ToArray();

            return ToTaskDetailString(startMarginMinutes, endMarginMinutes, startsAt, endsAt, isAllday);
        }


        public static string ToTaskDetailString(IReadOnlyCollection<MarginMinutes> startMarginMinutes, IReadOnlyCollection<MarginMinutes> endMarginMinutes, UserDateTime? startsAt, UserDateTime? endsAt, bool isAllday)
        {
            var sb = new StringBuilder();

            if (isAllday)
            {
                if (startsAt != null && startMarginMinutes.Any())
                {
                    sb.Append("開始");
                    sb.Append((from x in startMarginMinutes select ReminderHelper.ToAlldayMarginString(x)).JoinString((", ")));
                }
                if (endsAt != null && endMarginMinutes.Any())
                {
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append("期限");
                    sb.Append((from x in endMarginMinutes select ReminderHelper.ToAlldayMarginString(x)).JoinString((", ")));
                }
            }
            else
            {
                if (startsAt != null && startMarginMinutes.Any())
                {
                    sb.Append("開始");
                    // For timed reminders a zero start margin becomes 時間 after the 開始 prefix, so
                    // it reads 開始時間.
                    sb.Append((from x in startMarginMinutes select x == MarginMinutes.Zero ? "時間" : ReminderHelper.ToScheduleMarginString(x)).JoinString((", ")));
                }
                if (endsAt != null && endMarginMinutes.Any())
                {
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append("期限");
                    // A zero end margin adds an empty entry, which leaves only the 期限 prefix for
                    // it.
                    sb.Append((from x in endMarginMinutes select x == MarginMinutes.Zero ? "" : ReminderHelper.ToScheduleMarginString(x)).JoinString((", ")));
                }
            }

            // When both parts were skipped for missing dates or empty lists, the text is なし.
            if (sb.Length <= 0) sb.Append("なし");
            return sb.ToString();
        }

        public static string ToScheduleDetailString(this IReadOnlyCollection<ReminderSelection> reminderSelections, bool isAllday)
        {
            var marginMinutes = from x in reminderSelections where x.IsSelected select x.MarginMinutes;
            return ToScheduleDetailString((from x in marginMinutes orderby x select x).ToArray(), isAllday);
        }
        public static string ToScheduleDetailString(IReadOnlyCollection<MarginMinutes> marginMinutes, bool isAllday)
        {
            // No margins gives なし, and a zero margin in timed mode reads 開始時間.
            if (marginMinutes.IsEmpty()) return "なし";

            if (isAllday) return marginMinutes.Select(x => ToAlldayMarginString(x)).JoinString((", "));
            return marginMinutes.Select(x => x == MarginMinutes.Zero ? "開始時間" : ReminderHelper.ToScheduleMarginString(x)).JoinString((", "));
        }
        public static string ToDateString(int date)
        {
            // Positive day counts mean before (日前) and negative ones after (日後).
            if (date == 0) return "当日";
            else if (date < 0) return $"{-date}日後";
            else return $"{date}日前";
        }
        public static string ToHourlyMarginString(MarginMinutes? marginMinutes)
        {
            if (marginMinutes is null)
            {
                return "なし";
            }

            var ts = marginMinutes.Value.ToTimeSpan();
            var days = ts.TotalDays;
            string text;
            // Example: a 29-hour TimeSpan has TotalDays near 1.21, so the text is 前日; ts.Hours is
            // 5, giving 19 and 前日19時. Exactly 24 hours gives 当日0時.
            if (days >= 2) text = $"{(int)days}日前";
            else if (days > 1) text = "前日";
            else if (days <= 1 && days > 0) text = "当日";
            else text = $"{(int)(-days) + 1}日後";

            return $"{text}{((24-ts.Hours)%24)}時";
        }
    }
}
