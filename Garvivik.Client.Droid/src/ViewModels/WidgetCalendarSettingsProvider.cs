/*
 * Calendar widget settings, keyed by opacity and band size, with defaults of 100 for opacity and
 * Medium for band size.
 */
using System.Text.Json;
using Android.Content;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Shared;

#nullable enable
namespace Garvivik.Client.Droid.ViewModels
{
    public class WidgetCalendarSettingsProvider
        : WidgetSettingsProvider<WidgetCalendarSettingsProvider.SettingsKey>
    {
        public enum SettingsKey
        {
            Opacity,
            BandSize,
        }

        public const int DefaultOpacity = 100;

        public enum BandSize
        {
            /// <summary>
            /// Numbering starts at 1, so Medium is 2 and Large is 3; zero names no size.
            /// </summary>
            Small = 1,
            Medium,
            Large,
        }

        public const BandSize DefaultBandSize = BandSize.Medium;
    }
}
