#nullable enable

namespace Garvivik.Shared
{
    /// <summary>
    /// Values start at 1 so zero is never a valid schedule type.
    /// </summary>
    public enum DefaultScheduleType
    {
        Normal = 1,
        AllDay = 2,

        /// <summary>
        /// A new item starts as a stamp.
        /// </summary>
        Stamp = 3,
    }
}
