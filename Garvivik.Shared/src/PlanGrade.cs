#nullable enable

namespace Garvivik.Shared
{
    /// <summary>
    /// Ordered from lowest to highest grade, so grades can be compared numerically.
    /// </summary>
    public enum PlanGrade
    {
        Free = 1,
        Basic = 2,
        Premium = 3,

        /// <summary>
        /// A plan given through a carrier's service (SmartPass).
        /// </summary>
        Carrier = 4,
    }
}
