using System.Collections.Immutable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Runtime;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics;
using Garvivik.Client.Droid.Properties;
using Garvivik.Client.Droid.Repositories.Repositories.ToDo;
using Garvivik.Client.Droid.Repositories.Repositories.ToDo.Domains;
using Garvivik.Client.Droid.Services;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Infrastructures.Extensions;
using Garvivik.Client.Droid.Views.Properties;
using Garvivik.Client.Extensions;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Common.LocalizedStrings;
using Garvivik.Client.Logics.Domains.Common.ValueObjects;
using Garvivik.Client.Logics.Domains.Common.ValueObjects.Colors;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Domains.ToDo.Interfaces;
using Garvivik.Client.Logics.Domains.ToDo.LocalizedStrings;
using Garvivik.Client.Logics.Domains.UserSettings;
using Garvivik.Client.Logics.Services;
using Garvivik.Client.Logics.Services.Auth;
using Garvivik.Client.Logics.ValueObjects;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Java.Interop;
using Type = Garvivik.Client.Logics.Domains.ToDo.Interfaces.Type;

namespace Garvivik.Client.Droid.ViewModels;

public partial class TaskListViewModel : JsonViewModelBase<TaskListViewModel.SerializableData>, IStringResourceResolver
{
    private partial class SearchedViewSource : TaskListViewSourceBase<ProjectData, SearchedTaskList>,
        TaskSearchViewModel.ISearchViewSource
    {
        /// <summary>
        /// A search result is read-only, so every command and creation path throws
        /// NotSupportedException. Callers must not reach them from this source.
        /// </summary>
        public override NewCommand New => throw new NotSupportedException();
        public override EditCommand Edit => throw new NotSupportedException();
        public override FinishCommand Finish => throw new NotSupportedException();
        public override DeleteCommand Delete => throw new NotSupportedException();

        public override IntermediateData GetInitialData() => throw new NotSupportedException();

        public override bool GetToggledCreationStar(bool current) => throw new NotSupportedException();

        protected override LogicResult<ITaskListItem> CreateTaskCore(string title, bool isStarred) =>
            throw new NotSupportedException();

        public override IViewSourceParameters GetParameters() => throw new NotSupportedException();
    }

    private partial class StarredViewSource : TaskListViewSourceBase<ProjectData, StarredTaskList>
    {
        /// <summary>
        /// Tasks created in the starred list always start starred, whatever the current state.
        /// </summary>
        public override bool GetToggledCreationStar(bool current) => true;
    }

    private partial class SubtaskViewSource : SortableTaskListViewSourceBase<SubtaskList>
    {
        /// <summary>
        /// Subtasks cannot be sorted here, and the list takes focus when it opens.
        /// </summary>
        public override bool CanSort => false;
        public override bool HasInitialFocus => true;
    }
}
