/*
 * Four sizes whose values double at each step: 25, 50, 100, 200.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum CalendarBandSize
    {
        Small = 25,
        Medium = 50,
        Large = 100,
        ExtraLarge = 200,
    }
}
