using Android.Content;
using Garvivik.Client.Droid.FrontEnd;
using Garvivik.Client.Droid.FrontEnd.LayoutOptions;
using Garvivik.Client.Droid.Model;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Logic;
using Garvivik.Client.Logics.Logic.Calendar;
using Garvivik.Client.Logics.Logic.Calendar.TaskItemRelation;
using Garvivik.Client.Logics.Utility.DataStructures;
using Garvivik.Client.Shared.Messages;
using Garvivik.Shared;
using System.Text.Json;


namespace Garvivik.Client.Droid.ViewModels
{
    public partial class TaskDetailViewModel : JsonViewModelBase<TaskDetailViewModel.ISerializableData>
    {
        /// <summary>
        /// Detail source for an anomaly task. It always reports itself as top-level, so it never
        /// has a parent title to show.
        /// </summary>
        private sealed class AnomalyTaskDataProvider : GarvivikTaskBase<AnomalyTask>
        {
            /// <inheritdoc />
            public override bool IsSubtask => false;

            /// <inheritdoc />
            public override string? ParentTaskTitle => null;
        }

        /// <summary>
        /// Detail source for a routine task item, treated as top-level: it never reports being a
        /// subtask and has no parent title.
        /// </summary>
        private sealed class RoutineTaskDataProvider : GarvivikTaskBase<RoutineTaskItem>
        {
            /// <inheritdoc />
            public override bool IsSubtask => false;

            /// <inheritdoc />
            public override string? ParentTaskTitle => null;
        }

        /// <summary>
        /// Detail source for a normal task. It supplies no routine parameters, so nothing
        /// routine-specific is shown for these tasks.
        /// </summary>
        private sealed class NormalTaskDataProvider : GarvivikTaskBase<TaskBase>
        {
            /// <inheritdoc />
            protected override RoutineParameters? RoutineParameters => null;
        }
    }
}
