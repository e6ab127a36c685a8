#nullable enable

namespace Garvivik.Shared
{
    /// <summary>
    /// Holiday is the only type for now.
    /// </summary>
    public enum ReadOnlyCalendarType
    {
        Holiday = 1, // 0 が真値にならないよう 1 始まりで
    }
}
