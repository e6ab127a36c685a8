/*
 * Schedule list widget settings with a single key, opacity, and a private default of 100.
 */
using Garvivik.Client.Droid.ViewModels;

#nullable enable
namespace Garvivik.Client.Droid.ViewModels
{
    public class WidgetScheduleListSettingsProvider
        : WidgetSettingsProvider<WidgetScheduleListSettingsProvider.SettingsKey>
    {
        public enum SettingsKey
        {
            Opacity,
        }

        private const int _defaultOpacity = 100;
    }
}
