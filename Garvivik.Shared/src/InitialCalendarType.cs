#nullable enable

namespace Garvivik.Shared
{
    /// <summary>
    /// Values start at 1 so zero is never a valid first view.
    /// </summary>
    public enum InitialCalendarType
    {
        Month = 1,
        MonthWithDrawer = 2,
        Week = 3,
        Day = 4,
    }
}
