/*
 * Sets the base up to cover every week that touches the given month, with weeks starting on the
 * user's preferred first weekday.
 */
using Garvivik.Client.Themes;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
	public class WidgetMonthlyCalendarViewModel : WidgetCalendarBaseViewModel
	{
		public UserMonth TargetMonth
		{
			get;
		}

		public WidgetMonthlyCalendarViewModel(IGarvivikTheme theme, UserMonth month)
			: base(theme)
		{
			DayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();
			
			TargetMonth = month;
			
			FirstWeek = month.FirstDate.ToWeek(DayOfWeek);
			LastWeek = month.LastDate.ToWeek(DayOfWeek);
			
			// Counts both ends, e.g. FirstWeek 10 and LastWeek 14 give 5 weeks.
			WeekCount = LastWeek.WeekNumber - FirstWeek.WeekNumber + 1;
			
			FirstDay = month.FirstDate;
			LastDay = month.LastDate;
		}
	}
}
