#nullable enable

namespace Garvivik.Shared
{
    /// <summary>
    /// Holidays, and birthdays, which the schedule list widget leaves out.
    /// </summary>
    public enum ReadOnlyCalendarType
    {
        Holiday = 1, // 0 が真値にならないよう 1 始まりで
        Birthday = 2,
    }
}
