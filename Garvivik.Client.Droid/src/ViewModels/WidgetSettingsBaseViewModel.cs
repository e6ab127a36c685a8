/*
 * Base class for widget settings screens. Each view model creates its own settings provider and
 * prepares it in PrepareCoreAsync. InitializeAsync starts a fresh screen by passing a snapshot
 * with no settings dump to the base PrepareAsync, so only the stored preferences are read. On a
 * state restore, the saved dump of values is loaded into the provider before the subclass reads it
 * in LoadSettingsCore. FlushSettings commits the pending values and then requests a one-time
 * update of the widget.
 */
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Workers;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
  public abstract class WidgetSettingsBaseViewModel<TSettingsProvider> : JsonViewModelBase<WidgetSettingsBaseViewModel<TSettingsProvider>.SerializableData>
    where TSettingsProvider : IWidgetSettingsProvider, new()
  {
    public class SerializableData
    {
      public required int WidgetId { get; init; }
      public required WidgetKind WidgetKind { get; init; }
      public required string? SettingsDump { get; init; }
    }

    int _widgetId;

    WidgetKind _widgetKind;

    public abstract IReadOnlyReactiveProperty<int> OpacitySeekbar { get; }

    protected abstract void LoadSettingsCore(TSettingsProvider settingsProvider);
    public abstract void SetOpacity(int value);

    protected TSettingsProvider SettingsProvider { get; }

    protected WidgetSettingsBaseViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
    {
      SettingsProvider = new TSettingsProvider();
    }

    #region ViewModelBase members

    /// <summary>
    /// The dump includes uncommitted edits as well as stored values, so changes made before
    /// FlushSettings survive a save of the view state.
    /// </summary>
    protected override SerializableData GetSerializableData()
    {
      return new SerializableData()
      {
        WidgetId = _widgetId,
        WidgetKind = _widgetKind,
        SettingsDump = SettingsProvider.DumpSettings(),
      };
    }

    protected override Task PrepareCoreAsync(SerializableData data)
    {
      _widgetId = data.WidgetId;
      _widgetKind = data.WidgetKind;

      // Initialize opens the preferences that every other provider call needs. It is skipped when
      // the provider is already open.
      if (!SettingsProvider.Initialized)
        SettingsProvider.Initialize(data.WidgetId, data.WidgetKind);

      // The dump is null on a fresh start from InitializeAsync. Otherwise its values become
      // pending edits on top of the stored preferences.
      if (data.SettingsDump != null)
        SettingsProvider.LoadSettings(data.SettingsDump);

      // Runs last, so the subclass sees the identity and the restored values.
      LoadSettingsCore(SettingsProvider);

      return Task.CompletedTask;
    }

    #endregion

    public Task InitializeAsync(int widgetId, WidgetKind widgetKind)
    {
      var data = new SerializableData()
      {
        WidgetId = widgetId,
        WidgetKind = widgetKind,
        SettingsDump = null,
      };
      return PrepareAsync(data);
    }

    public void FlushSettings()
    {
      // Writes the pending values to preferences and clears them. Only then does it ask for a
      // one-time widget update for this widget id.
      SettingsProvider.CommitSettings();

      Workers.WidgetUpdateWorker.OneTimeRequestForInteraction(
        Android.App.Application.Context,
        new WidgetUpdateWorker.InteractionRequestParameters(_widgetId));
    }
  }
}
