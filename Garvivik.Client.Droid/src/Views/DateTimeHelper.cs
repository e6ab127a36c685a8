/*
 * Formats an optional start and end moment into one display string for task and schedule views.
 * The all-day flag chooses date-only or date-and-time text, and the range is collapsed when its
 * ends share a day or an instant. The task extension overload just forwards to the general
 * formatter. The formatter's local helpers read the application clock to decide whether the year
 * can be left out.
 */
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public static class DateTimeHelper
    {
        public static string ToDateTimeString(this TaskListViewItem.Task item, bool withoutDate = false)
        {
            return ToDateTimeString(item.StartsAt, item.EndsAt, item.IsAllday, withoutDate);
        }


        public static string ToDateTimeString(UserDateTime? startsAt, UserDateTime? endsAt, bool isAllday, bool withoutDate = false)
        {
            // Returns empty when withoutDate is set; otherwise a date in the clock's current year
            // gets the short form with day, and any other year gets the long form.
            string ToDateStringCore(UserDate date)
            {
                if (withoutDate)
                    return "";

                return date.Year == GarvivikApplication.Current.Clock.Now().UserDate.Year
                    ? date.ToShortWithDayString()
                    : date.ToLongString();
            }

            string ToDateTimeStringCore(UserDateTime dateTime)
            {
                if (withoutDate)
                    return dateTime.ToTimeString();

                return $"{ToDateStringCore(dateTime.Date)} {dateTime.ToTimeString()}";
            }

            if (!startsAt.HasValue && !endsAt.HasValue)
            {
                return "";
            }

            // With one bound missing, the other bound is shown alone, as a date only when all-day.
            if (!startsAt.HasValue)
            {
                return isAllday ? ToDateStringCore(endsAt.Value.Date) : ToDateTimeStringCore(endsAt.Value);
            }

            if (!endsAt.HasValue)
            {
                return isAllday ? ToDateStringCore(startsAt.Value.Date) : ToDateTimeStringCore(startsAt.Value);
            }

            var startsAtCore = startsAt.Value;
            var endsAtCore = endsAt.Value;

            if (isAllday)
            {
                return startsAtCore.Date == endsAtCore.Date
                    ? $"{ToDateStringCore(startsAtCore.Date)}"
                    : $"{ToDateStringCore(startsAtCore.Date)} ～ {ToDateStringCore(endsAtCore.Date)}";
            }

            if (startsAtCore == endsAtCore)
            {
                return ToDateTimeStringCore(startsAtCore);
            }

            // For a same-day range the date is written once: the start as date and time, the end
            // as time only.
            return startsAtCore.Date == endsAtCore.Date
                ? $"{ToDateTimeStringCore(startsAtCore)} ～ {endsAtCore.ToTimeString()}"
                : $"{ToDateTimeStringCore(startsAtCore)} ～ {ToDateTimeStringCore(endsAtCore)}";
        }
    }
}
