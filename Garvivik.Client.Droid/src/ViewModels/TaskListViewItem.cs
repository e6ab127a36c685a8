/*
 * Models the rows of a task list, where each row is either a task row wrapping an ITaskListItem or
 * a section header. ViewType tells a consumer which kind a row is without type checks. A Task row
 * reads every property through from the wrapped item, so it always reflects the item last
 * supplied. Update swaps the item and options and then signals DataModified so bound views can
 * refresh. Headers are usually built through SectionHeader.Create, which infers the type of the
 * section value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.ViewModels
{
	#region TaskListViewItem

	public abstract class TaskListViewItem
	{
		public enum ItemViewType
		{
			Item,
			Header
		}

		public abstract ItemViewType ViewType
		{
			get;
		}

		protected TaskListViewItem()
		{
		}

		#region Item

		public class Task : TaskListViewItem
		{
			/// <summary>
			/// Flags combine bitwise, for example ShowStar | ShowDate gives 0x21, and None (0)
			/// means no extra decorations.
			/// </summary>
			[Flags]
			public enum ViewOptions
			{
				None          = 0x00,
				ShowStar      = 0x01,
				ShowHierarchy = 0x02,
				ShowProject   = 0x04,
				ShowParent    = 0x08,
				HasInteraction= 0x10,
				ShowDate      = 0x20,
				ShowReorder   = 0x40
			}

			/// <summary>
			/// Emits one Unit for each Update call; a plain Subject replays nothing, so only
			/// current subscribers see a change.
			/// </summary>
			private readonly Subject<Unit> _dataModified = new Subject<Unit>();

			/// <summary>
			/// Replaced by Update, so the properties below read whichever item is current rather
			/// than a snapshot.
			/// </summary>
			private ITaskListItem _item;

			public override ItemViewType ViewType => ItemViewType.Item;

			#region Properties

			public TaskFamilyId Id => _item.Id;

			public string ProjectName => _item.Project.Name;

			public Color ProjectColor => _item.Project.DefaultColor;

			public IParentTask Parent => _item.Parent;

			public string Title => _item.Title;

			public bool IsAllday => _item.IsAllday;

			public UserDateTime? StartsAt => _item.StartsAt;

			public UserDateTime? EndsAt => _item.EndsAt;

			public bool HasComment => !string.IsNullOrEmpty(_item.Comment);

			public bool HasLocation => !string.IsNullOrEmpty(_item.Location);

			public IReadOnlyList<TaskListLabelInfo> Labels => _item.Labels;

			public bool HasChildren => _item.HasChildren;

			public bool HasAttachment => _item.HasAttachment;

			public int HierarchicalLevel => _item.HierarchicalLevel;

			public bool IsStarred => _item.IsStarred;

			public bool IsFinished => _item.IsFinished;

			public bool HasReminder => _item.HasReminder;

			public bool HasLabel => Labels.Any();

			public ViewOptions Options
			{
				get;
				private set;
			}

			/// <summary>
			/// Null unless the wrapped item implements IRoutineTaskListItem.
			/// </summary>
			public ClientRoutineId? RoutineId => (_item as IRoutineTaskListItem)?.RoutineId;

			/// <summary>
			/// Uses RootTaskId when the item is a DefaultTaskListItem and that value is present;
			/// otherwise the row's own Id is treated as the root.
			/// </summary>
			public TaskFamilyId RootTaskId => (_item as DefaultTaskListItem)?.RootTaskId is { } rootTaskId ? new TaskFamilyId(rootTaskId) : _item.Id;

			/// <summary>
			/// Starts false and is not changed by this class.
			/// </summary>
			public ReactiveProperty<bool> IsMoving
			{
				get;
			} = new ReactiveProperty<bool>(false);

			public IObservable<Unit> DataModified => _dataModified;

			#endregion

			public Task(ITaskListItem item, ViewOptions viewOptions)
			{
				_item   = item;
				Options = viewOptions;
			}

			public void Update(ITaskListItem item, ViewOptions viewOptions)
			{
				_item   = item;
				Options = viewOptions;

				// Fires only after both fields are assigned, so subscribers reading properties see
				// the new item and options.
				_dataModified.OnNext(default);
			}

			// 利用可能な ViewModel から限定的に利用可能なもの以外は使わないようにする
			internal ITaskListItem UnsafeGetRawItem()
			{
				return _item;
			}
		}

		#endregion

		#region SectionHeader

		public class SectionHeader : TaskListViewItem
		{
			public override ItemViewType ViewType => ItemViewType.Header;

			public string Title
			{
				get;
			}

			/// <summary>
			/// Protected, so headers come from Create or the generic subclass and always carry a
			/// section value.
			/// </summary>
			protected SectionHeader(string title)
			{
				Title = title;
			}

			/// <summary>
			/// TSection is inferred from the argument, so a caller can write Create(section, title)
			/// without naming the type.
			/// </summary>
			public static SectionHeader<TSection> Create<TSection>(TSection section, string title)
			{
				return new SectionHeader<TSection>(section, title);
			}
		}

		public class SectionHeader<TSection> : SectionHeader
		{
			public TSection Section
			{
				get;
			}

			public SectionHeader(TSection section, string title) : base(title)
			{
				Section = section;
			}
		}

		#endregion
	}

	#endregion
}
