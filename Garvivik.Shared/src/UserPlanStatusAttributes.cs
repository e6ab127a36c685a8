/*
 * One defined bit, CurrentPlan (bit 0); None is zero.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum UserPlanStatusAttributes
    {
        None = 0, // 状態なし

        /// <summary>
        /// 現在有効なプラン
        /// </summary>
        CurrentPlan = 1 << 0,
    }
}
