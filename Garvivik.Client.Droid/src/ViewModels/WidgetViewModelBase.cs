/*
 * Base class for widget view models. It creates its own settings provider and initializes it in
 * the constructor for the widget id and kind, so subclasses can read settings at once.
 */
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System.Collections.Immutable;
using System.Reactive;

namespace Garvivik.Client.Droid.ViewModels;

public abstract class WidgetViewModelBase<TSettingsProvider>
  where TSettingsProvider : IWidgetSettingsProvider, new()
{
  protected TSettingsProvider SettingsProvider { get; }

  protected WidgetViewModelBase(int widgetId, WidgetKind kind)
  {
    SettingsProvider = new TSettingsProvider();
    SettingsProvider.Initialize(widgetId, kind);
  }
}
