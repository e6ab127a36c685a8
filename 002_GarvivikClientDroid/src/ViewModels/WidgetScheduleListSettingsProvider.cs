using Garvivik.Client.Droid.Storages;
using Garvivik.Client.Droid.ViewModels;

#nullable enable
namespace Garvivik.Client.Droid.ViewModels
{
    public class WidgetScheduleListSettingsProvider(ISettingsStorage storage)
        : WidgetSettingsProvider<WidgetScheduleListSettingsProvider.SettingsKey>(storage)
    {
        public enum SettingsKey
        {
            Opacity,
        }

        /// <summary>
        /// Used when no opacity is stored for this widget.
        /// </summary>
        private const int _defaultOpacity = 100;
    }
}
