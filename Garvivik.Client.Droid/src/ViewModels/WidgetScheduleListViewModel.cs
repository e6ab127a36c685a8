/*
 * Holds the display values a schedule-list widget needs for one date: the theme's foreground and
 * main colors as Android colors, the Rokuyo preference, and that date's Rokuyo.
 */
using Android.Graphics;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Droid.ViewModels
{
    public class WidgetScheduleListViewModel
    {
        public Color FontColor { get; }
        public Color MainColor { get; }
        public bool IsShowRokuyo { get; }

        public Rokuyo Rokuyo { get; }
        public UserDate TargetDate { get; }

        public WidgetScheduleListViewModel(IGarvivikTheme theme, UserDate targetDate)
        {
            FontColor = theme.ControlColor.Foreground.ToAndroidColor();
            MainColor = theme.MainColor.ToAndroidColor();
            // Read once at construction; a later change to the preference needs a new instance to
            // take effect.
            IsShowRokuyo = GarvivikApplication.Current.UserContext.UserPreference.ShowRokuyo.Value;
            Rokuyo = JapaneseCalendarHelper.GetRokuyo(targetDate);
            TargetDate = targetDate;
        }
    }
}
