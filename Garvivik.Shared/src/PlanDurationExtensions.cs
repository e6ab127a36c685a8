/*
 * Turns a plan duration into the Japanese text shown for it.
 */
using System;

namespace Garvivik.Shared
{
    public static class PlanDurationExtensions
    {
        public static string ToDisplayName(this PlanDuration duration)
        {
            // The one-month and one-year cases return a single unit character without a count,
            // while three and six months include the number; Zero maps to the word for no time
            // limit.
            switch (duration)
            {
                case PlanDuration.Zero:
                    return "無期限";
                case PlanDuration.OneMonth:
                    return "月";
                case PlanDuration.ThreeMonths:
                    return "3ヶ月";
                case PlanDuration.SixMonths:
                    return "6ヶ月";
                case PlanDuration.OneYear:
                    return "年";
                default:
                    // Any other value throws ArgumentOutOfRangeException, so each new PlanDuration
                    // member needs its own case here.
                    throw new ArgumentOutOfRangeException(nameof(duration), duration, null);
            }
        }
    }
}
