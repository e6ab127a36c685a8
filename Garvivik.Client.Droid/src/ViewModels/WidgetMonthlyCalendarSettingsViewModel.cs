/*
 * Settings view model for a monthly calendar widget, backed by WidgetCalendarSettingsProvider. It
 * keeps the opacity seekbar value and the band size in reactive properties.
 */
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels
{
  public class WidgetMonthlyCalendarSettingsViewModel : WidgetSettingsBaseViewModel<WidgetCalendarSettingsProvider>
  {
    readonly ReactiveProperty<int> _opacity;
    readonly ReactiveProperty<WidgetCalendarSettingsProvider.BandSize> _bandSize;

    public override IReadOnlyReactiveProperty<int> OpacitySeekbar => _opacity;

    public IReadOnlyReactiveProperty<WidgetCalendarSettingsProvider.BandSize> BandSize => _bandSize;
  }
}
