/*
 * Settings view model for a schedule list widget, backed by WidgetScheduleListSettingsProvider. It
 * holds only the opacity seekbar value.
 */
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Workers;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels
{
  public class WidgetSettingsScheduleListSettingsViewModel : WidgetSettingsBaseViewModel<WidgetScheduleListSettingsProvider>
  {
    readonly ReactiveProperty<int> _opacity;

    public override IReadOnlyReactiveProperty<int> OpacitySeekbar => _opacity;
  }
}
