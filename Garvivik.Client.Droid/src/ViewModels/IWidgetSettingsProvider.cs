/*
 * Widget settings contract: initialize for a widget id and kind, dump to and load from a string,
 * then commit.
 */
using System.Text.Json;
using Android.Content;
using Garvivik.Shared;
using Garvivik.Client.Droid.ViewModels;

#nullable enable
namespace Garvivik.Client.Droid.ViewModels
{
    public interface IWidgetSettingsProvider
    {
        bool Initialized { get; }

        void Initialize(int widgetId, WidgetKind kind);
        string DumpSettings();
        void LoadSettings(string dumpedData);
        void CommitSettings();
    }
}
