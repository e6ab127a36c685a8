/*
 * Converts between the DayOfWeek enum and the DayOfWeeks flag set, and lists the days a flag set
 * contains. Enumerate treats bit n of the flag value as DayOfWeek n, Sunday being 0 and Saturday
 * 6.
 */
using System;
using System.Collections.Generic;

namespace Garvivik.Shared
{
    /// <summary>
    /// 曜日の拡張メソッド。
    /// </summary>
    public static class DayOfWeeksExtensions
    {
        /// <summary>
        /// 列挙可能に変換する。
        /// </summary>
        /// <param name="value">値。</param>
        /// <param name="headDayOfWeek">列挙の最初の曜日。</param>
        /// <returns>列挙可能のあらわす <see cref="DayOfWeek"/>。</returns>
        public static IEnumerable<DayOfWeek> Enumerate(this DayOfWeeks value, DayOfWeek headDayOfWeek = DayOfWeek.Sunday)
        {
            // Walks seven consecutive positions from the head day and wraps with modulo 7; with
            // Monday (1) as head it visits 1 to 7, and 7 % 7 = 0 puts Sunday last.
            for (var i = (int)headDayOfWeek; i < 7 + (int)headDayOfWeek; i++)
            {
                // Bits above bit 6 are never tested, so they are ignored, and an empty set yields
                // nothing.
                if (((int)value & (1 << (i % 7))) != 0)
                {
                    yield return (DayOfWeek)(i % 7);
                }
            }
        }

        /// <summary>
        /// Maps one day to its single flag; a value outside Sunday to Saturday becomes
        /// DayOfWeeks.None instead of throwing.
        /// </summary>
        public static DayOfWeeks ToDayOfWeeks(this DayOfWeek value) => value switch
        {
            DayOfWeek.Sunday => DayOfWeeks.Sunday,
            DayOfWeek.Monday => DayOfWeeks.Monday,
            DayOfWeek.Tuesday => DayOfWeeks.Tuesday,
            DayOfWeek.Wednesday => DayOfWeeks.Wednesday,
            DayOfWeek.Thursday => DayOfWeeks.Thursday,
            DayOfWeek.Friday => DayOfWeeks.Friday,
            DayOfWeek.Saturday => DayOfWeeks.Saturday,
            _ => DayOfWeeks.None,
        };

        /// <summary>
        /// The reverse mapping accepts only a value equal to one of the seven single-day members;
        /// None or any combination throws ArgumentOutOfRangeException, so multi-day sets need
        /// Enumerate.
        /// </summary>
        public static DayOfWeek ToDayOfWeek(this DayOfWeeks value) => value switch
        {
            DayOfWeeks.Sunday => DayOfWeek.Sunday,
            DayOfWeeks.Monday => DayOfWeek.Monday,
            DayOfWeeks.Tuesday => DayOfWeek.Tuesday,
            DayOfWeeks.Wednesday => DayOfWeek.Wednesday,
            DayOfWeeks.Thursday => DayOfWeek.Thursday,
            DayOfWeeks.Friday => DayOfWeek.Friday,
            DayOfWeeks.Saturday => DayOfWeek.Saturday,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null),
        };
    }
}
