/*
 * Settings view model for a to-do list widget. Besides the opacity seekbar value, it keeps the
 * project list, a list of excluded project ids, and one row per project.
 */
using Android.Widget;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Reactive;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Garvivik.Client.Droid.ViewModels
{
  public class WidgetTodoListSettingsViewModel : WidgetSettingsBaseViewModel<WidgetTodoListSettingsProvider>
  {
    /// <summary>
    /// A row carries a project's id and name, plus a visible flag that, unlike the id and name, is
    /// a writable ReactiveProperty.
    /// </summary>
    public class WidgetSettingsTodoItem
    {
      readonly ClientProjectId _id;
      readonly string _name;
      readonly ReactiveProperty<bool> _visible;

      public ClientProjectId Id => _id;
      public string Name => _name;
      public ReactiveProperty<bool> Visible => _visible;
    }

    readonly ProjectList _projectList;
    readonly ReactiveProperty<int> _opacity;
    readonly List<ClientProjectId> _excludedList;

    public override IReadOnlyReactiveProperty<int> OpacitySeekbar => _opacity;
    public WidgetSettingsTodoItem[] TodoItems { get; private set; }
  }
}
