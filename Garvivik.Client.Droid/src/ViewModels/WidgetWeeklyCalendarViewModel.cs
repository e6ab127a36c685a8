/*
 * Sets the base up for a single week that begins on the target date itself, because DayOfWeek is
 * taken from that date.
 */
using Garvivik.Client.Themes;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
	public class WidgetWeeklyCalendarViewModel : WidgetCalendarBaseViewModel
	{
		public UserDate TargetDate
		{
			get;
		}

		public WidgetWeeklyCalendarViewModel(IGarvivikTheme theme, UserDate targetDate)
			: base(theme)
		{
			DayOfWeek = targetDate.DayOfWeek;

			TargetDate = targetDate;
			FirstWeek  = targetDate.ToWeek(DayOfWeek);
			LastWeek   = FirstWeek;
			WeekCount  = 1;
			FirstDay   = targetDate;
			// The range runs from the target date to the end of its week term.
			LastDay    = FirstWeek.Term.End;
		}
	}
}
