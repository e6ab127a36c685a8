/*
 * Backs the task detail screen for three kinds of items: plain tasks, ordinary occurrences of a
 * routine, and exception occurrences of a routine. A small MessagePack record that names the item
 * is saved as view state. Preparing the view model turns that record into a data provider that
 * loads the item, and saving state asks the current provider for a fresh record. Each provider is
 * one object that acts as the provider, the display data and the command set, and it builds its
 * commands once, at construction, from project restrictions and plan features. The view model's
 * properties read through the current provider and fall back to empty defaults until it is
 * prepared, and starring can swap in a provider of a different kind.
 */
using System;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Lifecycle;
using JetBrains.Annotations;
using Garvivik.Client.Data;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Reminder;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using MessagePack;


namespace Garvivik.Client.Droid.ViewModels
{
    [MessagePackObject]
    public partial class TaskDetailViewModel : MessagePackViewModelBase<TaskDetailViewModel.ISerializableData>
    {
        /// <summary>
        /// Null until PrepareCoreAsync runs, and every property below checks it, so the view can
        /// bind before loading finishes. ChangeStar may replace it with a provider of another kind.
        /// </summary>
        private IDataProvider _dataProvider;

        public bool FromCalendar => _dataProvider?.FromCalendar ?? false;

        public bool IsFinished => _dataProvider?.Data.IsFinished ?? false;

        /// <summary>
        /// Falls back to an empty string while unprepared, as the other text properties do;
        /// ProjectColor falls back to black instead.
        /// </summary>
        public string Title => _dataProvider?.Data.Title ?? "";

        public bool IsStarred => _dataProvider?.Data.IsStarred ?? false;

        public bool IsSubtask => _dataProvider?.Data.IsSubtask ?? false;

        public string ParentTaskTitle => _dataProvider?.Data.ParentTaskTitle ?? string.Empty;

        public UserDateTime? StartsAt => _dataProvider?.Data.StartsAt;

        public UserDateTime? EndsAt => _dataProvider?.Data.EndsAt;

        public bool IsAllday => _dataProvider?.Data.IsAllday ?? false;

        public string ProjectName => _dataProvider?.Data.ProjectName ?? "";

        public Color ProjectColor => _dataProvider?.Data.ProjectColor ?? KnownColors.Black;

        /// <summary>
        /// Unlike the other text properties, this passes the provider's null through, both while
        /// unprepared and when the item has no labels.
        /// </summary>
        public Android.Text.SpannableString LabelDescription => _dataProvider?.Data.LabelDescription;

        /// <summary>
        /// The provider returns null when the item has neither start nor end reminders; this maps
        /// that null to an empty string.
        /// </summary>
        public string ReminderDescription => _dataProvider?.Data.ReminderDescription ?? string.Empty;

        /// <summary>
        /// The provider returns null for plain tasks and for disabled repetition, and that null
        /// becomes an empty string here.
        /// </summary>
        public string RoutineDescription => _dataProvider?.Data.RoutineDescription ?? string.Empty;

        public string Location => _dataProvider?.Data.Location ?? "";

        public string Comment => _dataProvider?.Data.Comment ?? "";

        /// <summary>
        /// Gives an empty array rather than null while unprepared, so binding code can enumerate it
        /// without a check.
        /// </summary>
        public IReadOnlyList<AttachmentFileListItem> AttachmentFiles => _dataProvider?.Data.AttachmentFiles ?? Array.Empty<AttachmentFileListItem>();

        /// <summary>
        /// Only plain-task providers know about subtasks. Routine and exception providers report
        /// false, and so does an unprepared view model.
        /// </summary>
        public bool HasSubTask => _dataProvider is NormalTaskDataProvider ntdp && ntdp.HasSubtask;

        /// <summary>
        /// Null until the view model is prepared, so callers must check it before reaching any
        /// command.
        /// </summary>
        public ICommands Commands => _dataProvider?.Commands;

        /// <summary>
        /// True only after preparation, when the item has a non-empty location and the platform
        /// reports a map application. Location is empty while unprepared, so the first check mainly
        /// short-circuits the two later ones.
        /// </summary>
        public bool CanOpenMap => Prepared.Value && !string.IsNullOrEmpty(Location) && PlatformGarvivikApplication.Current.MapApplication.HasMapApplication;

        public TaskDetailViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        #region SerializableData

        /// <summary>
        /// Saved-state records, one per item kind. Each holds only identifiers and the calendar
        /// flag and rebuilds its provider by looking the item up again, so saved state stays small
        /// and a reload shows current data.
        /// </summary>
        public static class SerializableData
        {
            [MessagePackObject]
            public class NormalTask : IInternalISerializableData
            {
                /// <summary>
                /// The integer keys fix each field's position in the MessagePack payload.
                /// Renumbering them would make previously saved state read into the wrong fields.
                /// </summary>
                [Key(0)]
                public ClientTaskId Id { get; set; }

                [Key(1)]
                public bool FromCalendar { get; set; }

                /// <summary>
                /// The parameterless constructor and the settable properties let the record be
                /// created empty and then filled key by key when it is read back.
                /// </summary>
                public NormalTask()
                {
                }

                public NormalTask(ClientTaskId id, bool fromCalendar)
                {
                    Id = id;
                    FromCalendar = fromCalendar;
                }

                /// <summary>
                /// The explicit implementation keeps CreateDataProvider off the public surface, and
                /// PrepareCoreAsync reaches it through the private interface. A task that no longer
                /// exists makes this throw ItemNotFoundException.
                /// </summary>
                IDataProvider IInternalISerializableData.CreateDataProvider()
                {
                    return NormalTaskDataProvider.Create(Id, FromCalendar);
                }
            }

            [MessagePackObject]
            public class RoutineTask : IInternalISerializableData
            {
                [Key(0)]
                public ClientRoutineId Id { get; set; }

                /// <summary>
                /// Picks which occurrence of the routine is shown; together with Id it selects a
                /// single item.
                /// </summary>
                [Key(1)]
                public RepeatOrder RepeatOrder { get; set; }

                [Key(2)]
                public bool FromCalendar { get; set; }

                public RoutineTask()
                {
                }

                public RoutineTask(ClientRoutineId id, RepeatOrder repeatOrder, bool fromCalendar)
                {
                    Id = id;
                    RepeatOrder = repeatOrder;
                    FromCalendar = fromCalendar;
                }

                IDataProvider IInternalISerializableData.CreateDataProvider()
                {
                    // The provider returned here can be an exception provider, when the occurrence
                    // at this RepeatOrder has already become an exception item.
                    return RoutineTaskDataProvider.Create(Id, RepeatOrder, FromCalendar);
                }
            }

            [MessagePackObject]
            public class AnomalyTask : IInternalISerializableData
            {
                [Key(0)]
                public ClientAnomalyRoutineId Id { get; set; }

                [Key(1)]
                public bool FromCalendar { get; set; }

                public AnomalyTask()
                {
                }

                public AnomalyTask(ClientAnomalyRoutineId id, bool fromCalendar)
                {
                    Id = id;
                    FromCalendar = fromCalendar;
                }

                IDataProvider IInternalISerializableData.CreateDataProvider()
                {
                    // Throws ItemNotFoundException if the id no longer resolves to an exception
                    // item.
                    return AnomalyTaskDataProvider.Create(Id, FromCalendar);
                }
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// Read-only values for display. Providers implement this interface on themselves, so most
        /// values are read from the model on each access; the attachment list and a few lazily
        /// cached pieces are the exceptions.
        /// </summary>
        public interface IData
        {
            [NotNull]
            string Title { get; }

            [NotNull]
            string ProjectName { get; }

            Color ProjectColor { get; }

            ProjectAttributes ProjectAttributes { get; }

            UserDateTime? StartsAt { get; }

            UserDateTime? EndsAt { get; }

            bool IsAllday { get; }

            Android.Text.SpannableString LabelDescription { get; }

            string ReminderDescription { get; }

            string RoutineDescription { get; }

            string Location { get; }

            string Comment { get; }

            [NotNull]
            IReadOnlyList<AttachmentFileListItem> AttachmentFiles { get; }

            bool IsFinished { get; }

            bool IsStarred { get; }

            bool IsSubtask { get; }

            // NOTE: タスクの場合nullでない保証無し（Subtaskプロパティでチェック可能）、繰り返しの場合nullが保証される
            string ParentTaskTitle { get; }
        }

        #endregion

        #region CommandVisibility

        /// <summary>
        /// Unavailable actions are represented by shared hidden instances, so the command
        /// properties marked NotNull never return null, and callers learn whether a command is
        /// available from Visibility.
        /// </summary>
        public enum CommandVisibility
        {
            Enabled,
            Hidden,
        }

        #endregion

        #region CommandBase
        public abstract class CommandBase
        {
            public CommandVisibility Visibility { get; }

            /// <summary>
            /// Visibility is fixed when the command is built; no instance ever changes it.
            /// </summary>
            protected CommandBase(CommandVisibility visibility)
            {
                Visibility = visibility;
            }
        }

        #endregion

        #region AddSubtaskCommand
        public class AddSubtaskCommand : CommandBase
        {
            /// <summary>
            /// Shared hidden instance with no task id. Routine and exception items use it, and so
            /// do tasks that are already subtasks.
            /// </summary>
            public static AddSubtaskCommand Hidden { get; } = new AddSubtaskCommand(CommandVisibility.Hidden, null);

            public ClientTaskId? TaskId { get; }

            private AddSubtaskCommand(CommandVisibility visibility, ClientTaskId? taskId)
                : base(visibility)
            {
                TaskId = taskId;
            }

            /// <summary>
            /// The enabled form always carries the id of the task that would become the parent.
            /// </summary>
            public AddSubtaskCommand(ClientTaskId taskId)
              : this(CommandVisibility.Enabled, taskId)
            {
            }

            /// <summary>
            /// Reads the current plan each time it is called, so a plan change after the screen
            /// opens is seen. This check is separate from Visibility, so an enabled command can
            /// still lack the feature.
            /// </summary>
            public bool HasFeature()
            {
                return GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.Subtasks);
            }
        }

        #endregion
        
        #region CopyCommand

        public class CopyCommand : CommandBase
        {
            /// <summary>
            /// The hidden instance has no generator, so GetEditorParameters throws
            /// NotSupportedException on it.
            /// </summary>
            public static CopyCommand Hidden { get; } = new CopyCommand(CommandVisibility.Hidden, null);

            private readonly Func<TaskEditViewModel.IEditorParameters> _editorParametersGenerator;

            private CopyCommand(CommandVisibility visibility, Func<TaskEditViewModel.IEditorParameters> editorParametersGenerator)
                : base(visibility)
            {
                _editorParametersGenerator = editorParametersGenerator;
            }

            public CopyCommand([NotNull] Func<TaskEditViewModel.IEditorParameters> editorParametersGenerator)
                : this(CommandVisibility.Enabled, editorParametersGenerator)
            {
            }

            /// <summary>
            /// Runs the generator on every call, so the parameters reflect FromCalendar and the
            /// model as they are at that moment.
            /// </summary>
            public TaskEditViewModel.IEditorParameters GetEditorParameters()
            {
                if (_editorParametersGenerator == null)
                    throw new NotSupportedException();

                return _editorParametersGenerator();
            }
        }

        #endregion

        #region DeleteCommand

        public class DeleteCommand : CommandBase
        {
            [NotNull]
            private readonly Func<RoutineApplicableScope, Task> _execution;

            /// <summary>
            /// True for routine and exception providers, whose delete passes the
            /// RoutineApplicableScope on to the model; the plain-task delete ignores the scope.
            /// </summary>
            public bool IsRepeatDelete { get; }

            /// <summary>
            /// Unlike the other commands, this one has no shared hidden instance; each provider
            /// builds it enabled.
            /// </summary>
            public DeleteCommand(CommandVisibility visibility, bool isRepeatDelete, Func<RoutineApplicableScope, Task> execution)
                : base(visibility)
            {
                IsRepeatDelete = isRepeatDelete;
                _execution = execution;
            }

            public Task ExecuteAsync(RoutineApplicableScope scope)
            {
                return _execution(scope);
            }
        }
        #endregion

        #region AttachCommand

        public class AttachCommand : CommandBase
        {
            /// <summary>
            /// The lambda throws as soon as ExecuteAsync is called, before any Task is returned, so
            /// the caller gets NotSupportedException synchronously rather than a faulted Task.
            /// </summary>
            public static AttachCommand Hidden { get; } = new AttachCommand(CommandVisibility.Hidden, _ =>
            {
                throw new NotSupportedException();
            });

            /// <summary>
            /// Never null. For the hidden instance it is the lambda above that throws.
            /// </summary>
            [NotNull]
            private readonly Func<IReadOnlyList<IAttachmentFile>, Task> _execution;

            private AttachCommand(CommandVisibility visibility, [NotNull] Func<IReadOnlyList<IAttachmentFile>, Task> execution)
                : base(visibility)
            {
                _execution = execution;
            }

            public AttachCommand([NotNull] Func<IReadOnlyList<IAttachmentFile>, Task> execution)
                : this(CommandVisibility.Enabled, execution)
            {
            }

            public Task ExecuteAsync(IReadOnlyList<IAttachmentFile> files)
            {
                return _execution(files);
            }
        }

        #endregion

        #region EditCommand
        
        public abstract class EditCommand : CommandBase
        {
            /// <summary>
            /// Shared instance for restricted projects; calling ToEditData on it throws
            /// NotSupportedException.
            /// </summary>
            public static EditCommand Hidden { get; } = new HiddenEditCommand();

            /// <summary>
            /// Builds new editor parameters on every call; no instance is reused between calls.
            /// </summary>
            public abstract TaskEditViewModel.ITaskEditEditorParameters ToEditData();

            protected EditCommand(CommandVisibility visibility)
                : base(visibility)
            {
            }

            private class HiddenEditCommand : EditCommand
            {
                public HiddenEditCommand()
                    : base(CommandVisibility.Hidden)
                {
                }

                public override TaskEditViewModel.ITaskEditEditorParameters ToEditData()
                {
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Generic layer that runs a caller-supplied initializer on newly built parameters. Each
        /// provider can set fields such as the calendar flag without needing its own subclass for
        /// each case.
        /// </summary>
        public abstract class EditCommand<T> : EditCommand
            where T : TaskEditViewModel.IEditorParameters
        {
            [NotNull]
            private readonly Action<T> _editorParameterInitializer;

            /// <summary>
            /// Private, so subclasses can only go through the enabled constructor below; a typed
            /// edit command is therefore always Enabled.
            /// </summary>
            private EditCommand(CommandVisibility visibility, [NotNull] Action<T> editorParametersInitializer)
                : base(visibility)
            {
                _editorParameterInitializer = editorParametersInitializer;
            }

            protected EditCommand([NotNull] Action<T> editorParametersInitializer)
                : this(CommandVisibility.Enabled, editorParametersInitializer)
            {
            }

            /// <summary>
            /// Changes the object that is passed in and returns that same instance, so ToEditData
            /// can build and initialize the parameters in one expression.
            /// </summary>
            protected T ApplyEditorParametersInitializer(T parameters)
            {
                _editorParameterInitializer(parameters);
                return parameters;
            }
        }

        public class NormalEditCommand : EditCommand<TaskEditViewModel.EditorParameters.NormalTaskEdit>
        {
            private readonly ClientTaskId _taskId;

            public NormalEditCommand(ClientTaskId taskId, [NotNull] Action<TaskEditViewModel.EditorParameters.NormalTaskEdit> editorParametersInitializer) : base(editorParametersInitializer)
            {
                _taskId = taskId;
            }

            /// <summary>
            /// Starts from the task id, then lets the initializer fill in the remaining fields,
            /// such as CallFromCalendar.
            /// </summary>
            public override TaskEditViewModel.ITaskEditEditorParameters ToEditData()
            {
                return ApplyEditorParametersInitializer(new TaskEditViewModel.EditorParameters.NormalTaskEdit(_taskId));
            }
        }

        public class RoutineEditCommand : EditCommand<TaskEditViewModel.EditorParameters.RoutineTaskEdit>
        {
            private readonly ClientRoutineId _routineId;
            private readonly RepeatOrder _repeatOrder;

            public RoutineEditCommand(ClientRoutineId routineId, RepeatOrder repeatOrder, [NotNull] Action<TaskEditViewModel.EditorParameters.RoutineTaskEdit> editorParametersInitializer) : base(editorParametersInitializer)
            {
                _routineId = routineId;
                _repeatOrder = repeatOrder;
            }

            public override TaskEditViewModel.ITaskEditEditorParameters ToEditData()
            {
                return ApplyEditorParametersInitializer(new TaskEditViewModel.EditorParameters.RoutineTaskEdit(_routineId, _repeatOrder));
            }
        }

        public class AnomalyEditCommand : EditCommand<TaskEditViewModel.EditorParameters.AnomalyTaskEdit>
        {
            private readonly ClientAnomalyRoutineId _anomalyRoutineId;

            public AnomalyEditCommand(ClientAnomalyRoutineId anomalyRoutineId, [NotNull] Action<TaskEditViewModel.EditorParameters.AnomalyTaskEdit> editorParametersInitializer) : base(editorParametersInitializer)
            {
                _anomalyRoutineId = anomalyRoutineId;
            }

            public override TaskEditViewModel.ITaskEditEditorParameters ToEditData()
            {
                return ApplyEditorParametersInitializer(new TaskEditViewModel.EditorParameters.AnomalyTaskEdit(_anomalyRoutineId));
            }
        }

        #endregion

        #region ICommands

        /// <summary>
        /// Implemented by the providers themselves. The five command properties never return null;
        /// where an action is unavailable they return a hidden instance.
        /// </summary>
        public interface ICommands
        {
            [NotNull]
            AddSubtaskCommand AddSubtaskCommand { get; }

            [NotNull]
            CopyCommand CopyCommand { get; }

            [NotNull]
            EditCommand EditCommand { get; }

            [NotNull]
            DeleteCommand DeleteCommand { get; }

            [NotNull]
            AttachCommand AttachCommand { get; }

            void SetStatus(bool hasFinished);

            /// <summary>
            /// Returns the provider to use afterwards. Plain and exception providers return
            /// themselves, while a routine provider returns a new exception provider built from the
            /// id the model gives back.
            /// </summary>
            IDataProvider SetStar(bool isStarred);

            Task DeleteAttachmentAsync([NotNull] ClientAttachmentFileId id);
        }

        #endregion

        #region IDataProvider

        /// <summary>
        /// The single object the view model holds. In every implementation here, Data and Commands
        /// are the same object seen through different interfaces.
        /// </summary>
        public interface IDataProvider
        {
            [NotNull]
            IData Data { get; }

            ICommands Commands { get; }

            bool FromCalendar { get; }

            /// <summary>
            /// Produces a record that recreates an equivalent provider the next time the view model
            /// is prepared.
            /// </summary>
            [NotNull]
            ISerializableData GetSerializableData();
        }

        #endregion

        #region IInternalISerializableData

        /// <summary>
        /// Private, so only types nested in this class can implement it; PrepareCoreAsync rejects
        /// any other ISerializableData.
        /// </summary>
        private interface IInternalISerializableData : ISerializableData
        {
            IDataProvider CreateDataProvider();
        }

        #endregion

        #region AnomalyTaskDataProvider

        /// <summary>
        /// Provider for an exception occurrence of a routine. It is reached from an exception
        /// record, from a routine record whose occurrence is now an exception, and after a routine
        /// occurrence is starred.
        /// </summary>
        private sealed class AnomalyTaskDataProvider : GarvivikTaskBase<AnomalyTask>
        {
            private RoutineParameters _routineParameters;

            public override UserDateTime? StartsAt => Model.Term.StartsAt;

            public override UserDateTime? EndsAt => Model.Term.EndsAt;

            public override bool IsAllday => Model.IsAllday;

            public override bool IsSubtask => false;

            public override string ParentTaskTitle => null;

            public override AddSubtaskCommand AddSubtaskCommand => AddSubtaskCommand.Hidden;

            public override CopyCommand CopyCommand { get; }

            public override EditCommand EditCommand { get; }

            public override DeleteCommand DeleteCommand { get; }

            public override AttachCommand AttachCommand { get; }

            protected override ImmutableSortedSet<MarginMinutes> StartReminders => Model.StartReminders;

            protected override ImmutableSortedSet<MarginMinutes> EndReminders => Model.EndReminders;

            /// <summary>
            /// Fetched from the model on first read and cached. A null result is not cached, so it
            /// is fetched again on the next read.
            /// </summary>
            protected override RoutineParameters RoutineParameters => _routineParameters ??= Model.GetRoutineParameters();

            public AnomalyTaskDataProvider(AnomalyTask model, bool fromCalendar)
                : base(model, fromCalendar)
            {
                // In a restricted project, edit, attach and copy are hidden, but delete stays
                // enabled.
                var isProjectRestricted = model.Project.Attributes.HasFlag(ProjectAttributes.Restricted);

                EditCommand = isProjectRestricted ?
                    EditCommand.Hidden :
                    new AnomalyEditCommand(model.AnomalyRoutineId, x =>
                    {
                        // The lambda reads FromCalendar when ToEditData runs. That property is
                        // fixed at construction, so every call sets the same value.
                        x.CallFromCalendar = FromCalendar;
                    });

                // Passing true marks this as a repeat-aware delete, so the scope the caller picks
                // reaches Model.Delete.
                DeleteCommand = new DeleteCommand(CommandVisibility.Enabled, true, DeleteAsync);

                AttachCommand = isProjectRestricted ?
                    AttachCommand.Hidden :
                    new AttachCommand(AppendAttachmentFilesAsync);

                // Built last; CreateCopyCommand reads Model through the property, which the base
                // constructor has already set.
                CopyCommand = CreateCopyCommand();
            }

            public static AnomalyTaskDataProvider Create(ClientAnomalyRoutineId id, bool fromCalendar)
            {
                var itemBase = Routine.GetItemOrNull(id);

                // Anything other than an exception item, including a null lookup result, raises
                // ItemNotFoundException.
                return itemBase switch
                {
                    AnomalyTask anomalyTask => new AnomalyTaskDataProvider(anomalyTask, fromCalendar),
                    _ => throw new ItemNotFoundException("存在しない例外タスクです")
                };
            }

            public override Task DeleteAttachmentAsync(ClientAttachmentFileId id)
            {
                // The model call runs on a thread-pool thread. AttachmentFiles is not rebuilt
                // afterwards.
                return Task.Run(() =>
                {
                    Model.DeleteAttachmentFile(id);
                });
            }

            public override ISerializableData GetSerializableData()
            {
                return new SerializableData.AnomalyTask(Model.AnomalyRoutineId, FromCalendar);
            }

            public override IDataProvider SetStar(bool isStarred)
            {
                Model.SetStar(isStarred);
                // Starring leaves the item an exception item, so this same provider remains valid
                // and is returned.
                return this;
            }

            private Task DeleteAsync(RoutineApplicableScope scope)
            {
                return Task.Run(() => { Model.Delete(scope); });
            }

            private Task AppendAttachmentFilesAsync(IReadOnlyList<IAttachmentFile> files)
            {
                return Task.Run(() => { Model.AppendAttachmentFiles(files); });
            }

            /// <summary>
            /// Returns the hidden instance for a restricted project, or when the plan lacks
            /// ProjectLabels and the item has labels, so no copy is offered that would carry labels
            /// the current plan does not allow. Otherwise the generator picks the parameters on
            /// each call: creation parameters when opened from the calendar, task-edit copy
            /// parameters otherwise.
            /// </summary>
            private CopyCommand CreateCopyCommand()
            {
                var isProjectRestricted = Model.Project.Attributes.HasFlag(ProjectAttributes.Restricted);

                if (isProjectRestricted)
                    return CopyCommand.Hidden;

                // Labels here are read straight from the model rather than through the cached
                // Labels property.
                var canUseLabel = GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.ProjectLabels);

                if (!canUseLabel && Model.GetLabels().Any())
                    return CopyCommand.Hidden;

                return new CopyCommand(() =>
                {
                    TaskEditViewModel.IEditorParameters result;

                    if (!FromCalendar)
                        result = new TaskEditViewModel.EditorParameters.AnomalyTaskCopyForTaskEdit(Model.AnomalyRoutineId);
                    else
                        result = new TaskEditViewModel.EditorParameters.AnomalyTaskCopyForCreation(Model.AnomalyRoutineId);

                    return result;
                });
            }
        }

        #endregion

        #region GarvivikTaskBase

        /// <summary>
        /// Shared base for the three providers. One object is the provider, the display data and
        /// the command set, and subclasses supply dates, reminders, repetition, parent information
        /// and commands. Most display values read through to the model on each access. Labels are
        /// cached on first use, subclasses cache their own lookups, and the attachment list is
        /// copied once.
        /// </summary>
        private abstract class GarvivikTaskBase<T> : IDataProvider, IData, ICommands
            where T : ITask
        {
            #region Abstraction

            public abstract UserDateTime? StartsAt { get; }

            public abstract UserDateTime? EndsAt { get; }

            public abstract bool IsAllday { get; }

            protected abstract ImmutableSortedSet<MarginMinutes> StartReminders { get; }

            protected abstract ImmutableSortedSet<MarginMinutes> EndReminders { get; }

            protected abstract RoutineParameters RoutineParameters { get; }

            public abstract bool IsSubtask { get; }

            public abstract string ParentTaskTitle { get; }

            public abstract AddSubtaskCommand AddSubtaskCommand { get; }

            public abstract CopyCommand CopyCommand { get; }

            public abstract EditCommand EditCommand { get; }

            public abstract DeleteCommand DeleteCommand { get; }

            public abstract AttachCommand AttachCommand { get; }

            #endregion
            #region ICommands

            public abstract Task DeleteAttachmentAsync(ClientAttachmentFileId id);

            public abstract ISerializableData GetSerializableData();

            public abstract IDataProvider SetStar(bool isStarred);

            #endregion

            /// <summary>
            /// Set first in the constructor; subclass constructors depend on it already being set
            /// when they build their commands.
            /// </summary>
            protected T Model { get; }

            public bool FromCalendar { get; }

            /// <summary>
            /// Returning this lets the view model read Data and Commands without separate objects;
            /// both stay valid for as long as the provider lives.
            /// </summary>
            public IData Data => this;

            public ICommands Commands => this;

            public string Title => Model.Title;

            public string ProjectName => Model.Project.Name;

            public Color ProjectColor => Model.Project.Color;

            public ProjectAttributes ProjectAttributes => Model.Project.Attributes;

            private IReadOnlyList<ProjectLabel> _labels;

            /// <summary>
            /// Cached on first read. An empty list is cached too, because only null triggers
            /// another load.
            /// </summary>
            private IReadOnlyList<ProjectLabel> Labels => _labels ??= Model.GetLabels();

            public Android.Text.SpannableString LabelDescription
            {
                get
                {
                    if (!Labels.Any())
                    {
                        return null;
                    }

                    // Each label keeps its own color and the names are separated by a comma and a
                    // space. Two labels A and B become one spannable string reading "A, B", with A
                    // and B each in their label's color.
                    return SpannableStringHelper.JoinStringWithColor(Labels.Select(x => (x.Name, x.Color)), ", ", false);
                }
            }

            public string ReminderDescription
            {
                get
                {
                    // Null only when both reminder sets are empty; one non-empty side is enough to
                    // build the text.
                    if (!StartReminders.Any() && !EndReminders.Any())
                    {
                        return null;
                    }

                    return ReminderHelper.ToTaskDetailString(StartReminders, EndReminders, StartsAt, EndsAt, IsAllday);
                }
            }

            public string RoutineDescription
            {
                get
                {
                    // A null RoutineParameters counts as disabled. The plain-task provider returns
                    // null, so plain tasks always get null here.
                    if (!(RoutineParameters?.IsEnabled ?? false))
                    {
                        return null;
                    }

                    return RoutineParameters.ToDetailString();
                }
            }

            public string Location => Model.Location;

            public string Comment => Model.Comment;

            /// <summary>
            /// Copied from model.Images once, in the constructor. Appending or deleting attachments
            /// through this provider leaves this list as it was; only a provider built later sees
            /// the new files.
            /// </summary>
            public IReadOnlyList<AttachmentFileListItem> AttachmentFiles { get; }

            public bool IsFinished => Model.HasFinished;

            public bool IsStarred => Model.IsStarred;

            /// <summary>
            /// Forwards to the model on the calling thread; ChangeStatus is what moves the call
            /// onto the thread pool.
            /// </summary>
            public void SetStatus(bool hasFinished)
            {
                Model.SetStatus(hasFinished);
            }

            protected GarvivikTaskBase(T model, bool fromCalendar)
            {
                Model = model;

                FromCalendar = fromCalendar;

                AttachmentFiles =
                    model.Images.Select(x => x.ToAttachmentFileListItem()).ToArray();
            }
        }

        #endregion

        #region RoutineTaskDataProvider

        /// <summary>
        /// Provider for an ordinary routine occurrence, identified by the routine id together with
        /// RepeatOrder.
        /// </summary>
        private sealed class RoutineTaskDataProvider : GarvivikTaskBase<RoutineTaskItem>
        {
            private RoutineParameters _routineParameters;

            public override UserDateTime? StartsAt => Model.Term.StartsAt;

            public override UserDateTime? EndsAt => Model.Term.EndsAt;

            public override bool IsAllday => Model.IsAllday;

            public override bool IsSubtask => false;

            public override string ParentTaskTitle => null;

            public override AddSubtaskCommand AddSubtaskCommand => AddSubtaskCommand.Hidden;

            public override CopyCommand CopyCommand { get; }

            public override EditCommand EditCommand { get; }

            public override DeleteCommand DeleteCommand { get; }

            public override AttachCommand AttachCommand { get; }

            protected override ImmutableSortedSet<MarginMinutes> StartReminders => Model.StartReminders;

            protected override ImmutableSortedSet<MarginMinutes> EndReminders => Model.EndReminders;

            protected override RoutineParameters RoutineParameters => _routineParameters ??= Model.GetRoutineParameters();

            private RoutineTaskDataProvider(RoutineTaskItem model, bool fromCalendar)
                : base(model, fromCalendar)
            {
                var isProjectRestricted = model.Project.Attributes.HasFlag(ProjectAttributes.Restricted);

                EditCommand = isProjectRestricted ?
                    EditCommand.Hidden :
                    new RoutineEditCommand(model.RoutineId, model.RepeatOrder, x =>
                    {
                        x.CallFromCalendar = FromCalendar;
                    });

                DeleteCommand = new DeleteCommand(CommandVisibility.Enabled, true, DeleteAsync);

                AttachCommand = isProjectRestricted ?
                    AttachCommand.Hidden :
                    new AttachCommand(AppendAttachmentFilesAsync);

                CopyCommand = CreateCopyCommand();
            }

            /// <summary>
            /// Returns IDataProvider rather than its own type because the occurrence may already be
            /// an exception item, in which case an exception provider is built. A missing item
            /// throws ItemNotFoundException.
            /// </summary>
            public static IDataProvider Create(ClientRoutineId id, RepeatOrder repeatOrder, bool fromCalendar)
            {
                var itemBase = Routine.GetItemOrNull(id, repeatOrder);

                return itemBase switch
                {
                    RoutineTaskItem routineTask => new RoutineTaskDataProvider(routineTask, fromCalendar),
                    AnomalyTask anomalyTask => new AnomalyTaskDataProvider(anomalyTask, fromCalendar),
                    _ => throw new ItemNotFoundException("存在しない繰り返しタスクです")
                };
            }

            public override Task DeleteAttachmentAsync(ClientAttachmentFileId id)
            {
                return Task.Run(() => Model.DeleteAttachmentFile(id));
            }

            public override ISerializableData GetSerializableData()
            {
                // Saves the routine id and RepeatOrder. If the occurrence later becomes an
                // exception, a reload still resolves it through the exception branch in Create.
                return new SerializableData.RoutineTask(Model.RoutineId, Model.RepeatOrder, FromCalendar);
            }

            public override IDataProvider SetStar(bool isStarred)
            {
                // The model returns the id of the exception item that now holds the star, and the
                // new provider keeps this provider's FromCalendar. This provider is left
                // unchanged; ChangeStar swaps in the returned one.
                var anomalyRoutineId = Model.SetStar(isStarred);

                return AnomalyTaskDataProvider.Create(anomalyRoutineId, FromCalendar);
            }

            private Task DeleteAsync(RoutineApplicableScope scope)
            {
                return Task.Run(() => Model.Delete(scope));
            }

            private Task AppendAttachmentFilesAsync(IReadOnlyList<IAttachmentFile> files)
            {
                return Task.Run(() => Model.AppendAttachmentFiles(files));
            }

            /// <summary>
            /// Same rules as the exception provider's copy command, but the parameters carry the
            /// routine id and RepeatOrder.
            /// </summary>
            private CopyCommand CreateCopyCommand()
            {
                var isProjectRestricted = Model.Project.Attributes.HasFlag(ProjectAttributes.Restricted);

                if (isProjectRestricted)
                    return CopyCommand.Hidden;

                var canUseLabel = GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.ProjectLabels);

                if (!canUseLabel && Model.GetLabels().Any())
                    return CopyCommand.Hidden;

                return new CopyCommand(() =>
                {
                    TaskEditViewModel.IEditorParameters result;

                    if (!FromCalendar)
                        result = new TaskEditViewModel.EditorParameters.RoutineTaskCopyForTaskEdit(Model.RoutineId, Model.RepeatOrder);
                    else
                        result = new TaskEditViewModel.EditorParameters.RoutineTaskCopyForCreation(Model.RoutineId, Model.RepeatOrder);

                    return result;
                });
            }
        }


        #endregion

        #region NormalTaskDataProvider

        /// <summary>
        /// Provider for a plain task, the only kind that has parent and subtask relations.
        /// </summary>
        private sealed class NormalTaskDataProvider : GarvivikTaskBase<TaskBase>
        {
            /// <summary>
            /// A separate flag is needed because null is a valid cached answer meaning "no parent".
            /// With ??= alone, a top-level task would repeat the lookup on every read.
            /// </summary>
            private bool _isParentTaskCached = false;
            private ITask _parentTask = null;
            /// <summary>
            /// Nullable so that ??= caches both true and false after the first model query.
            /// </summary>
            private bool? _hasSubtask = null;

            private ITask ParentTask
            {
                get
                {
                    if (_isParentTaskCached)
                        return _parentTask;

                    _parentTask = Model.GetParentTask();
                    _isParentTaskCached = true;
                    return _parentTask;
                }
            }

            public bool HasSubtask => _hasSubtask ??= Model.GetHasSubtask();

            public override UserDateTime? StartsAt => Model.StartsAt;

            public override UserDateTime? EndsAt => Model.EndsAt;

            public override bool IsAllday => Model.IsAllday;

            /// <summary>
            /// Uses the cached parent lookup, so a parent linked after this provider was built is
            /// not seen by it.
            /// </summary>
            public override bool IsSubtask => ParentTask is not null;

            public override string ParentTaskTitle => ParentTask?.Title;

            public override AddSubtaskCommand AddSubtaskCommand { get; }

            public override CopyCommand CopyCommand { get; }

            public override EditCommand EditCommand { get; }

            public override DeleteCommand DeleteCommand { get; }

            public override AttachCommand AttachCommand { get; }

            protected override ImmutableSortedSet<MarginMinutes> StartReminders => Model.StartReminders;

            protected override ImmutableSortedSet<MarginMinutes> EndReminders => Model.EndReminders;

            /// <summary>
            /// Plain tasks never repeat, so RoutineDescription is always null for them.
            /// </summary>
            protected override RoutineParameters RoutineParameters => null;

            private NormalTaskDataProvider(TaskBase model, bool fromCalendar)
                : base(model, fromCalendar)
            {
                var isProjectRestricted = model.Project.Attributes.HasFlag(ProjectAttributes.Restricted);

                // Reading IsSubtask here runs the parent lookup during construction. A subtask
                // gets the hidden command, so subtasks are offered only one level deep; a
                // top-level task gets an enabled command for its own id.
                AddSubtaskCommand = IsSubtask ? AddSubtaskCommand.Hidden : new(Model.Id);

                EditCommand = isProjectRestricted ?
                    EditCommand.Hidden :
                    new NormalEditCommand(model.Id, x =>
                    {
                        x.CallFromCalendar = FromCalendar;
                    });

                // false marks this as a non-repeat delete; DeleteAsync ignores the scope it
                // receives.
                DeleteCommand = new DeleteCommand(CommandVisibility.Enabled, false, DeleteAsync);

                AttachCommand = isProjectRestricted ?
                    AttachCommand.Hidden :
                    new AttachCommand(AppendAttachmentFilesAsync);

                CopyCommand = CreateCopyCommand();
            }

            public static NormalTaskDataProvider Create(ClientTaskId id, bool fromCalendar)
            {
                // A missing task becomes an ItemNotFoundException that names the id, instead of a
                // null provider.
                var item =
                    TaskBase.GetOrNull(id) ??
                    throw new ItemNotFoundException($"{id} のタスクが見つかりませんでした。");

                return new NormalTaskDataProvider(item, fromCalendar);
            }

            public override Task DeleteAttachmentAsync(ClientAttachmentFileId id)
            {
                return Task.Run(() => Model.DeleteAttachmentFile(id));
            }

            public override ISerializableData GetSerializableData()
            {
                return new SerializableData.NormalTask(Model.Id, FromCalendar);
            }

            public override IDataProvider SetStar(bool isStarred)
            {
                Model.SetStar(isStarred);

                return this;
            }

            /// <summary>
            /// Deletes the task together with its subtasks, whatever scope is passed in.
            /// </summary>
            private Task DeleteAsync(RoutineApplicableScope _)
            {
                return Task.Run(() => Model.DeleteWithSubtasks());
            }

            private Task AppendAttachmentFilesAsync(IReadOnlyList<IAttachmentFile> files)
            {
                return Task.Run(() => Model.AppendAttachmentFiles(files));
            }

            private CopyCommand CreateCopyCommand()
            {
                var isProjectRestricted = Model.Project.Attributes.HasFlag(ProjectAttributes.Restricted);

                if (isProjectRestricted)
                    return CopyCommand.Hidden;

                var canUseLabel = GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.ProjectLabels);

                if (!canUseLabel && Model.GetLabels().Any())
                    return CopyCommand.Hidden;

                return new CopyCommand(() =>
                {
                    TaskEditViewModel.IEditorParameters result;

                    if (!FromCalendar)
                        result = new TaskEditViewModel.EditorParameters.NormalTaskCopyForTaskEdit(Model.Id);
                    else
                        result = new TaskEditViewModel.EditorParameters.NormalTaskCopyForCreation(Model.Id);

                    return result;
                });
            }
        }

        #endregion

        /// <summary>
        /// Tests only the ScheduleOrTaskDetail bit of the stored hint flags; other bits do not
        /// affect the result.
        /// </summary>
        public bool GetIsTutorialShown()
        {
            return GarvivikApplication.Current.PreferencesStorage.GetHintShownOnViews().HasFlag(ViewsToShowHint.ScheduleOrTaskDetail);
        }

        /// <summary>
        /// Records the same ScheduleOrTaskDetail flag that GetIsTutorialShown tests.
        /// </summary>
        public void UpdateTutorialShown()
        {
            GarvivikApplication.Current.PreferencesStorage.AddHintShownOnView(ViewsToShowHint.ScheduleOrTaskDetail);
        }

        /// <summary>
        /// Runs SetStar off the caller's thread and replaces the held provider with whatever it
        /// returns; for a routine occurrence that is a new exception provider. Does nothing while
        /// unprepared, and a null result keeps the old provider.
        /// </summary>
        public Task ChangeStar(bool isStar)
        {
            return Task.Run(() =>
            {
                var dataProvider = _dataProvider?.Commands?.SetStar(isStar);
                if (dataProvider == null)
                    return;

                // From here on, GetSerializableData saves an exception record for a starred
                // routine occurrence instead of a routine record.
                _dataProvider = dataProvider;
            });
        }

        public Task ChangeStatus(bool hasFinished)
        {
            // The provider is kept, since SetStatus returns nothing. An unprepared view model does
            // nothing.
            return Task.Run(() => _dataProvider?.Commands?.SetStatus(hasFinished));
        }

        protected override Task PrepareCoreAsync(ISerializableData data)
        {
            // The type check runs before any Task is created, so a record of the wrong kind throws
            // from this method directly rather than through the returned Task.
            var internalData =
                data as IInternalISerializableData
                ?? throw new ArgumentException($"{data.GetType().Name} は {nameof(IInternalISerializableData)} を実装していません。");

            // The item lookup and provider construction, including the parent lookup for plain
            // tasks, run inside the profiler session.
            return ProfilerHelper.Run(() => _dataProvider = internalData.CreateDataProvider(), ProfilerSession);
        }

        public Task InitializeAsync(ISerializableData data)
        {
            // Public entry point for callers; it goes through the base class's PrepareAsync
            // instead of calling PrepareCoreAsync directly.
            return PrepareAsync(data);
        }

        protected override ISerializableData GetSerializableData()
        {
            // Saving before preparation is treated as an error, so an unprepared view model never
            // writes empty state.
            if (_dataProvider == null)
                throw GetSaveStateBeforePreparedException();

            // Delegates to the current provider, whose kind may have changed since preparation
            // because of ChangeStar.
            return _dataProvider.GetSerializableData();
        }

    }
}
