/*
 * Presents completed tasks for a selectable term. The current term sits in a reactive property and
 * is the only value saved to JSON. Alongside it the class exposes the list of available terms, the
 * displayed items, a flag for whether there are any items, and a stream of changed task items.
 */
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Reactive;
using System.Reactive.Subjects;
using System;
using System.Collections.Generic;

namespace Garvivik.Client.Droid.ViewModels
{
  public class CompletedTasksViewModel : JsonViewModelBase<CompletedTasksViewModel.SerializableData>
  {
    #region Persistent data

    public class SerializableData
    {
      /// <summary>
      /// Only the chosen term is persisted. The groups and items are not part of the saved data.
      /// </summary>
      public required CompletedTasks.TermItem CurrentTerm { get; init; }
    }

    #endregion

    readonly CompletedTasks _model;
    readonly ReactiveProperty<CompletedTasks.TermItem> _currentTerm;
    readonly ReactiveProperty<IReadOnlyList<CompletedTasks.Group>> _groups;
    readonly IReadOnlyList<CompletedTasks.TermItem> _terms;
    readonly IReadOnlyReactiveProperty<bool> _hasItems;

    /// <summary>
    /// Backs ItemChanged. Outside code sees only IObservable, so only this class can push items
    /// into it.
    /// </summary>
    readonly Subject<TaskListViewItem.Task> _itemChanged;

    public IReadOnlyList<CompletedTasks.TermItem> Terms => _terms;
    public IReadOnlyReactiveProperty<CompletedTasks.TermItem> CurrentTerm => _currentTerm;
    public IReadOnlyReactiveProperty<IReadOnlyList<TaskListViewItem>> Items { get; }
    public IReadOnlyReactiveProperty<bool> HasItems => _hasItems;

    public IObservable<TaskListViewItem.Task> ItemChanged => _itemChanged;

    #region ViewModelBase members

    protected override SerializableData GetSerializableData()
    {
      return new SerializableData()
      {
        CurrentTerm = CurrentTerm.Value,
      };
    }

    #endregion
  }
}
