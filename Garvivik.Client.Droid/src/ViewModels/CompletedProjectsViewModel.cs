/*
 * Defines the rows of a completed-projects list and a view model for that list. Each row is a
 * header or a project record, and each tags itself with a ViewType value. The view model's saved
 * state has no fields.
 */
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using GarvivikColor = Garvivik.Shared.Media.Color;

namespace Garvivik.Client.Droid.ViewModels
{
  public class CompletedProjectViewItem
  {
    public enum ViewType
    {
      Header,
      Project,
    }

    /// <summary>
    /// Common type for list rows. ViewType tells which concrete record a row is, so callers can
    /// branch on it without type tests.
    /// </summary>
    public interface ICompletedProjectViewItem
    {
      ViewType ViewType { get; }
    }

    public record Header : ICompletedProjectViewItem
    {
      public string Title { get; init; }
      /// <summary>
      /// The tag is fixed per record type, so it always matches the record.
      /// </summary>
      public ViewType ViewType => ViewType.Header;
    }

    public record Project : ICompletedProjectViewItem
    {
      public ClientProjectId Id { get; init; }
      public string Name { get; init; }
      public GarvivikColor Color { get; init; }
      public ViewType ViewType => ViewType.Project;
    }
  }

  public class CompletedProjectsViewModel : JsonViewModelBase<CompletedProjectsViewModel.SerializableData>
  {
    #region Persisted data

    /// <summary>
    /// Empty, so the only saved state is the fact that the view model existed; GetSerializableData
    /// always returns a blank instance.
    /// </summary>
    public class SerializableData
    {
    }

    #endregion

    readonly IReadOnlyReactiveProperty<bool> _hasItems;

    public IReadOnlyReactiveProperty<bool> HasItems { get; }

    #region ViewModelBase members

    protected override SerializableData GetSerializableData()
    {
      return new SerializableData()
      {
      };
    }

    #endregion
  }
}
