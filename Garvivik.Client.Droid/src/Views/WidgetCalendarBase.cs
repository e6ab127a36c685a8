/*
 * Forwards preference deletion to the generic calendar base closed over the monthly calendar's
 * updater.
 */
using Android.Content;

namespace Garvivik.Client.Droid.Views
{
    public static class WidgetCalendarBase
    {
        public static void DeletePreferences(Context context)
        {
            WidgetCalendarBase<WidgetMonthlyCalendar.Updater>.DeletePreferences(context);
        }
    }
}
