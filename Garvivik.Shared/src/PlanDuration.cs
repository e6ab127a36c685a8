/*
 * Each value is a multiple of 30: OneYear is 30 * 12 = 360.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum PlanDuration
    {
        Zero = 0, // スマートパス用に用意
        OneMonth = 30,
        ThreeMonths = 30 * 3,
        SixMonths = 30 * 6,
        OneYear = 30 * 12,
    }
}
