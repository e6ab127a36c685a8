/*
 * Settings provider for a to-do list widget, whose preferences hold an opacity and a list of
 * project ids under the SettingsKey names.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
  public class WidgetTodoListSettingsProvider : WidgetSettingsProvider<WidgetTodoListSettingsProvider.SettingsKey>
  {
    const int _defaultOpacity = 100;

    /// <summary>
    /// The member names are the preference keys, so renaming one orphans the values already stored
    /// under the old name.
    /// </summary>
    public enum SettingsKey
    {
      Opacity,
      ClientProjectIds,
    }

    public class IntermediateData
    {
      int _opacity;
      ClientProjectId[]? _clientProjectIds;

      public int Opacity { get; set; }
      public ClientProjectId[] ClientProjectIds { get; set; }
    }
  }
}
