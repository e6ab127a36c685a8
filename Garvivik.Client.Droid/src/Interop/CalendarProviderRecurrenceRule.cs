/*
 * Parses and writes recurrence-rule strings made of semicolon-separated KEY=VALUE pairs, such as
 * "FREQ=WEEKLY;INTERVAL=2;BYDAY=MO,WE". Outside callers can parse only through TryCreate, which
 * wraps the private parsing constructor and turns any failure into a logged null. The public
 * parameterless constructor and the settable properties let other code build a rule directly, and
 * ToString writes it back in the same key syntax. NthDayOfWeek carries one BYDAY entry, with an
 * optional signed ordinal, both ways, and ParseDayOfWeek maps the two-letter weekday codes for
 * BYDAY and WKST.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Interop {

    public class CalendarProviderRecurrenceRule {

        #region Nested types

        /// <summary>
        /// Parsed case-insensitively from FREQ by member name, and written back upper-cased, so
        /// "weekly" and "WEEKLY" both read as Weekly and are written as "WEEKLY".
        /// </summary>
        public enum FrequencyKind {
            Yearly,
            Monthly,
            Weekly,
            Daily,
            Hourly,
            Minutely,
            Secondly
        }

        /// <summary>
        /// A null Nth means every such weekday in the period; a value keeps its sign, where
        /// negative counts from the end of the period.
        /// </summary>
        public struct NthDayOfWeek {

            public int? Nth { get; set; }

            public DayOfWeek DayOfWeek { get; set; }

            public NthDayOfWeek(int? nth, DayOfWeek dayOfWeek) {
                this.Nth = nth;
                this.DayOfWeek = dayOfWeek;
            }

            /// <summary>
            /// The last two characters are the weekday code and anything before them is the
            /// ordinal: "MO" gives (null, Monday), "-1FR" gives (-1, Friday), and "+2TU" gives (2,
            /// Tuesday) because int.Parse accepts a leading sign. An input shorter than two
            /// characters makes Substring throw.
            /// </summary>
            public NthDayOfWeek(string rRuleNthDayOfWeek) {
                if (rRuleNthDayOfWeek.Length == 2) {
                    this.Nth = null;
                    this.DayOfWeek = ParseDayOfWeek(rRuleNthDayOfWeek);
                } else {
                    this.Nth = int.Parse(rRuleNthDayOfWeek.Substring(0, rRuleNthDayOfWeek.Length - 2));
                    this.DayOfWeek = ParseDayOfWeek(rRuleNthDayOfWeek.Substring(rRuleNthDayOfWeek.Length - 2));
                }
            }

            public override string ToString() {
                // The "+0;-0" format always writes a sign, and zero takes the positive section.
                // Nth 2 with Tuesday gives "+2TU", and -1 with Friday gives "-1FR". The first two
                // letters of the enum name, upper-cased, match the codes ParseDayOfWeek accepts.
                return this.Nth == null ? this.DayOfWeek.ToString().Substring(0, 2).ToUpper() : $"{this.Nth:+0;-0}{this.DayOfWeek.ToString().Substring(0, 2).ToUpper()}";
            }

        }

        #endregion Nested types

        #region Properties

        /// <summary>
        /// With no FREQ key this keeps the enum default, Yearly.
        /// </summary>
        public FrequencyKind Frequency { get; set; }

        public int? Count { get; set; }

        public int? Interval { get; set; }

        public DateTime? Until { get; set; }

        /// <summary>
        /// For this and each By* array, null means the key was absent, and ToString then omits the
        /// key.
        /// </summary>
        public NthDayOfWeek[] ByDay { get; set; }

        public int[] BySecond { get; set; }

        public int[] ByMinute { get; set; }

        public int[] ByHour { get; set; }

        public int[] ByMonthDay { get; set; }

        public int[] ByYearDay { get; set; }

        public int[] ByWeekNo { get; set; }

        public int[] ByMonth { get; set; }

        public DayOfWeek? WeekStart { get; set; }

        #endregion Properties

        #region Policy Methods

        public CalendarProviderRecurrenceRule() { }

        /// <summary>
        /// Pairs may come in any order, and empty entries such as a trailing ';' are skipped. Each
        /// entry is split at its first '=' only. An entry with no '=' makes kvp[1] throw. A
        /// repeated key overwrites the earlier value. Keys are matched case-sensitively, and an
        /// unknown key throws.
        /// </summary>
        private CalendarProviderRecurrenceRule(string rRule) {
            var subRules = rRule.Split(';', StringSplitOptions.RemoveEmptyEntries);

            foreach (var subRule in subRules) {
                var kvp = subRule.Split('=', 2);
                var key = kvp[0];
                var value = kvp[1];

                switch (key) {
                    case "FREQ":
                        if (!Enum.TryParse(value, true, out FrequencyKind frequency)) {
                            throw new ArgumentException("Unknown frequency: " + value, nameof(rRule));
                        }

                        this.Frequency = frequency;
                        break;
                    case "COUNT":
                        this.Count = int.Parse(value);
                        break;
                    case "INTERVAL":
                        this.Interval = int.Parse(value);
                        break;
                    case "UNTIL":
                        // Only the exact listed forms are accepted. A trailing 'Z' marks the result
                        // as UTC; otherwise its Kind is Unspecified.
                        this.Until = DateTime.ParseExact(value, new[] { "yyyyMMdd'T'HHmmss", "yyyyMMdd'T'HHmmss'Z'", "yyyyMMdd" }, null,
                            value.EndsWith("Z", StringComparison.Ordinal) ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.None);
                        break;
                    case "BYDAY":
                        // An empty item, as in "MO,,WE", reaches the constructor as "" and throws,
                        // and the same holds for int.Parse in the numeric lists below.
                        this.ByDay = value.Split(',').Select(x => new NthDayOfWeek(x)).ToArray();
                        break;
                    case "BYSECOND":
                        this.BySecond = value.Split(',').Select(int.Parse).ToArray();
                        break;
                    case "BYMINUTE":
                        this.ByMinute = value.Split(',').Select(int.Parse).ToArray();
                        break;
                    case "BYHOUR":
                        this.ByHour = value.Split(',').Select(int.Parse).ToArray();
                        break;
                    case "BYMONTHDAY":
                        this.ByMonthDay = value.Split(',').Select(int.Parse).ToArray();
                        break;
                    case "BYYEARDAY":
                        this.ByYearDay = value.Split(',').Select(int.Parse).ToArray();
                        break;
                    case "BYWEEKNO":
                        this.ByWeekNo = value.Split(',').Select(int.Parse).ToArray();
                        break;
                    case "BYMONTH":
                        this.ByMonth = value.Split(',').Select(int.Parse).ToArray();
                        break;
                    case "WKST":
                        this.WeekStart = ParseDayOfWeek(value);
                        break;
                    default:
                        throw new ArgumentException("Unknown rRule key: " + key + " = " + value);
                }
            }
        }

        /// <summary>
        /// Every exception from parsing, including a null input failing at Split, is logged with
        /// the raw string and becomes null, so callers must check for null.
        /// </summary>
        public static CalendarProviderRecurrenceRule TryCreate(string rRule) {
            try {
                return new CalendarProviderRecurrenceRule(rRule);
            } catch (Exception e) {
                Logger.Error(e, "Failed to parse RecurrenceRule: '" + rRule + "'");
                return null;
            }
        }

        public override string ToString() {
            var sb = new StringBuilder();

            sb.Append("FREQ=" + this.Frequency.ToString().ToUpper());

            // COUNT takes precedence: when both Count and Until are set, only COUNT is written.
            if (this.Count.HasValue) {
                sb.Append(";COUNT=" + this.Count);
            } else if (this.Until.HasValue) {
                // ConvertTimeToUtc treats a Local or Unspecified Kind as device local time and
                // leaves Utc unchanged, so a value parsed without 'Z' is shifted. For example,
                // 23:59:59 local at UTC+9 is written as 14:59:59Z. A date-only UNTIL is always
                // written back with a time part.
                sb.Append(";UNTIL=" + TimeZoneInfo.ConvertTimeToUtc(this.Until.Value).ToString("yyyyMMdd'T'HHmmss'Z'"));
            }

            if (this.Interval.HasValue)
                sb.Append(";INTERVAL=" + this.Interval);
            if (this.ByDay != null)
                sb.Append(";BYDAY=" + this.ByDay.JoinString(","));
            if (this.BySecond != null)
                sb.Append(";BYSECOND=" + this.BySecond.JoinString(","));
            if (this.ByMinute != null)
                sb.Append(";BYMINUTE=" + this.ByMinute.JoinString(","));
            if (this.ByHour != null)
                sb.Append(";BYHOUR=" + this.ByHour.JoinString(","));
            if (this.ByMonthDay != null)
                sb.Append(";BYMONTHDAY=" + this.ByMonthDay.JoinString(","));
            if (this.ByYearDay != null)
                sb.Append(";BYYEARDAY=" + this.ByYearDay.JoinString(","));
            if (this.ByWeekNo != null)
                sb.Append(";BYWEEKNO=" + this.ByWeekNo.JoinString(","));
            if (this.ByMonth != null)
                sb.Append(";BYMONTH=" + this.ByMonth.JoinString(","));
            if (this.WeekStart.HasValue)
                sb.Append(";WKST=" + this.WeekStart.ToString().Substring(0, 2).ToUpper());

            return sb.ToString();
        }

        /// <summary>
        /// Only the seven upper-case codes are accepted; "mo" or "Mon" throws.
        /// </summary>
        private static DayOfWeek ParseDayOfWeek(string shortName) {
            switch (shortName) {
                case "SU":
                    return DayOfWeek.Sunday;
                case "MO":
                    return DayOfWeek.Monday;
                case "TU":
                    return DayOfWeek.Tuesday;
                case "WE":
                    return DayOfWeek.Wednesday;
                case "TH":
                    return DayOfWeek.Thursday;
                case "FR":
                    return DayOfWeek.Friday;
                case "SA":
                    return DayOfWeek.Saturday;
                default:
                    throw new ArgumentException("Unknown day of week: " + shortName, nameof(shortName));
            }
        }

        #endregion Policy Methods

    }

}
