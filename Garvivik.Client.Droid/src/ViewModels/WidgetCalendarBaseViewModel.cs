/*
 * Gathers per-week calendar data and per-date event counts for a range of weeks, along with the
 * colors and optional background images used to draw them. The constructor picks colors and images
 * from the theme. Derived classes must set FirstWeek, LastWeek and the other range properties
 * before PrepareAsync runs, because PrepareAsync walks that range. For each week it waits until
 * every day has loaded, stores a CalendarTerm keyed by week number and records the event count of
 * each date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Garvivik.Client.Droid.Packaging;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Themes;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
	public class WidgetCalendarBaseViewModel
	{
		/// <summary>
		/// Keyed by WeekNumber; Add throws when a key is already present, so each instance is
		/// prepared once.
		/// </summary>
		private readonly Dictionary<int, CalendarTerm> _calendarTerm = new Dictionary<int, CalendarTerm>();
		public IReadOnlyDictionary<int, CalendarTerm> CalendarTerm => _calendarTerm;
		
		/// <summary>
		/// Filled alongside _calendarTerm, and each date may be added only once.
		/// </summary>
		private readonly Dictionary<UserDate, int> _eventCounts = new Dictionary<UserDate, int>();
		public IReadOnlyDictionary<UserDate, int> EventCounts => _eventCounts;

		public bool NeedRokuyo
		{
			get;
		}
		public bool HasBackgroundImage
		{
			get;
		}
		
		public Bitmap BackgroundBitmap
		{
			get;
		}

		public Bitmap BackgroundLeftBitmap
		{
			get;
		}

		public Bitmap BackgroundRightBitmap
		{
			get;
		}

		public Color FontColor
		{
			get;
		}

		public Color BackgroundColor
		{
			get;
		}

		public DayOfWeek DayOfWeek
		{
			get;
			protected set;
		}
		
		public UserDate FirstDay
		{
			get;
			protected set;
		}

		public UserDate LastDay
		{
			get;
			protected set;
		}

		public UserWeek FirstWeek
		{
			get;
			protected set;
		}

		public UserWeek LastWeek
		{
			get;
			protected set;
		}
		
		public int WeekCount
		{
			get;
			protected set;
		}
		
		public WidgetCalendarBaseViewModel(IGarvivikTheme theme)
		{
			// Read once at construction; a later preference change is not reflected.
			NeedRokuyo = GarvivikApplication.Current.UserContext.UserPreference.ShowRokuyo.Value;
			
			// Theme
			if (!(theme is IPlatformGarvivikTheme platformTheme) || !(platformTheme.LoadImage(ThemeImageResourceName.calendar_background) is Bitmap bg))
			{
				// Reached when the theme is not a platform theme or the background image is not a
				// Bitmap; plain colors are used and all three bitmaps stay null.
				HasBackgroundImage = false;
				
				FontColor = theme.ControlColor.Foreground.ToAndroidColor();
				BackgroundColor = theme.MainColor.ToAndroidColor();
				return;
			}

			HasBackgroundImage = true;
			BackgroundBitmap = bg;
			// Left and right images are loaded only when the main background exists.
			BackgroundLeftBitmap = platformTheme.LoadImage(ThemeImageResourceName.calendar_foreground_left);
			BackgroundRightBitmap = platformTheme.LoadImage(ThemeImageResourceName.calendar_foreground_right);

			// With a background image, colors come from the navigation bar palette instead of the
			// control and main colors.
			FontColor = theme.NavigationBar.Foreground.ToAndroidColor();
			BackgroundColor = theme.NavigationBar.Background.ToAndroidColor();
		}

		public async Task PrepareAsync(
			int maxBandStep,
			CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			// Sets the Widget viewport to the whole range before any days are read.
			GarvivikApplication.Current.Calendar.ChangeViewport(CalendarRangeType.Widget, new CalendarRange(FirstWeek, LastWeek), false);

			// Inclusive range: weeks numbered 10 through 14 give five passes.
			for (var week = FirstWeek; week <= LastWeek; week = week.Add(1))
			{
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				var days = GarvivikApplication.Current.Calendar.GetDays(week.Term);
				if (days.Any(x => !x.Value.IsDataLoaded))
				{
					// Completes at the first Updated emission after which all days report loaded;
					// a cancelled token cancels the task, so the await throws.
					await days.Select(x => x.Value.Updated).Merge()
						.FirstAsync(_ => days.Values.All(x => x.IsDataLoaded))
						.ToTask(cancellationToken);
				}

				// Returning here keeps the weeks already stored, leaving the dictionaries partly
				// filled.
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				_calendarTerm.Add(week.WeekNumber, new CalendarTerm(week.Term, days.Select(x => x.Value), maxBandStep));
				
				// Counts are computed for one week at a time and merged into _eventCounts.
				var adornerSourceProivder = new CountAdornerSourceProvider(new [] { week });
				var adornerSource         = adornerSourceProivder.Current;
				foreach (var (date, count) in adornerSource.Counts)
				{
					_eventCounts.Add(date, count);
				}
			}
		}
	}
}
