/*
 * Decides whether two calendar items denote the same underlying item by checking the runtime type
 * of the first and comparing the identity key of that kind, which is an id, an external key or a
 * stamp id.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Mio;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public static class CalendarItemExtensions
    {
        public static bool IsSameItem([NotNull] this ICalendarItem source, [NotNull] ICalendarItem destination)
        {
            // Cases are tried in order, so an object that implements more than one of these types
            // is judged by the first one that matches. Any other kind of item returns false, even
            // when compared with itself.
            switch (source)
            {
                case IGarvivikSchedule s:
                    return destination is IGarvivikSchedule d && s.Id == d.Id;
                case ReadOnlySchedule s:
                    return destination is ReadOnlySchedule d2 && s.Id == d2.Id;
                case IExternalSchedule s:
                    return destination is IExternalSchedule d3 && s.Key == d3.Key;
                case ITermedTask s:
                    return destination is ITermedTask d4 && s.Id == d4.Id;
                case Diary s:
                    return destination is Diary d5 && s.Id == d5.Id;
                case Stamp s:
                    return destination is Stamp d6 && s.GetId() == d6.GetId();
                default:
                    return false;
            }
        }
    }
}
