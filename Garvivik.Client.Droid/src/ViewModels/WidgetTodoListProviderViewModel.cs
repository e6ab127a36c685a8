using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Garvivik.Client;
using Garvivik.Client.Droid;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Shared;
using MessagePack;
using static Garvivik.Client.Logics.Procedures.ToDo.ProjectList;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class WidgetTodoListProviderViewModel
    {
        private readonly int _appWidgetId;
        public IReadOnlyList<IWidgetTodoItem> Items => _items;
        private List<IWidgetTodoItem> _items = new List<IWidgetTodoItem>();

        public WidgetTodoListProviderViewModel(int appWidgetId)
        {
            _appWidgetId = appWidgetId;
        }

        /// <summary>
        /// Runs synchronously and replaces _items with a newly built list on each call.
        /// </summary>
        public void PrepareAsync()
        {
            List<IWidgetTodoItem> GetItems(ClientProjectId[] restrictIds)
            {
                var model = new ProjectList();
                var pl = model.GetAll();
                // Both font sizes follow the calendar band size: Small 8, Medium 10, Large 12, ExtraLarge
                // 14; any other value falls back to 8.
                var (listNameFontSize, taskNameFontSize) = GarvivikApplication.Current.UserContext.UserClientPreference.CalendarBandSize.Value switch
                {
                    CalendarBandSize.Small => (8f, 8f),
                    CalendarBandSize.Medium => (10f, 10f),
                    CalendarBandSize.Large => (12f, 12f),
                    CalendarBandSize.ExtraLarge => (14f, 14f),
                    _ => (8f, 8f),
                };

                // The inbox comes first, then normal projects, then restricted ones; ToList forces
                // the lazy per-project enumeration, so each project's task list is loaded here
                // rather than when Items is read.
                return new[] { pl.InboxProject }
                    .Concat(pl.NormalProjects)
                    .Concat(pl.RestrictedProjects)
                    .Where(x => !restrictIds.Contains(x.Project.ProjectId)) // 表示対象外のプロジェクトを除外
                    .SelectMany(x => EnumerateItemsAndSubList(x, listNameFontSize, taskNameFontSize))
                    .ToList();
            }

            // With an empty array the Where filter in GetItems keeps every project.
            var restrictIds = System.Array.Empty<ClientProjectId>();
            _items = GetItems(restrictIds);
        }

        /// <summary>
        /// Loads the project's task list and yields nothing when every group in it is empty, so a
        /// header never appears without tasks; otherwise it yields the header, then the tasks of
        /// all groups in order.
        /// </summary>
        internal static IEnumerable<IWidgetTodoItem> EnumerateItemsAndSubList(ProjectInfo info, float listFontSize, float taskFontSize)
        {
            var taskList = new ProjectTaskList(info.Project.ProjectId);
            taskList.Initialize();
            if (!taskList.Items.Any(x => x.Any())) yield break;
            yield return new WidgetTodoHeaderItem(info.Project.Name, listFontSize);
            foreach (var item in taskList.Items.SelectMany(x => x))
            {
                yield return new WidgetTodoItem(item, taskFontSize);
            }
        }

        public class WidgetTodoItem : IWidgetTodoItem
        {
            public Color Color { get; }
            public string Title { get; }
            public bool HasTime { get; }
            public string? TimeString { get; }
            public bool HasLabels { get; }
            public SpannableStringBuilder? LabelText { get; }
            public int HierarchicalLevel { get; }
            public bool IsStarred { get; }
            public bool IsFinished { get; }
            public int TaskResourceId { get; }
            public TodoItemArgs TodoItemArgs { get; }
            public float FontSize { get; }

            public WidgetTodoItem(ITaskListItem item, float fontSize)
            {
                Color = item.Project.DefaultColor.ToAndroidColor();
                Title = item.Title;
                // A task counts as timed if it has either a start or an end; TimeString, and
                // LabelText below, stay null when their flag is false.
                HasTime = (item.StartsAt is not null) || (item.EndsAt is not null);
                if (HasTime) TimeString = DateTimeHelper.ToDateTimeString(item.StartsAt, item.EndsAt, item.IsAllday);
                HasLabels = item.Labels.Any();
                if (HasLabels) LabelText = ToSpannableStringBuilder(item);
                HierarchicalLevel = item.HierarchicalLevel;
                IsStarred = item.IsStarred;
                IsFinished= item.IsFinished;
                TaskResourceId = item.IsFinished ? Resource.Drawable.icon_checked_24 : Resource.Drawable.icon_unchecked_24;
                TodoItemArgs = new TodoItemArgs(item.Id);
                FontSize = fontSize;
            }

            /// <summary>
            /// Colors each label name with its own color and separates the names with uncolored
            /// commas. For labels A and BC, the first pass appends A, spans 0 to 1 and sets count
            /// to 1. The second pass appends a comma, sets count to 2, appends BC and spans 2 to 4,
            /// giving A,BC.
            /// </summary>
            internal static SpannableStringBuilder ToSpannableStringBuilder(ITaskListItem item)
            {
                var builder = new SpannableStringBuilder();
                var count = 0;
                foreach (var x in item.Labels)
                {
                    if (count != 0)
                    {
                        builder.Append(",");
                        count = builder.Length();
                    }

                    builder.Append(x.Name);
                    builder.SetSpan(new ForegroundColorSpan(x.Color.ToAndroidColor()), count, builder.Length(), SpanTypes.ExclusiveExclusive);
                    count = builder.Length();
                }

                return builder;
            }
        }

        public class WidgetTodoHeaderItem : IWidgetTodoItem
        {
            public string Title { get; }
            public float FontSize { get; }

            public WidgetTodoHeaderItem(string title, float fontSize)
            {
                Title = title;
                FontSize = fontSize;
            }
        }

        [MessagePackObject]
        public class TodoItemArgs
        {
            [Key(0)]
            public long Id { get; set; }

            [Key(1)]
            public RepeatOrder RepeatOrder { get; set; }

            [Key(2)]
            public TaskFamilyType Type { get; set; }

            public TodoItemArgs() { }

            /// <summary>
            /// Flattens the family id: the id value becomes a long, and the repeat order and type
            /// are kept so that GetTaskFamilyId can rebuild it.
            /// </summary>
            public TodoItemArgs(TaskFamilyId familyId)
            {
                Id = AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(familyId.Value);
                RepeatOrder = familyId.RepeatOrder;
                Type = familyId.Type;
            }

            public TaskFamilyId GetTaskFamilyId()
            {
                // The type picks which id kind to wrap; RepeatOrder is used only for routines, and
                // an unknown type throws.
                return Type switch
                {
                    TaskFamilyType.Normal => new TaskFamilyId(new ClientTaskId(Id)),
                    TaskFamilyType.Routine => new TaskFamilyId(new ClientRoutineId(Id), RepeatOrder),
                    TaskFamilyType.Anomaly => new TaskFamilyId(new ClientAnomalyRoutineId(Id)),
                    _ => throw new System.InvalidOperationException("対応していません")
                };
            }
        }
    }
}
