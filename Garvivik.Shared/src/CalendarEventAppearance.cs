#nullable enable

namespace Garvivik.Shared
{
    /// <summary>
    /// Values start at 1 so zero is never a valid appearance.
    /// </summary>
    public enum CalendarEventAppearance
    {
        /// <summary>
        /// 文字に色を付ける
        /// </summary>
        TextColored = 1,

        /// <summary>
        /// 背景色を付ける
        /// </summary>
        BackgroundColored = 2,
    }
}
