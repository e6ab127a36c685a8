using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.Annotations;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class TaskListViewModel : MessagePackViewModelBase<TaskListViewModel.SerializableData>, IStringResourceResolver, ITaskListAdapterViewModel
    {
        /// <summary>
        /// Screen state that is saved and restored: the quick-create text, the star toggle and
        /// whether reordering is on. It is null until PrepareCoreAsync runs, then holds either the
        /// restored value or the source's initial data, and the input subscriptions made there keep
        /// it current.
        /// </summary>
        private IntermediateData? _intermediateData;
        /// <summary>
        /// The active list source. The public members below read it through null checks, so before
        /// preparation they return empty or default results instead of throwing.
        /// </summary>
        private IViewSource? _viewSource;

        /// <summary>
        /// Holds the subscriptions made by the latest PrepareCoreAsync. Assigning a new value
        /// disposes the set held before.
        /// </summary>
        private readonly SerialDisposable _preparedDisposable = new SerialDisposable();

        /// <summary>
        /// Receives a copy of the source's Title on each change, so the view binds to one property
        /// that outlives any single source.
        /// </summary>
        private readonly ReactiveProperty<string> _listTitle = new ReactiveProperty<string>();
        public IReadOnlyReactiveProperty<string> ListTitle => _listTitle;

        /// <summary>
        /// Text of the quick-create input. After preparation each change is also written into
        /// _intermediateData.CreationText, with null stored as an empty string.
        /// </summary>
        public ReactiveProperty<string> CreationText { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// Resolved again on each read, so it follows whichever source is current. It is empty
        /// before preparation. Sources share one default hint resource, which SubtaskViewSource
        /// overrides.
        /// </summary>
        public string CreationTextHint => _viewSource == null ? string.Empty : GetResourceString(_viewSource.CreationTextHintResourceId);

        /// <summary>
        /// Star state for the next quick-created task. It is set by ToggleIsCreationStarred, by
        /// CreateTaskAsync after each attempt and by PrepareCoreAsync. For the starred list the
        /// toggle keeps it true.
        /// </summary>
        private readonly ReactiveProperty<bool> _isCreationStarred = new ReactiveProperty<bool>();
        public IReadOnlyReactiveProperty<bool> IsCreationStarred => _isCreationStarred;

        /// <summary>
        /// This is the source's own VisibleItems list, changed in place rather than replaced. The
        /// view learns about those changes through ItemsChanges.
        /// </summary>
        public IReadOnlyList<TaskListViewItem>? Items => _viewSource?.Items;

        /// <summary>
        /// Before preparation these three fall back to false, false and Available.
        /// </summary>
        public bool CanSort => _viewSource?.CanSort ?? false;
        public bool HasInitialFocus => _viewSource?.HasInitialFocus ?? false;
        public InstantTaskCreationAvailability TaskCreationAvailability => _viewSource?.TaskCreationAvailability ?? InstantTaskCreationAvailability.Available;

        /// <summary>
        /// Read from the saved screen state, not from the source. PrepareCoreAsync clears it when
        /// the source cannot sort.
        /// </summary>
        public bool IsReordering => _intermediateData?.IsReordering ?? false;

        /// <summary>
        /// Builds a search source that has no TaskListViewModel behind it. It needs only string
        /// lookup, throws for commands, initial data and parameters, and is driven through
        /// BeginSearch.
        /// </summary>
        public static TaskSearchViewModel.ISearchViewSource CreateSearchViewSource(IStringResourceResolver stringResourceResolver) => new SearchedViewSource(stringResourceResolver);

        /// <summary>
        /// Sources return themselves here, so New, Edit, Finish and Delete come from the concrete
        /// source. A hidden New, Finish or Delete command throws if it is used.
        /// </summary>
        public ICommands? Commands => _viewSource?.Commands;
        /// <summary>
        /// Change stream for the list adapter. Each event is raised after the matching change has
        /// already been applied to Items, so its indices describe the list as it now is.
        /// </summary>
        public IItemsChanges? ItemsChanges => _viewSource?.ItemsChanges;

        /// <summary>
        /// Raised only when an empty title is submitted to CreateTaskAsync.
        /// </summary>
        [NotNull]
        public IObservable<Unit> CloseKeyboardRequested => _closeKeyboardRequested;

        private readonly Subject<Unit> _closeKeyboardRequested = new Subject<Unit>();

        /// <summary>
        /// Relays the source's close request. That request is raised after a label or project is
        /// deleted and after a project is finished.
        /// </summary>
        [NotNull]
        public IObservable<Unit> CloseRequested => _closeRequested;

        private readonly Subject<Unit> _closeRequested = new Subject<Unit>();

        /// <summary>
        /// Nothing is prepared here. InitializeAsync has to run before the list has a source.
        /// </summary>
        public TaskListViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        /// <summary>
        /// Starts a fresh screen. The parameters are wrapped without intermediate data, so
        /// PrepareCoreAsync takes the source's initial values and reordering starts off.
        /// </summary>
        public Task InitializeAsync(IViewSourceParameters viewSourceParameters)
        {
            return PrepareAsync(new SerializableData
            {
                Core = viewSourceParameters
            });
        }

        /// <summary>
        /// The source decides the next value. By default it flips the current one, but the starred
        /// list keeps it true. The call is ignored before preparation.
        /// </summary>
        public void ToggleIsCreationStarred()
        {
            if (_viewSource == null)
            {
                return;
            }

            _isCreationStarred.Value = _viewSource.GetToggledCreationStar(_isCreationStarred.Value);
        }

        /// <summary>
        /// An empty title is not sent to the source. It only asks to close the keyboard and reports
        /// success.
        /// </summary>
        public async Task<LogicResult> CreateTaskAsync()
        {
            // Null text is treated as empty.
            var title = CreationText.Value ?? "";
            var isStarred = IsCreationStarred.Value;

            if (string.IsNullOrEmpty(title))
            {
                _closeKeyboardRequested.OnNext(Unit.Default);
                return LogicResult.Success();
            }

            // The source call and the reset of the input run on a thread-pool thread. isStarred
            // was read before this point, so toggling the star while the task is being created
            // does not change the task being created.
            var r = await Task.Run(() =>
            {
                // Checked again inside the task. Without a source the method reports failure and
                // leaves the input alone.
                if (_viewSource == null)
                {
                    return LogicResult.Failure();
                }

                // After a creation attempt, the input box and star are reset to the source's
                // initial values, whether or not the creation succeeded.
                var logicResult = _viewSource.CreateTask(title, isStarred);

                var initialIntermediateData = _viewSource.GetInitialData();
                CreationText.Value = initialIntermediateData.CreationText;
                _isCreationStarred.Value = initialIntermediateData.IsCreationStarred;

                return logicResult;
            });

            return r;
        }

        /// <summary>
        /// Writes the inverse of the row's current finished flag to the model on a worker thread.
        /// The row itself is not touched here, so any visible change has to arrive through the
        /// model's change events.
        /// </summary>
        public Task ToggleStatusAsync(TaskListViewItem.Task item)
        {
            return Task.Run(() =>
            {
                if (_viewSource == null)
                {
                    return;
                }

                _viewSource.SetStatus(item.UnsafeGetRawItem(), !item.IsFinished);
            });
        }

        /// <summary>
        /// Same pattern as ToggleStatusAsync, but for the star. The row is not updated directly.
        /// </summary>
        public Task ToggleStarAsync(TaskListViewItem.Task item)
        {
            return Task.Run(() =>
            {
                if (_viewSource == null)
                {
                    return;
                }

                _viewSource.SetStar(item.UnsafeGetRawItem(), !item.IsStarred);
            });
        }

        /// <summary>
        /// Each item is processed concurrently, and the removed rows of all items are flattened
        /// into one array. An empty input returns an empty array.
        /// </summary>
        public async Task<IReadOnlyList<ItemWithIndex<TaskListViewItem.Task>>> MarkAsDeletedAsync(IReadOnlyList<TaskListViewItem.Task> items)
        {
            // Nothing is marked before preparation or for an empty selection.
            if (_viewSource == null || items.IsEmpty())
            {
                return Array.Empty<ItemWithIndex<TaskListViewItem.Task>>();
            }

            // Each per-item call returns the rows it removed, each with its index as it was when
            // that call ran. The per-item results are concatenated in the order of the input
            // items.
            return (await Task.WhenAll(items.Select(item => _viewSource.MarkAsDeletedAsync(item)))).SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Undoes MarkAsDeletedAsync. Rows whose ids are still pending deletion come back at their
        /// model positions, and other rows are ignored.
        /// </summary>
        public void UnmarkAsDeleted(IReadOnlyList<TaskListViewItem.Task> items) => _viewSource?.UnmarkAsDeleted(items);

        /// <summary>
        /// Commits the ids of the given rows. The ids are matched against the model directly, so a
        /// given row is deleted even if it was never marked first.
        /// </summary>
        public Task CommitDeletionAsync(IReadOnlyList<TaskListViewItem.Task> items)
        {
            if (_viewSource == null)
            {
                return Task.CompletedTask;
            }

            return _viewSource.CommitDeletionAsync(items);
        }

        /// <summary>
        /// Commits every id currently pending deletion in the source.
        /// </summary>
        public Task CommitDeletionAsync()
        {
            if (_viewSource == null)
            {
                return Task.CompletedTask;
            }

            return _viewSource.CommitDeletionAsync();
        }

        /// <summary>
        /// Any change to the reordering flag causes a full reload. The reason is that
        /// ProjectViewSource picks its row view options from the isReordering value passed at
        /// construction.
        /// </summary>
        public Task SetReorderingAsync(bool isReordering)
        {
            if (_viewSource == null)
            {
                return Task.CompletedTask;
            }

            // Turning reordering on is refused when the source cannot sort, but turning it off is
            // allowed for any source.
            if (isReordering && !_viewSource.CanSort)
            {
                return Task.CompletedTask;
            }

            if (_intermediateData == null)
            {
                return Task.CompletedTask;
            }

            // The same value as now causes no reload.
            if (_intermediateData.IsReordering == isReordering)
            {
                return Task.CompletedTask;
            }

            // _intermediateData is what GetSerializableData saves, so the new flag is also what
            // any later save records.
            _intermediateData.IsReordering = isReordering;
            return ReloadAsync();
        }

        /// <summary>
        /// Each guard returns null, which means no drag starts. That happens when there is no
        /// source, when the source cannot sort, when there is no screen state or when reordering is
        /// off. Sortable sources also return null for a row that is not a task.
        /// </summary>
        public MultiItemReorderingSelection<TaskListViewItem.Task>? GetReorderingSelection(TaskListViewItem selectedItem)
        {
            if (_viewSource == null)
            {
                return null;
            }

            if (!_viewSource.CanSort)
            {
                return null;
            }

            if (_intermediateData == null)
            {
                return null;
            }

            if (!_intermediateData.IsReordering)
            {
                return null;
            }

            return _viewSource.GetReorderingSelection(selectedItem);
        }

        /// <summary>
        /// Uses the same guards as GetReorderingSelection, but reports a refusal as a failure
        /// result, so the caller can tell the drop was rejected.
        /// </summary>
        public MultiItemReorderingResult<TaskListViewItem.Task> MoveItemsAndGetActualTarget(MultiItemReorderingSelection<TaskListViewItem.Task> selection, TaskListViewItem toItem)
        {
            if (_viewSource == null)
            {
                return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
            }

            if (!_viewSource.CanSort)
            {
                return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
            }

            if (_intermediateData == null)
            {
                return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
            }

            if (!_intermediateData.IsReordering)
            {
                return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
            }

            return _viewSource.MoveItemsAndGetActualTarget(selection, toItem);
        }

        /// <summary>
        /// Persists a finished move. When a guard fails, the method completes at once without
        /// touching the model.
        /// </summary>
        public Task CommitReorderAsync(MultiItemReorderingSelection<TaskListViewItem.Task> selection, TaskListViewItem.Task toItem, ReorderingDirection direction)
        {
            if (_viewSource == null)
            {
                return Task.CompletedTask;
            }

            if (!_viewSource.CanSort)
            {
                return Task.CompletedTask;
            }

            if (_intermediateData == null)
            {
                return Task.CompletedTask;
            }

            if (!_intermediateData.IsReordering)
            {
                return Task.CompletedTask;
            }

            return _viewSource.CommitReorderAsync(selection, toItem, direction);
        }

        /// <summary>
        /// Unlike the other reordering calls, this one does not check the reordering flag, so a
        /// selection can still be released after reordering was switched off. A null selection is
        /// ignored.
        /// </summary>
        public void CancelReorder(MultiItemReorderingSelection<TaskListViewItem.Task> selection)
        {
            if (selection == null)
            {
                return;
            }

            if (_viewSource == null)
            {
                return;
            }

            if (!_viewSource.CanSort)
            {
                return;
            }

            _viewSource.CancelReorder(selection);
        }

        /// <summary>
        /// Saving state before PrepareCoreAsync has finished throws, because the parameters come
        /// from the view source.
        /// </summary>
        protected override SerializableData GetSerializableData()
        {
            if (_viewSource == null)
            {
                throw GetSaveStateBeforePreparedException();
            }

            // The parameters are rebuilt from the current source, so the saved state names the
            // list that is actually shown.
            var coreData = _viewSource.GetParameters();

            // Intermediate is not null here, because PrepareCoreAsync assigns _intermediateData
            // before it assigns _viewSource.
            return new SerializableData
            {
                Core = coreData,
                Intermediate = _intermediateData
            };
        }

        /// <summary>
        /// Restores or creates the view source. Every subscription goes into one
        /// CompositeDisposable, which replaces the previous one through _preparedDisposable, so a
        /// second prepare drops the first prepare's listeners.
        /// </summary>
        protected override async Task PrepareCoreAsync(SerializableData data)
        {
            // Only the nested ViewSourceParameters types implement the internal interface. Any
            // other IViewSourceParameters is rejected here.
            if (!(data.Core is IInternalViewSourceParameters internalParameters))
            {
                throw new ArgumentException(data.Core.GetType().Name + " は " + nameof(IInternalViewSourceParameters) + " を実装していません。");
            }

            // Clears the previous subscriptions before building the new source, so a stale
            // source's title and close events stop arriving.
            _preparedDisposable.Disposable = null;
            // Source construction and Initialize, which initializes the model and builds the rows,
            // run inside ProfilerHelper.Run. The saved reordering flag is passed in because
            // ProjectViewSource chooses its row options from it once, in its constructor.
            var viewSource = await ProfilerHelper.Run(() =>
            {
                var source = internalParameters.CreateViewSource(this, data.Intermediate?.IsReordering ?? false);
                source.Initialize();

                return source;
            }, ProfilerSession);

            // Collects the title, reload, close and input listeners so they can be dropped
            // together when the next preparation replaces them.
            var subscriptions = new CompositeDisposable();

            // 雑な実装なので伝播する変化はここで通知を受けたら系の内容を都度コピー
            viewSource.Title.Subscribe(x => { _listTitle.Value = x; }).AddTo(subscriptions);

            // Reload requests are fire-and-forget. Sources raise them after a successful project
            // or label edit.
            viewSource.ReloadRequested.Subscribe(_ => ReloadAsync().Forget()).AddTo(subscriptions);
            viewSource.CloseRequested.Subscribe(_ => _closeRequested.OnNext(Unit.Default)).AddTo(subscriptions);

            // SaveState 以前のデータが取れてる場合はそっちを優先
            _intermediateData = data.Intermediate ?? viewSource.GetInitialData();
            // The restored or initial values are pushed into the bound properties before the input
            // listeners are attached below.
            CreationText.Value = _intermediateData!.CreationText;
            _isCreationStarred.Value = _intermediateData.IsCreationStarred;

            // ソートできない場合は ソート状態だった場合は ソート状態を解除する
            if (!viewSource.CanSort && _intermediateData.IsReordering)
            {
                // SubtaskViewSource reports CanSort as false even though it derives from the
                // sortable base, so a subtask list always starts with reordering off.
                _intermediateData.IsReordering = false;
            }

            // SkipLatestValueOnSubscribe keeps the values just restored above from being written
            // straight back. Later edits then keep _intermediateData current for the next save.
            CreationText.SkipLatestValueOnSubscribe().Subscribe(x => _intermediateData!.CreationText = x ?? "").AddTo(subscriptions);
            _isCreationStarred.SkipLatestValueOnSubscribe().Subscribe(x => _intermediateData!.IsCreationStarred = x).AddTo(subscriptions);

            // グローバルに購読してるものだから、自分が見られる間だけ
            _preparedDisposable.Disposable = subscriptions;

            // ReSharper disable once MethodHasAsyncOverload
            await UIDispatcher.OnMainThread();

            // _viewSource is assigned last and on the main thread. Until then, every public member
            // sees null and returns its no-op default.
            _viewSource = viewSource;
        }

        /// <summary>
        /// Lets sources resolve strings through the view model. This is how they get titles, hints
        /// and the display names passed to edit commands.
        /// </summary>
        string IStringResourceResolver.Resolve([StringRes] int stringResourceId)
        {
            return GetResourceString(stringResourceId);
        }

        /// <summary>
        /// The data saved and restored for the screen. Core chooses the list through the
        /// IViewSourceParameters union. When Intermediate is present, it takes priority over the
        /// source's initial data on restore.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public IViewSourceParameters Core { get; set; } = default!;

            [Key(1)]
            public IntermediateData? Intermediate { get; set; }
        }

        /// <summary>
        /// Screen state carried through save and restore. The key numbers are part of the saved
        /// format, so changing them breaks reading data saved earlier.
        /// </summary>
        [MessagePackObject]
        public class IntermediateData
        {
            [Key(0)]
            public string CreationText { get; set; } = default!;

            [Key(1)]
            public bool IsCreationStarred { get; set; }

            [Key(2)]
            public bool IsReordering { get; set; }
        }

        /// <summary>
        /// Base of the list commands. Each source returns an object for each command slot, and
        /// Visibility tells the view whether to offer the action, so no null checks are needed.
        /// </summary>
        public abstract class CommandBase
        {
            public CommandVisibility Visibility { get; }

            protected CommandBase(CommandVisibility visibility)
            {
                Visibility = visibility;
            }
        }

        /// <summary>
        /// Describes how the full task editor opens for a new task from this list. The private
        /// constructor can only be reached by nested types, which is how Hidden gets its
        /// visibility. Subclasses outside go through the protected constructor and are always
        /// Enabled.
        /// </summary>
        public abstract class NewCommand : CommandBase
        {
            public abstract TaskEditViewModel.ITaskEditEditorParameters ToEditData();

            private NewCommand(CommandVisibility visibility) : base(visibility) { }

            protected NewCommand() : this(CommandVisibility.Enabled) { }

            /// <summary>
            /// Shared instances used by several sources. They hold no state of their own.
            /// </summary>
            public static NewCommand Hidden { get; } = new HiddenCommand(CommandVisibility.Hidden);
            public static NewCommand Today { get; } = new TodayCommand();
            public static NewCommand Starred { get; } = new StarredCommand();

            private class HiddenCommand : NewCommand
            {
                public HiddenCommand(CommandVisibility visibility) : base(visibility) { }

                public override TaskEditViewModel.ITaskEditEditorParameters ToEditData()
                {
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// The date is read from the clock when ToEditData is called, not when the command is
            /// created, so a screen left open still gets the current user date.
            /// </summary>
            private class TodayCommand : NewCommand
            {
                public override TaskEditViewModel.ITaskEditEditorParameters ToEditData()
                {
                    return new TaskEditViewModel.EditorParameters.NewTask
                    {
                        Date = GarvivikApplication.Current.Clock.Now().UserDate
                    };
                }
            }

            /// <summary>
            /// Presets only the star. Project and date stay unset in the editor parameters.
            /// </summary>
            private class StarredCommand : NewCommand
            {
                public override TaskEditViewModel.ITaskEditEditorParameters ToEditData()
                {
                    return new TaskEditViewModel.EditorParameters.NewTask
                    {
                        IsStarred = true
                    };
                }
            }
        }

        /// <summary>
        /// Presets the new task's project to this list's project.
        /// </summary>
        public class ProjectNewCommand : NewCommand
        {
            private readonly ClientProjectId _projectId;

            public ProjectNewCommand(ClientProjectId projectId)
            {
                _projectId = projectId;
            }

            public override TaskEditViewModel.ITaskEditEditorParameters ToEditData()
            {
                return new TaskEditViewModel.EditorParameters.NewTask
                {
                    ProjectId = _projectId
                };
            }
        }

        /// <summary>
        /// Presets the new task's label to this list's label.
        /// </summary>
        public class LabelNewCommand : NewCommand
        {
            private readonly ClientProjectGlobalLabelDefinitionId _labelDefinitionId;

            public LabelNewCommand(ClientProjectGlobalLabelDefinitionId labelDefinitionId)
            {
                _labelDefinitionId = labelDefinitionId;
            }

            public override TaskEditViewModel.ITaskEditEditorParameters ToEditData()
            {
                return new TaskEditViewModel.EditorParameters.NewTask
                {
                    LabelId = _labelDefinitionId
                };
            }
        }

        /// <summary>
        /// Base for rename-and-recolor commands. It declares no execute member, because project,
        /// label and starred-list edits take different arguments, so the view has to test the
        /// concrete type.
        /// </summary>
        public abstract class EditCommand : CommandBase
        {
            private EditCommand(CommandVisibility visibility) : base(visibility) { }

            protected EditCommand() : this(CommandVisibility.Enabled) { }

            public static EditCommand Hidden { get; } = new HiddenCommand(CommandVisibility.Hidden);

            private class HiddenCommand : EditCommand
            {
                public HiddenCommand(CommandVisibility visibility) : base(visibility) { }
            }
        }

        /// <summary>
        /// Edits a project's name and color on a worker thread and passes the result to the owning
        /// source, which requests a reload when the edit succeeded.
        /// </summary>
        public class ProjectEditCommand : EditCommand
        {
            private readonly ClientProjectId _id;

            [NotNull]
            private readonly Action<LogicResult<ClientProjectId>> _onEdited;

            private readonly string _nameDisplayName;

            public ProjectEditCommand(ClientProjectId id, [NotNull] Action<LogicResult<ClientProjectId>> onEdited, string nameDisplayName)
            {
                _id = id;
                _onEdited = onEdited;
                _nameDisplayName = nameDisplayName;
            }

            /// <summary>
            /// Reads the project's current default color and the colors that the ColorSelection
            /// procedure flags as used. Only entries with IsUsed set are kept, so the picker can
            /// show them as taken.
            /// </summary>
            public Task<CurrentAndUsedColor> GetCurrentAndUsedColorAsync()
            {
                return Task.Run(() =>
                {
                    var currentColor = new Garvivik.Client.Logics.Procedures.ToDo.ProjectEdit().GetById(_id).DefaultColor;
                    var usedColor = new ColorSelection().GetProjectColors(currentColor, _id)
                        .Where(x => x.IsUsed)
                        .Select(x => x.Data)
                        .ToArray();

                    return new CurrentAndUsedColor(currentColor, usedColor);
                });
            }

            /// <summary>
            /// _onEdited runs on the worker thread before the returned task completes, so any
            /// reload request from the source is raised on that thread. It is called for failed
            /// results too, and the source checks IsSucceeded.
            /// </summary>
            public Task<LogicResult<ClientProjectId>> ExecuteAsync(string name, Color color)
            {
                return Task.Run(() =>
                {
                    var r = new Garvivik.Client.Logics.Procedures.ToDo.ProjectEdit().CreateOrUpdate(_id, new ProjectEdit.Input(name, _nameDisplayName, color));
                    _onEdited(r);

                    return r;
                });
            }

            /// <summary>
            /// Pair returned to the color picker: the color to preselect and the colors to show as
            /// taken.
            /// </summary>
            public readonly struct CurrentAndUsedColor
            {
                public Color CurrentColor { get; }
                public IReadOnlyList<Color> UsedColor { get; }

                public CurrentAndUsedColor(Color currentColor, IReadOnlyList<Color> usedColor)
                {
                    CurrentColor = currentColor;
                    UsedColor = usedColor;
                }
            }
        }

        /// <summary>
        /// Same contract as ProjectEditCommand, but built on a ProjectLabelEdit procedure. Both
        /// methods set the display name before they call Initialize.
        /// </summary>
        public class LabelEditCommand : EditCommand
        {
            private readonly ClientProjectGlobalLabelDefinitionId _id;

            [NotNull]
            private readonly Action<LogicResult<ClientProjectGlobalLabelDefinitionId>> _onEdited;

            private readonly string _nameDisplayName;

            public LabelEditCommand(ClientProjectGlobalLabelDefinitionId id, [NotNull] Action<LogicResult<ClientProjectGlobalLabelDefinitionId>> onEdited, string nameDisplayName)
            {
                _id = id;
                _onEdited = onEdited;
                _nameDisplayName = nameDisplayName;
            }

            /// <summary>
            /// A fresh procedure is initialized only to read the current color and the colors it
            /// reports as used.
            /// </summary>
            public Task<CurrentAndUsedColor> GetCurrentAndUsedColorAsync()
            {
                return Task.Run(() =>
                {
                    var procedure = new ProjectLabelEdit(_id);
                    procedure.CurrentNameDisplayName = _nameDisplayName;

                    procedure.Initialize();

                    var currentColor = procedure.CurrentColor.Value;
                    var usedColor = procedure.GetColors()
                        .Where(x => x.IsUsed)
                        .Select(x => x.Data)
                        .ToArray();

                    return new CurrentAndUsedColor(currentColor, usedColor);
                });
            }

            /// <summary>
            /// Saving builds its own procedure instance instead of reusing the one from
            /// GetCurrentAndUsedColorAsync. The new name and color are assigned after Initialize
            /// and before Save.
            /// </summary>
            public Task<LogicResult<ClientProjectGlobalLabelDefinitionId>> ExecuteAsync(string name, Color color)
            {
                return Task.Run(() =>
                {
                    var procedure = new ProjectLabelEdit(_id);
                    procedure.CurrentNameDisplayName = _nameDisplayName;

                    procedure.Initialize();

                    procedure.CurrentName.Value = name;
                    procedure.CurrentColor.Value = color;

                    var r = procedure.Save();
                    _onEdited(r);

                    return r;
                });
            }

            public readonly struct CurrentAndUsedColor
            {
                public Color CurrentColor { get; }
                public IReadOnlyList<Color> UsedColor { get; }

                public CurrentAndUsedColor(Color currentColor, IReadOnlyList<Color> usedColor)
                {
                    CurrentColor = currentColor;
                    UsedColor = usedColor;
                }
            }
        }

        /// <summary>
        /// Renames the starred list. It has no color. On success the source reads the stored name
        /// back instead of reloading the list.
        /// </summary>
        public class StarEditCommand : EditCommand
        {
            [NotNull]
            private readonly Action<LogicResult> _onEdited;

            private readonly string _nameDisplayName;

            public StarEditCommand([NotNull] Action<LogicResult> onEdited, string nameDisplayName)
            {
                _onEdited = onEdited;
                _nameDisplayName = nameDisplayName;
            }

            public Task<LogicResult> ExecuteAsync(string name)
            {
                return Task.Run(() =>
                {
                    // The result is passed to the callback whether or not the rename succeeded.
                    var r = new StarredListEdit().UpdateStarredTaskListName(new StarredListEdit.Input(name, _nameDisplayName));
                    _onEdited(r);

                    return r;
                });
            }
        }

        /// <summary>
        /// Wraps the source's finish action. The public constructor always produces an enabled
        /// command, and executing Hidden throws.
        /// </summary>
        public class FinishCommand : CommandBase
        {
            [NotNull]
            private readonly Func<Task> _execution;

            private FinishCommand(CommandVisibility visibility, [NotNull] Func<Task> execution) : base(visibility)
            {
                _execution = execution;
            }

            public FinishCommand([NotNull] Func<Task> execution) : this(CommandVisibility.Enabled, execution)
            {
                _execution = execution;
            }

            public Task ExecuteAsync()
            {
                return _execution();
            }

            public static FinishCommand Hidden { get; } = new FinishCommand(CommandVisibility.Hidden, () => throw new NotSupportedException());
        }

        /// <summary>
        /// Target tells the view whether a project or a label is being deleted.
        /// </summary>
        public class DeleteCommand : CommandBase
        {
            public DeleteTarget Target { get; }

            [NotNull]
            private readonly Func<Task> _execution;

            private DeleteCommand(CommandVisibility visibility, DeleteTarget target, [NotNull] Func<Task> execution) : base(visibility)
            {
                Target = target;
                _execution = execution;
            }

            /// <summary>
            /// The public constructor always yields an Enabled command. Hidden is built through the
            /// private constructor.
            /// </summary>
            public DeleteCommand(DeleteTarget target, [NotNull] Func<Task> execution) : this(CommandVisibility.Enabled, target, execution)
            {
                // The public constructor rejects DeleteTarget.None, which is reserved for Hidden.
                if (Target == DeleteTarget.None)
                {
                    throw new ArgumentException();
                }
            }

            public Task ExecuteAsync()
            {
                return _execution();
            }

            public static DeleteCommand Hidden { get; } = new DeleteCommand(CommandVisibility.Hidden, DeleteTarget.None, () => throw new NotSupportedException());

            public enum DeleteTarget
            {
                None,
                Project,
                Label
            }
        }

        /// <summary>
        /// A contiguous run of Count new rows that now starts at Index in Items.
        /// </summary>
        public readonly struct ItemsInsertedArgs
        {
            public int Index { get; }
            public int Count { get; }

            public ItemsInsertedArgs(int index, int count)
            {
                Index = index;
                Count = count;
            }
        }

        /// <summary>
        /// Count rows that started at Index before they were removed.
        /// </summary>
        public readonly struct ItemsRemovedArgs
        {
            public int Index { get; }
            public int Count { get; }

            public ItemsRemovedArgs(int index, int count)
            {
                Index = index;
                Count = count;
            }
        }

        /// <summary>
        /// The row at Index was replaced by a new view item.
        /// </summary>
        public readonly struct ItemChangedArgs
        {
            public int Index { get; }

            public ItemChangedArgs(int index)
            {
                Index = index;
            }
        }

        /// <summary>
        /// One row moved. ToIndex is a position in the list after the row was taken out at
        /// FromIndex.
        /// </summary>
        public readonly struct ItemMovedArgs
        {
            public int FromIndex { get; }
            public int ToIndex { get; }

            public ItemMovedArgs(int fromIndex, int toIndex)
            {
                FromIndex = fromIndex;
                ToIndex = toIndex;
            }
        }

        /// <summary>
        /// The whole list was cleared. The event carries no data.
        /// </summary>
        public readonly struct ItemsResetArgs
        {
            public static readonly ItemsResetArgs Default = default;
        }

        /// <summary>
        /// Asks the view to scroll to Index. It is raised after the insert events of the add that
        /// brought in a task created through CreateTask.
        /// </summary>
        public readonly struct ItemsScrollToArgs
        {
            public int Index { get; }

            public ItemsScrollToArgs(int index)
            {
                Index = index;
            }
        }

        /// <summary>
        /// Shows the tasks carrying one label, grouped under a header for each project. Its
        /// commands work on the label: create a task with the label preset, rename and recolor the
        /// label, and delete the label, which closes the screen.
        /// </summary>
        private class LabelViewSource : TaskListViewSourceBase<ProjectData, LabeledTaskList>
        {
            private readonly ClientProjectGlobalLabelDefinitionId _labelDefinitionId;

            public override NewCommand New { get; }
            public override EditCommand Edit { get; }
            public override FinishCommand Finish => FinishCommand.Hidden;
            public override DeleteCommand Delete { get; }

            public override InstantTaskCreationAvailability TaskCreationAvailability { get; }

            public LabelViewSource(TaskListViewModel viewModel, ClientProjectGlobalLabelDefinitionId labelDefinitionId) : base(viewModel, new LabeledTaskList(labelDefinitionId))
            {
                // When the ProjectLabels feature is not enabled, labels are read-only: the edit
                // command is hidden and quick creation reports LabelReadOnly.
                var isPlanAvailable = GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.ProjectLabels);

                _labelDefinitionId = labelDefinitionId;

                TaskCreationAvailability = isPlanAvailable ? InstantTaskCreationAvailability.Available : InstantTaskCreationAvailability.LabelReadOnly;

                // The title is read once here. After an edit it changes only through the reload
                // that OnEdited requests.
                WritableTitle.Value = Model.GetLabelDefinition()?.Name ?? "";

                New = new LabelNewCommand(_labelDefinitionId);
                Edit = !isPlanAvailable ? EditCommand.Hidden : new LabelEditCommand(_labelDefinitionId, OnEdited, GetResourceString(2131755079));
                Delete = new DeleteCommand(DeleteCommand.DeleteTarget.Label, DeleteAsync);
            }

            protected override TaskListViewItem.SectionHeader<ProjectData> CreateViewModelItem(ProjectData section)
            {
                // Each header is labelled with its project's name.
                return TaskListViewItem.SectionHeader.Create(section, section.Name);
            }

            protected override TaskListViewItem.Task.ViewOptions GetItemViewOptions(ITaskListItem item, ProjectData section)
            {
                // All label rows get the same options: star, parent, date and interaction.
                return TaskListViewItem.Task.ViewOptions.ShowStar | TaskListViewItem.Task.ViewOptions.ShowParent | TaskListViewItem.Task.ViewOptions.HasInteraction | TaskListViewItem.Task.ViewOptions.ShowDate;
            }

            /// <summary>
            /// Sections match by project id, so a header is still found after its ProjectData
            /// instance has been replaced.
            /// </summary>
            protected override bool SectionEquals(ProjectData x, ProjectData y) => x.ProjectId == y.ProjectId;

            public override IViewSourceParameters GetParameters() => new ViewSourceParameters.LabelSelected(_labelDefinitionId);

            /// <summary>
            /// A failed edit leaves the screen as it is.
            /// </summary>
            private void OnEdited(LogicResult<ClientProjectGlobalLabelDefinitionId> result)
            {
                if (result.IsSucceeded)
                {
                    RequestReload();
                }
            }

            /// <summary>
            /// Deletes the label definition on a worker thread, then asks the view model to close
            /// the screen.
            /// </summary>
            private Task DeleteAsync()
            {
                return Task.Run(() =>
                {
                    new ProjectLabelEdit(_labelDefinitionId).Delete();

                    RequestClose();
                });
            }
        }

        /// <summary>
        /// Shows one project's tasks as a single list without sections that can be sorted.
        /// Construction throws when the project cannot be found, which makes preparation fail.
        /// </summary>
        private class ProjectViewSource : SortableTaskListViewSourceBase<ProjectTaskList>
        {
            private readonly ClientProjectId _projectId;

            private readonly bool _isInbox;
            private readonly bool _isReordering;

            public override NewCommand New { get; }
            public override EditCommand Edit { get; }
            public override FinishCommand Finish { get; }
            public override DeleteCommand Delete { get; }

            public override InstantTaskCreationAvailability TaskCreationAvailability { get; }

            public ProjectViewSource(TaskListViewModel viewModel, bool isReordering, ClientProjectId projectId) : base(viewModel, new ProjectTaskList(projectId))
            {
                _projectId = projectId;
                _isReordering = isReordering;

                // The project is read here for its attributes and read again below for the title.
                var project = Model.GetProject() ?? throw new InvalidOperationException($"{projectId} が見つかりません");

                // Projects marked read-only get no edit command, and their quick creation reports
                // ProjectRestricted. The inbox hides both finish and delete.
                var hasEditRight = !project.Attributes.HasFlag(ProjectAttributes.Restricted);
                _isInbox = project.Attributes.HasFlag(ProjectAttributes.Inbox);

                TaskCreationAvailability = hasEditRight ? InstantTaskCreationAvailability.Available : InstantTaskCreationAvailability.ProjectRestricted;

                WritableTitle.Value = Model.GetProject()?.Name ?? "";

                New = new ProjectNewCommand(_projectId);
                Edit = !hasEditRight ? EditCommand.Hidden : new ProjectEditCommand(_projectId, OnEdited, GetResourceString(2131755081));
                Finish = _isInbox ? FinishCommand.Hidden : new FinishCommand(FinishAsync);
                Delete = _isInbox ? DeleteCommand.Hidden : new DeleteCommand(DeleteCommand.DeleteTarget.Project, DeleteAsync);
            }

            /// <summary>
            /// Outside reordering, rows show the star, the hierarchy and the date and accept
            /// interaction. In reordering they lose the star and interaction and show the reorder
            /// handle.
            /// </summary>
            protected override TaskListViewItem.Task.ViewOptions GetItemViewOptions(ITaskListItem item, Unit section)
            {
                if (!_isReordering)
                {
                    return TaskListViewItem.Task.ViewOptions.ShowStar | TaskListViewItem.Task.ViewOptions.ShowHierarchy | TaskListViewItem.Task.ViewOptions.HasInteraction | TaskListViewItem.Task.ViewOptions.ShowDate;
                }

                return TaskListViewItem.Task.ViewOptions.ShowHierarchy | TaskListViewItem.Task.ViewOptions.ShowDate | TaskListViewItem.Task.ViewOptions.ShowReorder;
            }

            /// <summary>
            /// Only the project id is saved. The reordering flag travels separately in
            /// IntermediateData.
            /// </summary>
            public override IViewSourceParameters GetParameters() => new ViewSourceParameters.ProjectSelected(_projectId);

            private void OnEdited(LogicResult<ClientProjectId> result)
            {
                if (result.IsSucceeded)
                {
                    RequestReload();
                }
            }

            /// <summary>
            /// Deletes the project together with its tasks on a worker thread, then closes the
            /// screen.
            /// </summary>
            private Task DeleteAsync()
            {
                return Task.Run(() =>
                {
                    new ProjectEdit().DeleteWithTasks(_projectId);

                    RequestClose();
                });
            }

            /// <summary>
            /// Finishes the project through the model, then closes the screen.
            /// </summary>
            private Task FinishAsync()
            {
                return Task.Run(() =>
                {
                    Model.FinishProject();

                    RequestClose();
                });
            }
        }

        /// <summary>
        /// Result list for the search screen, grouped by project. Typed queries are throttled. Each
        /// search either reuses the current model, when it can answer the query without a requery,
        /// or builds a new model in the background and swaps it in.
        /// </summary>
        private class SearchedViewSource : TaskListViewSourceBase<ProjectData, SearchedTaskList>, TaskSearchViewModel.ISearchViewSource
        {
            /// <summary>
            /// A query is searched only after input has paused this long. Throttle drops the
            /// earlier values of a burst.
            /// </summary>
            private static readonly TimeSpan _queryThrottleWindow = TimeSpan.FromMilliseconds(300);

            /// <summary>
            /// Holds the cancel action of the search in progress. Assigning a new value, or null,
            /// cancels the one held before.
            /// </summary>
            private readonly SerialDisposable _searchCancellation = new SerialDisposable();

            /// <summary>
            /// Receives the queries that go through the throttle. BeginSearch pushes into it when
            /// the cache is not being invalidated.
            /// </summary>
            private readonly Subject<string> _queryStringStream = new Subject<string>();

            /// <summary>
            /// The query the rows currently shown belong to. It changes only when results are put
            /// in place, not when a query is submitted.
            /// </summary>
            public string QueryString { get; private set; } = "";

            private readonly Subject<Unit> _searched = new Subject<Unit>();
            public IObservable<Unit> Searched => _searched;

            private readonly ReactiveProperty<bool> _searching = new ReactiveProperty<bool>();
            public IReadOnlyReactiveProperty<bool> Searching => _searching;

            [UsedImplicitly]
            private readonly IDisposable _queryStringStreamListener;

            /// <summary>
            /// Search results offer no list commands, and reading any of them throws.
            /// </summary>
            public override NewCommand New => throw new NotSupportedException();
            public override EditCommand Edit => throw new NotSupportedException();
            public override FinishCommand Finish => throw new NotSupportedException();
            public override DeleteCommand Delete => throw new NotSupportedException();

            public SearchedViewSource(IStringResourceResolver stringResourceResolver) : base(stringResourceResolver, new SearchedTaskList())
            {
                // 打ち切らずにやると最後のと結果が前後してコケる
                _queryStringStreamListener = _queryStringStream.Throttle(_queryThrottleWindow).SubscribeWeakWithLogging(x => Search(x, false));
            }

            /// <summary>
            /// With invalidateCache the query skips the throttle and forces a new model to be
            /// built. Otherwise it waits for the pause and may reuse the current model.
            /// </summary>
            public void BeginSearch(string queryString, bool invalidateCache)
            {
                if (invalidateCache)
                {
                    // こちら側でキャッシュがキチッとされてるので、流すに出すと混じることがある
                    Search(queryString, true);
                }
                else
                {
                    _queryStringStream.OnNext(queryString);
                }
            }

            /// <summary>
            /// Quick creation is not used on the search screen, so initial data, the star toggle
            /// and task creation all throw.
            /// </summary>
            public override IntermediateData GetInitialData() => throw new NotSupportedException();
            public override bool GetToggledCreationStar(bool current) => throw new NotSupportedException();

            protected override ITaskListItem CreateTaskCore(string title, bool isStarred) => throw new NotSupportedException();

            /// <summary>
            /// Same row options as the label and starred lists: star, parent, interaction and date.
            /// </summary>
            protected override TaskListViewItem.Task.ViewOptions GetItemViewOptions(ITaskListItem item, ProjectData section)
            {
                return TaskListViewItem.Task.ViewOptions.ShowStar | TaskListViewItem.Task.ViewOptions.ShowParent | TaskListViewItem.Task.ViewOptions.HasInteraction | TaskListViewItem.Task.ViewOptions.ShowDate;
            }

            protected override TaskListViewItem.SectionHeader<ProjectData> CreateViewModelItem(ProjectData section)
            {
                return TaskListViewItem.SectionHeader.Create(section, section.Name);
            }

            /// <summary>
            /// Sections match by project id, as in the label and starred lists.
            /// </summary>
            protected override bool SectionEquals(ProjectData x, ProjectData y) => x.ProjectId == y.ProjectId;

            private void Search(string query, bool invalidateCache)
            {
                // Disposing the previous search cancels its token, so only the latest query can
                // update the model.
                _searchCancellation.Disposable = null;

                // キャッシュの再検索が必要ない場合はそれを使う
                if (!invalidateCache && !Model.RequireRequery(query))
                {
                    // The current model is pointed at the new query and rebuilt in place, then
                    // ReplaceModel rebinds the rows to it. All of this happens synchronously.
                    Model.RegisterSearchQuery(query, false);
                    Model.Initialize();

                    ReplaceModel(Model);
                    QueryString = query;
                    // Clearing the indicator here also covers a requery cancelled earlier that had
                    // turned it on.
                    _searching.Value = false;
                    _searched.OnNext(Unit.Default);
                }
                else
                {
                    // The cancel action is registered before the search starts, so the next Search
                    // call can stop it.
                    var cts = new CancellationTokenSource();
                    _searchCancellation.Disposable = Disposable.Create(() => cts.Cancel());

                    // Not awaited. Callers learn of results through Searched.
                    TaskExtensions.Forget(SearchAsync(cts.Token));
                }

                // Builds a new SearchedTaskList on a worker thread and leaves the current model on
                // screen until the new one is ready and still wanted.
                async Task SearchAsync(CancellationToken cancellationToken)
                {
                    // The searching indicator is turned on only for non-blank queries, but it is
                    // always turned off when a search completes.
                    if (!string.IsNullOrWhiteSpace(query))
                    {
                        _searching.Value = true;
                    }

                    var newModel = await Task.Run(() =>
                    {
                        var model = new SearchedTaskList();
                        model.RegisterSearchQuery(query, false);
                        model.Initialize();
                        return model;
                    });

                    // The cancellation token is checked both before and after the hop to the main
                    // thread, so a superseded search never replaces the model.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // ReSharper disable once MethodHasAsyncOverload
                    await UIDispatcher.OnMainThread();

                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    ReplaceModel(newModel);
                    // Set together with the model swap, so QueryString and the rows shown always
                    // describe the same query.
                    QueryString = query;
                    _searching.Value = false;

                    _searched.OnNext(Unit.Default);
                }
            }

            /// <summary>
            /// Search results have no entry in the IViewSourceParameters union and cannot be saved,
            /// so asking for parameters throws.
            /// </summary>
            public override IViewSourceParameters GetParameters() => throw new NotSupportedException();
        }

        /// <summary>
        /// The saveable descriptions of each list kind. Each one implements the private
        /// IInternalViewSourceParameters explicitly, so code outside this class can store and pass
        /// them on but cannot build a source from them.
        /// </summary>
        public static class ViewSourceParameters
        {
            [MessagePackObject]
            public class ProjectSelected : IInternalViewSourceParameters
            {
                [Key(0)]
                public ClientProjectId Id { get; set; }

                /// <summary>
                /// Parameterless constructor kept for the serializer. Calling it from code is a
                /// compile error.
                /// </summary>
                [Obsolete("シリアライザー専用です。", error: true)]
                public ProjectSelected() { }

                public ProjectSelected(ClientProjectId id)
                {
                    Id = id;
                }

                /// <summary>
                /// Only the project source takes the reordering flag. The other kinds ignore it.
                /// </summary>
                IViewSource IInternalViewSourceParameters.CreateViewSource(TaskListViewModel viewModel, bool isReordering)
                {
                    return new ProjectViewSource(viewModel, isReordering, Id);
                }
            }

            /// <summary>
            /// Starred and Week carry no data. Their sources read everything they need when they
            /// are constructed.
            /// </summary>
            [MessagePackObject]
            public class Starred : IInternalViewSourceParameters
            {
                IViewSource IInternalViewSourceParameters.CreateViewSource(TaskListViewModel viewModel, bool isReordering)
                {
                    return new StarredViewSource(viewModel);
                }
            }

            [MessagePackObject]
            public class Week : IInternalViewSourceParameters
            {
                IViewSource IInternalViewSourceParameters.CreateViewSource(TaskListViewModel viewModel, bool isReordering)
                {
                    return new WeekViewSource(viewModel);
                }
            }

            [MessagePackObject]
            public class LabelSelected : IInternalViewSourceParameters
            {
                /// <summary>
                /// Key 0 holds the label definition id.
                /// </summary>
                [Key(0)]
                public ClientProjectGlobalLabelDefinitionId Id { get; set; }

                [Obsolete("シリアライザー専用です。", error: true)]
                public LabelSelected() { }

                public LabelSelected(ClientProjectGlobalLabelDefinitionId id)
                {
                    Id = id;
                }

                IViewSource IInternalViewSourceParameters.CreateViewSource(TaskListViewModel viewModel, bool isReordering)
                {
                    return new LabelViewSource(viewModel, Id);
                }
            }

            [MessagePackObject]
            public class Subtask : IInternalViewSourceParameters
            {
                /// <summary>
                /// Key 0 holds the id of the task whose subtasks are shown.
                /// </summary>
                [Key(0)]
                public ClientTaskId RootId { get; set; }

                [Obsolete("シリアライザー専用です。", error: true)]
                public Subtask() { }

                public Subtask(ClientTaskId rootId)
                {
                    RootId = rootId;
                }

                IViewSource IInternalViewSourceParameters.CreateViewSource(TaskListViewModel viewModel, bool isReordering)
                {
                    return new SubtaskViewSource(viewModel, RootId);
                }
            }
        }

        /// <summary>
        /// Shows starred tasks grouped by project. Tasks created here are always starred, and its
        /// only edit renames the list.
        /// </summary>
        private class StarredViewSource : TaskListViewSourceBase<ProjectData, StarredTaskList>
        {
            public override NewCommand New => NewCommand.Starred;
            public override EditCommand Edit { get; }
            public override FinishCommand Finish => FinishCommand.Hidden;
            public override DeleteCommand Delete => DeleteCommand.Hidden;

            public StarredViewSource(TaskListViewModel viewModel) : base(viewModel, new StarredTaskList())
            {
                // The title comes from the user's preference for the starred list name.
                WritableTitle.Value = GarvivikApplication.Current.UserContext.UserPreference.StarredTaskListName.Value;

                Edit = new StarEditCommand(OnEdited, GetResourceString(2131755105));
            }

            public override IntermediateData GetInitialData() => new IntermediateData
            {
                CreationText = "",
                IsCreationStarred = true,
                IsReordering = false,
            };

            /// <summary>
            /// The starred list always creates starred tasks, so the toggle is fixed at true.
            /// </summary>
            public override bool GetToggledCreationStar(bool current) => true;

            /// <summary>
            /// The isStarred argument is ignored, and creation always passes true.
            /// </summary>
            protected override ITaskListItem CreateTaskCore(string title, bool isStarred) => Model.CreateTask(title, true);

            protected override TaskListViewItem.Task.ViewOptions GetItemViewOptions(ITaskListItem item, ProjectData section)
            {
                return TaskListViewItem.Task.ViewOptions.ShowStar | TaskListViewItem.Task.ViewOptions.ShowParent | TaskListViewItem.Task.ViewOptions.HasInteraction | TaskListViewItem.Task.ViewOptions.ShowDate;
            }

            protected override TaskListViewItem.SectionHeader<ProjectData> CreateViewModelItem(ProjectData section)
            {
                return TaskListViewItem.SectionHeader.Create(section, section.Name);
            }

            protected override bool SectionEquals(ProjectData x, ProjectData y) => x.ProjectId == y.ProjectId;

            /// <summary>
            /// Nothing needs saving beyond the list kind itself.
            /// </summary>
            public override IViewSourceParameters GetParameters() => new ViewSourceParameters.Starred();

            private void OnEdited(LogicResult result)
            {
                // 変わるのここしかない
                if (result.IsSucceeded)
                {
                    // The name is read back from the preference instead of reloading the whole
                    // list.
                    WritableTitle.Value = GarvivikApplication.Current.UserContext.UserPreference.StarredTaskListName.Value;
                }
            }
        }

        /// <summary>
        /// Shows a task together with its subtasks as a hierarchy, with input focus on open. It
        /// derives from the sortable base but turns sorting off, so the view model never offers it
        /// a reordering selection.
        /// </summary>
        private class SubtaskViewSource : SortableTaskListViewSourceBase<SubtaskList>
        {
            private readonly ClientTaskId _rootId;

            public override NewCommand New => NewCommand.Hidden;
            public override EditCommand Edit => EditCommand.Hidden;
            public override FinishCommand Finish => FinishCommand.Hidden;
            public override DeleteCommand Delete => DeleteCommand.Hidden;

            public override bool CanSort => false;

            public override bool HasInitialFocus => true;

            public override int CreationTextHintResourceId => 2131755847;

            public SubtaskViewSource(TaskListViewModel viewModel, ClientTaskId rootId) : base(viewModel, new SubtaskList(rootId))
            {
                // Kept only so GetParameters can describe this list again.
                _rootId = rootId;
            }

            public override void Initialize()
            {
                base.Initialize();

                // The title is taken from the first row of the first section. This assumes the
                // list's first item is the root task.
                WritableTitle.Value = Model.Items[0, 0].Item2.Title;
            }

            /// <summary>
            /// Rows show the star, the hierarchy and the date but, unlike the other lists, get no
            /// interaction flag.
            /// </summary>
            protected override TaskListViewItem.Task.ViewOptions GetItemViewOptions(ITaskListItem item, Unit section)
            {
                return TaskListViewItem.Task.ViewOptions.ShowStar | TaskListViewItem.Task.ViewOptions.ShowHierarchy | TaskListViewItem.Task.ViewOptions.ShowDate;
            }

            public override IViewSourceParameters GetParameters() => new ViewSourceParameters.Subtask(_rootId);
        }

        /// <summary>
        /// Shows tasks grouped by day, one section per WeekItem. New tasks default to today's date.
        /// </summary>
        private class WeekViewSource : TaskListViewSourceBase<WeekItem, WeeklyTaskList>
        {
            public override NewCommand New => NewCommand.Today;
            public override EditCommand Edit => EditCommand.Hidden;
            public override FinishCommand Finish => FinishCommand.Hidden;
            public override DeleteCommand Delete => DeleteCommand.Hidden;

            public WeekViewSource(TaskListViewModel viewModel) : base(viewModel, new WeeklyTaskList())
            {
                // The title is a fixed resource string, because this list has no name of its own.
                WritableTitle.Value = GetResourceString(2131755806);
            }

            protected override TaskListViewItem.SectionHeader<WeekItem> CreateViewModelItem(WeekItem section)
            {
                // Headers use the WeekItem's own display text.
                return TaskListViewItem.SectionHeader.Create(section, section.DisplayString);
            }

            protected override TaskListViewItem.Task.ViewOptions GetItemViewOptions(ITaskListItem item, WeekItem section)
            {
                // Starts from the fullest option set, which includes the project, because tasks
                // from any project appear here. The checks below may then remove the date.
                var r = TaskListViewItem.Task.ViewOptions.ShowStar | TaskListViewItem.Task.ViewOptions.ShowProject | TaskListViewItem.Task.ViewOptions.ShowParent | TaskListViewItem.Task.ViewOptions.HasInteraction | TaskListViewItem.Task.ViewOptions.ShowDate;

                // 一日タスクの場合かつ表示しているのがその日だったなら日付が不要なので消す
                if ((item.StartsAt == null && item.EndsAt != null && item.EndsAt.Value.Date == section.Date) || (item.StartsAt != null && item.EndsAt == null && item.StartsAt.Value.Date == section.Date))
                {
                    // For example, a task with no start that ends on the section's day would only
                    // repeat the header's date, so its date is hidden.
                    r &= ~TaskListViewItem.Task.ViewOptions.ShowDate;
                }

                // 日付ピン止め前提だから、今まさにその日を見ている場合は見せても意味ないので消す
                if (section.Date != null && section.Date == item.StartsAt?.Date)
                {
                    // A task that starts and ends on the section's day also hides its date. One
                    // that ends on another day keeps it.
                    if (section.Date == item.EndsAt?.Date)
                    {
                        r &= ~TaskListViewItem.Task.ViewOptions.ShowDate;
                    }
                }

                return r;
            }

            /// <summary>
            /// Sections are matched by date alone, so a header is found even if its display text
            /// has changed.
            /// </summary>
            protected override bool SectionEquals(WeekItem x, WeekItem y) => x.Date == y.Date;

            public override IViewSourceParameters GetParameters() => new ViewSourceParameters.Week();
        }

        /// <summary>
        /// The part of every source that does not depend on the model type. It implements the view
        /// model's IViewSource, ICommands and IItemsChanges contracts, owns the title and the
        /// reload and close streams, and by default throws from the reordering members.
        /// </summary>
        private abstract class TaskListViewSourceBase : IViewSource, ICommands, IItemsChanges
        {
            private readonly IStringResourceResolver _stringResourceResolver;

            public IObservable<Unit> ReloadRequested => _reloadRequested;
            private readonly Subject<Unit> _reloadRequested = new Subject<Unit>();

            public IObservable<Unit> CloseRequested => _closeRequested;
            private readonly Subject<Unit> _closeRequested = new Subject<Unit>();

            /// <summary>
            /// Sources write their title here. The view model copies it into its own ListTitle.
            /// </summary>
            protected ReactiveProperty<string> WritableTitle { get; } = new ReactiveProperty<string>("");

            protected TaskListViewSourceBase(IStringResourceResolver stringResourceResolver)
            {
                _stringResourceResolver = stringResourceResolver;
            }

            /// <summary>
            /// The source acts as its own Commands and ItemsChanges.
            /// </summary>
            ICommands? IViewSource.Commands => this;
            IItemsChanges IViewSource.ItemsChanges => this;

            public IReadOnlyReactiveProperty<string> Title => WritableTitle;
            /// <summary>
            /// Defaults: cannot sort, no initial focus, creation available.
            /// </summary>
            public virtual bool CanSort => false;
            public virtual bool HasInitialFocus => false;
            public virtual InstantTaskCreationAvailability TaskCreationAvailability => InstantTaskCreationAvailability.Available;
            public virtual int CreationTextHintResourceId => 2131755846;

            /// <summary>
            /// True when rows are grouped under headers. The sortable base turns it off, and then
            /// header lookups return -1 and a section spans the whole list.
            /// </summary>
            protected abstract bool ShowSectionHeader { get; }

            public abstract void Initialize();

            /// <summary>
            /// Defaults: empty text, no star, reordering off. StarredViewSource overrides the star.
            /// </summary>
            public virtual IntermediateData GetInitialData() => new IntermediateData
            {
                CreationText = "",
                IsCreationStarred = false,
                IsReordering = false,
            };

            /// <summary>
            /// Flips the star by default.
            /// </summary>
            public virtual bool GetToggledCreationStar(bool current) => !current;

            public abstract IReadOnlyList<TaskListViewItem> Items { get; }

            public abstract IViewSourceParameters GetParameters();

            /// <summary>
            /// Only the sortable base overrides the reordering members. The view model checks
            /// CanSort before calling any of them, so these throwing versions are not reached
            /// through it.
            /// </summary>
            public virtual MultiItemReorderingSelection<TaskListViewItem.Task>? GetReorderingSelection(TaskListViewItem selectedItem)
            {
                throw new NotSupportedException();
            }

            public virtual MultiItemReorderingResult<TaskListViewItem.Task> MoveItemsAndGetActualTarget(MultiItemReorderingSelection<TaskListViewItem.Task> selection, TaskListViewItem toItem)
            {
                throw new NotSupportedException();
            }

            public virtual Task CommitReorderAsync(MultiItemReorderingSelection<TaskListViewItem.Task> selection, TaskListViewItem.Task toItem, ReorderingDirection direction)
            {
                throw new NotSupportedException();
            }

            public virtual void CancelReorder(MultiItemReorderingSelection<TaskListViewItem.Task> selection)
            {
                throw new NotSupportedException();
            }

            public abstract IObservable<ItemsInsertedArgs> ItemsInserted { get; }
            public abstract IObservable<ItemsRemovedArgs> ItemsRemoved { get; }
            public abstract IObservable<ItemChangedArgs> ItemChanged { get; }
            public abstract IObservable<ItemMovedArgs> ItemMoved { get; }
            public abstract IObservable<ItemsResetArgs> ItemsReset { get; }
            public abstract IObservable<ItemsScrollToArgs> ItemsScrollTo { get; }

            public abstract Garvivik.Client.Logics.LogicResult CreateTask(string title, bool isStarred);

            public abstract void SetStar(ITaskListItem item, bool isStarred);
            public abstract void SetStatus(ITaskListItem item, bool isFinished);
            public abstract Task<IReadOnlyList<ItemWithIndex<TaskListViewItem.Task>>> MarkAsDeletedAsync(TaskListViewItem.Task item);
            public abstract void UnmarkAsDeleted(IReadOnlyList<TaskListViewItem.Task> items);
            public abstract Task CommitDeletionAsync(IReadOnlyList<TaskListViewItem.Task> items);
            public abstract Task CommitDeletionAsync();

            public abstract NewCommand New { get; }
            public abstract EditCommand Edit { get; }
            public abstract FinishCommand Finish { get; }
            public abstract DeleteCommand Delete { get; }

            /// <summary>
            /// Resolves through the resolver given at construction. For list screens that resolver
            /// is the view model.
            /// </summary>
            protected string GetResourceString([StringRes] int stringResourceId)
            {
                return _stringResourceResolver.Resolve(stringResourceId);
            }

            /// <summary>
            /// Picked up by the subscription made in PrepareCoreAsync, which starts ReloadAsync.
            /// </summary>
            protected void RequestReload()
            {
                _reloadRequested.OnNext(Unit.Default);
            }

            /// <summary>
            /// Picked up in PrepareCoreAsync and passed on as the view model's CloseRequested.
            /// </summary>
            protected void RequestClose()
            {
                _closeRequested.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// Keeps Items in step with a model whose items are grouped by section. It clones the
        /// model's lookup for the main thread and builds a flat list with a header before each
        /// section's rows. It then applies each lookup change event to that list and reports the
        /// affected index range. Ids in _idsToDelete are left out on every path, so rows pending
        /// deletion stay hidden until they are committed or undone.
        /// </summary>
        private abstract class TaskListViewSourceBase<TSection, TModel> : TaskListViewSourceBase where TModel : TaskListBase<TSection>
        {
            /// <summary>
            /// Id of a task just created through CreateTask. The first add event that inserts that
            /// task asks the view to scroll to it and clears this field.
            /// </summary>
            private TaskFamilyId? _reservedScrollTarget;

            /// <summary>
            /// Owns the clone's update observer and the change listener. It is replaced on each
            /// Initialize or ReplaceModel.
            /// </summary>
            [UsedImplicitly]
            private SerialDisposable _changesListener = new SerialDisposable();

            /// <summary>
            /// Ids hidden by MarkAsDeletedAsync. UnmarkAsDeleted removes ids from it when it
            /// restores their rows.
            /// </summary>
            private readonly HashSet<TaskFamilyId> _idsToDelete = new HashSet<TaskFamilyId>();

            /// <summary>
            /// Main-thread copy of the model's lookup. Positions in change events are worked out
            /// against this copy. PopulateViewModelCollection and CommitDeletionAsync read
            /// Model.Items instead.
            /// </summary>
            private IndexedLookupBase<TSection, ITaskListItem> _rawItems = new IndexedLookupWithEmptyKey<TSection, ITaskListItem>();
            /// <summary>
            /// The rows the view shows, in order: for each section an optional header followed by
            /// its tasks that are not pending deletion.
            /// </summary>
            protected List<TaskListViewItem> VisibleItems { get; } = new List<TaskListViewItem>();
            protected TModel Model { get; private set; }

            /// <summary>
            /// One subject for each change kind. Subscribers get only the events raised after they
            /// subscribed.
            /// </summary>
            private readonly Subject<ItemsInsertedArgs> _itemsInserted;
            private readonly Subject<ItemsRemovedArgs> _itemsRemoved;
            private readonly Subject<ItemChangedArgs> _itemChanged;
            private readonly Subject<ItemMovedArgs> _itemMoved;
            private readonly Subject<ItemsResetArgs> _itemsReset;
            private readonly Subject<ItemsScrollToArgs> _itemsScrollTo;

            /// <summary>
            /// Returns null when the list has no headers.
            /// </summary>
            protected abstract TaskListViewItem.SectionHeader<TSection>? CreateViewModelItem(TSection section);
            protected abstract TaskListViewItem.Task.ViewOptions GetItemViewOptions(ITaskListItem item, TSection section);
            protected abstract bool SectionEquals(TSection x, TSection y);

            public override IObservable<ItemsInsertedArgs> ItemsInserted => _itemsInserted;
            public override IObservable<ItemsRemovedArgs> ItemsRemoved => _itemsRemoved;
            public override IObservable<ItemChangedArgs> ItemChanged => _itemChanged;
            public override IObservable<ItemMovedArgs> ItemMoved => _itemMoved;
            public override IObservable<ItemsResetArgs> ItemsReset => _itemsReset;
            public override IObservable<ItemsScrollToArgs> ItemsScrollTo => _itemsScrollTo;

            /// <summary>
            /// Lists have sections by default. The sortable base turns headers off.
            /// </summary>
            protected override bool ShowSectionHeader => true;

            /// <summary>
            /// Exposes the live list, not a copy.
            /// </summary>
            public override IReadOnlyList<TaskListViewItem> Items => VisibleItems;

            protected TaskListViewSourceBase(IStringResourceResolver stringResourceResolver, TModel model) : base(stringResourceResolver)
            {
                _itemsInserted = new Subject<ItemsInsertedArgs>();
                _itemsRemoved = new Subject<ItemsRemovedArgs>();
                _itemChanged = new Subject<ItemChangedArgs>();
                _itemMoved = new Subject<ItemMovedArgs>();
                _itemsReset = new Subject<ItemsResetArgs>();
                _itemsScrollTo = new Subject<ItemsScrollToArgs>();

                // No rows exist until Initialize runs.
                Model = model;
            }

            public override void Initialize()
            {
                // The model is initialized before the clone is taken, so the first snapshot
                // already holds the loaded items.
                Model.Initialize();

                // 論理的な順序で disposable 要素を上にするので（生成順序は事実上真逆）
                var (items, itemUpdateObserver) = Model.Items.MakeMainThreadClone();
                // _rawItems is replaced before the view rebuild and before the listener is
                // attached, so no change event can reach HandleItemChanged against an older
                // snapshot.
                _rawItems = items;
                PopulateViewModelCollection();

                var lookupListener = _rawItems.SubscribeWeakWithLogging(HandleItemChanged);
                // Disposing this stops both the clone's updates and the change listener.
                _changesListener.Disposable = StableCompositeDisposable.Create(itemUpdateObserver, lookupListener);
            }

            /// <summary>
            /// Swaps in another model of the same type and rebuilds every row from it. No reset or
            /// insert event is raised for the rebuild, so the view has to reread Items on its own,
            /// for example in response to Searched.
            /// </summary>
            protected void ReplaceModel(TModel model)
            {
                // The old listener is disposed before the model is swapped, so events from the
                // previous model cannot modify the newly built VisibleItems.
                _changesListener.Disposable = null;

                Model = model;

                var (items, itemUpdateObserver) = Model.Items.MakeMainThreadClone();
                _rawItems = items;
                PopulateViewModelCollection();

                var lookupListener = _rawItems.SubscribeWeakWithLogging(HandleItemChanged);
                _changesListener.Disposable = StableCompositeDisposable.Create
                (
                    itemUpdateObserver,
                    lookupListener
                );
            }

            // ReSharper disable once RedundantOverriddenMember
            public sealed override Garvivik.Client.Logics.LogicResult CreateTask(string title, bool isStarred)
            {
                // CreateTaskCore returns null on failure, and that is reported as a failed result
                // without reserving a scroll target.
                var newTask = CreateTaskCore(title, isStarred);
                if (newTask == null)
                {
                    return LogicResult.Failure();
                }

                // 作った新規タスクを画面更新中に作られないといけないので、こいつはブロッキング
                _reservedScrollTarget = newTask.Id;
                return LogicResult.Success();
            }

            /// <summary>
            /// Default creation passes both arguments to the model. StarredViewSource forces the
            /// star and SearchedViewSource throws.
            /// </summary>
            protected virtual ITaskListItem? CreateTaskCore(string title, bool isStarred)
            {
                return Model.CreateTask(title, isStarred);
            }

            public override void SetStatus(ITaskListItem item, bool isFinished)
            {
                // Model を直接変更
                Model.SetStatus(item, isFinished);
            }

            public override void SetStar(ITaskListItem item, bool isStarred)
            {
                // Model を直接変更
                Model.SetStar(item, isStarred);
            }

            public override async Task<IReadOnlyList<ItemWithIndex<TaskListViewItem.Task>>> MarkAsDeletedAsync(TaskListViewItem.Task item)
            {
                // The model decides which ids the deletion affects, and that can be more than the
                // one row given.
                var affectedIds = await Task.Run(() => Model.GetDeleteAffectedIds(item.UnsafeGetRawItem()));
                // An empty set means nothing is affected, so the method returns before switching
                // to the main thread and leaves the view untouched.
                if (affectedIds.IsEmpty)
                {
                    return Array.Empty<ItemWithIndex<TaskListViewItem.Task>>();
                }

                // ReSharper disable once MethodHasAsyncOverload
                await UIDispatcher.OnMainThread();

                // _ids に無い id の削除済み対象が見えている場合（undo で戻されたように見えてるやつ）削除済みに変える
                var indicesToDelete = new HashSet<int>();
                var sourcesToDelete = new List<ItemWithIndex<TaskListViewItem.Task>>();

                // Holds the index of a section header that has not yet been followed by any
                // surviving task. If the next header or the end of the list arrives while it is
                // still set, that header would be left empty and is removed too.
                int? firstSectionHeaderIndex = null;

                // For example, rows [H0, A, H1, B] with only B affected: A clears the pending
                // header at 0, H1 becomes pending at 2, B is marked at 3, and because nothing
                // clears index 2 before the end, that header is removed too. The result is one run
                // (2, 2).
                foreach (var (index, viewModelItem) in VisibleItems.WithIndex())
                {
                    switch (viewModelItem)
                    {
                        case TaskListViewItem.Task task:
                        {
                            // A surviving task means the pending header keeps at least one visible
                            // child, so the header is no longer a removal candidate.
                            if (!affectedIds.Contains(task.Id))
                            {
                                firstSectionHeaderIndex = null;
                            }
                            else
                            {
                                indicesToDelete.Add(index);
                                sourcesToDelete.Add(new ItemWithIndex<TaskListViewItem.Task>(index, task));
                            }

                            break;
                        }

                        case TaskListViewItem.SectionHeader<TSection>:
                        {
                            // A header still pending at this point had no surviving task before
                            // the next header. That includes a section that had no visible tasks
                            // to begin with.
                            if (firstSectionHeaderIndex != null)
                            {
                                indicesToDelete.Add(firstSectionHeaderIndex.Value);
                            }

                            firstSectionHeaderIndex = index;
                            break;
                        }

                        default:
                        {
                            // Unknown row types are logged and skipped. They leave the pending
                            // header untouched.
                            Logger.Warn($"未知の要素 '{viewModelItem.GetType().Name}' が発見されました。");

                            break;
                        }
                    }
                }

                if (firstSectionHeaderIndex != null)
                {
                    indicesToDelete.Add(firstSectionHeaderIndex.Value);
                }

                // Runs are removed from the highest start index down, so removing one run never
                // shifts the indices of runs still to be removed.
                var removeIndexUnits = GroupByNeighbourhood(indicesToDelete).OrderByDescending(x => x.Start).ToArray();

                // For example, runs (2, 2) and (7, 1) are removed as (7, 1) first, then (2, 2).
                foreach (var (startsAt, count) in removeIndexUnits)
                {
                    VisibleItems.RemoveRange(startsAt, count);
                    _itemsRemoved.OnNext(new ItemsRemovedArgs(startsAt, count));
                }

                // The affected ids are recorded only after the view has been updated. Later model
                // events and PopulateViewModelCollection skip these ids until the deletion is
                // committed or undone.
                _idsToDelete.UnionWith(affectedIds);

                // The indices returned are positions from before this call removed anything.
                return sourcesToDelete;
            }

            public override void UnmarkAsDeleted(IReadOnlyList<TaskListViewItem.Task> items)
            {
                // Only ids still pending deletion are restored.
                var ids = items.Select(x => x.Id).Where(x => _idsToDelete.Contains(x)).ToImmutableHashSet();
                if (ids.IsEmpty)
                {
                    return;
                }

                // Walks the raw model order and counts every visible row already present, so
                // addedIndex always ends up at the position where the next restored row belongs.
                var addedIndex = 0;
                // For example, a raw section [A, B, C] with its header at 0, A visible at 1 and B
                // being restored: the header moves addedIndex to 1, A moves it to 2, and B is
                // inserted at 2.
                var indicesToAdd = new HashSet<int>();

                // Taken once before any insert. Rows restored during this call are counted through
                // addedIndex, not through this set.
                var idsInVisibleItems = VisibleItems.OfType<TaskListViewItem.Task>().Select(x => x.Id).ToHashSet();
                foreach (var section in _rawItems)
                {
                    // 削除を取り消す対象がいる場合はセクションが必要、それ以外では不要
                    var sectionExists = ShowSectionHeader && VisibleItems.OfType<TaskListViewItem.SectionHeader<TSection>>().Any(x => Model.KeyComparer.Equals(x.Section, section.Key));

                    if (sectionExists)
                    {
                        addedIndex++;
                    }

                    foreach (var item in section)
                    {
                        if (!ids.Contains(item.Id))
                        {
                            if (idsInVisibleItems.Contains(item.Id))
                            {
                                addedIndex++;
                            }

                            continue;
                        }

                        // ここにくる前に、override の側で対象の ids を削除済みの候補から外してないといけない
                        if (idsInVisibleItems.Contains(item.Id))
                        {
                            addedIndex++;
                            Logger.Warn($"削除の取り消しを行った対象 '{item.Id}' が見えている状態だった。");
                            continue;
                        }

                        // A restored task whose section header has disappeared gets that header
                        // re-created right before it, so sectionExists flips to true and is set
                        // only once per section.
                        if (ShowSectionHeader && !sectionExists)
                        {
                            if (CreateViewModelItem(section.Key) is { } sectionViewModel)
                            {
                                VisibleItems.Insert(addedIndex, sectionViewModel);
                                indicesToAdd.Add(addedIndex);
                                addedIndex++;
                                sectionExists = true;
                            }
                        }

                        // Restored rows are rebuilt from the raw item, so they get fresh view
                        // options rather than the instances that were removed.
                        VisibleItems.Insert(addedIndex, CreateViewModelItem(item, section.Key));
                        indicesToAdd.Add(addedIndex);
                        addedIndex++;
                    }
                }

                // Insert events are raised after all rows are in place and grouped into runs.
                // addedIndex only grows, so no later insert shifts an index recorded earlier.
                foreach (var (startsAt, count) in GroupByNeighbourhood(indicesToAdd))
                {
                    _itemsInserted.OnNext(new ItemsInsertedArgs(startsAt, count));
                }

                // Ids are released only after their rows are reinserted. Ids that were never
                // pending deletion were already filtered out above, so duplicates or unknown items
                // make the method a no-op.
                _idsToDelete.ExceptWith(ids);
            }

            public override Task CommitDeletionAsync(IReadOnlyList<TaskListViewItem.Task> items)
            {
                return CommitDeletionAsync(items.Select(x => x.Id));
            }

            public override Task CommitDeletionAsync()
            {
                // Passes the live pending set itself, not a copy.
                return CommitDeletionAsync(_idsToDelete);
            }

            /// <summary>
            /// Deletes every raw model item whose id is in the set. An empty set deletes nothing.
            /// The parameterless overload passes _idsToDelete itself, and that set is not cleared
            /// here.
            /// </summary>
            private async Task CommitDeletionAsync(IEnumerable<TaskFamilyId> idsToDelete)
            {
                await Task.Run(() =>
                {
                    // 参照は unsafe で全取得だからヒットしない問題は考慮してない
                    var rawItems = Model.Items.SelectMany(x => x).ToArray();
                    // Items are collected into an array first and deleted afterwards, so deleting
                    // does not disturb the enumeration of Model.Items.
                    foreach (var item in rawItems.Where(x => idsToDelete.Contains(x.Id)))
                    {
                        Model.Delete(item);
                    }
                });

                // ReSharper disable once MethodHasAsyncOverload
                await UIDispatcher.OnMainThread();
            }

            private void PopulateViewModelCollection()
            {
                // Rebuilds from scratch from Model.Items. Callers assign _rawItems from the same
                // model just before calling this.
                VisibleItems.Clear();

                foreach (var section in Model.Items)
                {
                    // A section's header is added even when all its tasks are pending deletion.
                    var sectionViewModel = CreateViewModelItem(section.Key);
                    if (sectionViewModel != null)
                    {
                        VisibleItems.Add(sectionViewModel);
                    }

                    foreach (var item in section)
                    {
                        // Rows pending deletion stay hidden across a full rebuild, for example
                        // after ReplaceModel, so undo can still bring them back.
                        if (_idsToDelete.Contains(item.Id))
                        {
                            continue;
                        }

                        VisibleItems.Add(CreateViewModelItem(item, section.Key));
                    }
                }
            }

            /// <summary>
            /// Lets the sortable subclass report its in-memory moves through the same ItemMoved
            /// stream.
            /// </summary>
            protected void NotifyItemMoved(ItemMovedArgs args)
            {
                _itemMoved.OnNext(args);
            }

            /// <summary>
            /// Applies one lookup change to VisibleItems and reports the affected range. Proceed
            /// chooses the handler that matches the event's kind. Every handler changes
            /// VisibleItems before it raises its event.
            /// </summary>
            private void HandleItemChanged(IndexedLookupChangedEvent<TSection, ITaskListItem> args)
            {
                args.Proceed
                (
                    addKeyEvent =>
                    {
                        // A null header means the list has no headers, so a new key changes
                        // nothing visible.
                        var sectionViewModel = CreateViewModelItem(addKeyEvent.Key.Value);
                        if (sectionViewModel == null)
                        {
                            return;
                        }

                        // GetSectionHeaderIndex returns -1 when the header is absent. Note the
                        // test is "> 0", so a header already sitting at index 0 is not treated as
                        // registered.
                        var sourceIndex = GetSectionHeaderIndex(addKeyEvent.Key.Value);
                        if (sourceIndex > 0)
                        {
                            // 既に登録済み なぜか？
                            return;
                        }

                        // When the new key is the last one in the lookup, the header is appended.
                        // Otherwise it goes in front of the next section's header so the sections
                        // stay in model order.
                        if (addKeyEvent.Key.Index + 1 >= _rawItems.Keys.Count)
                        {
                            // これ以降にセクションがない場合は単に末尾に追加でいい
                            VisibleItems.Add(sectionViewModel);
                            _itemsInserted.OnNext(new ItemsInsertedArgs(VisibleItems.Count - 1, 1));
                        }
                        else
                        {
                            // For example, with keys [X, Y, Z] and Y just added at key index 1,
                            // Y's header is inserted at Z's header index, which pushes Z's section
                            // down by one.
                            var nextSection = _rawItems.Keys.ElementAt(addKeyEvent.Key.Index + 1);
                            var nextIndex = GetSectionHeaderIndex(nextSection);

                            VisibleItems.Insert(nextIndex, sectionViewModel);
                            _itemsInserted.OnNext(new ItemsInsertedArgs(nextIndex, 1));
                        }
                    },
                    removeKeyEvent =>
                    {
                        // A missing header, which includes every list without headers, means there
                        // is nothing to remove.
                        var sectionIndex = GetSectionHeaderIndex(removeKeyEvent.Key.Value);
                        if (sectionIndex < 0)
                        {
                            return;
                        }

                        // A section spans from its header up to the next header, or to the end of
                        // the list, so the header and all its tasks are removed together.
                        var nextSectionIndex = GetNextSectionHeaderIndex(sectionIndex);

                        // For example, a header at 3 with the next header at 7 removes rows 3 to
                        // 6, a count of 4.
                        var countToRemove = nextSectionIndex - sectionIndex;
                        VisibleItems.RemoveRange(sectionIndex, countToRemove);
                        _itemsRemoved.OnNext(new ItemsRemovedArgs(sectionIndex, countToRemove));
                    },
                    addItemsEvent =>
                    {
                        // Stays -1 without headers, so positions count from 0.
                        var sourceIndex = -1;
                        if (ShowSectionHeader)
                        {
                            sourceIndex = GetSectionHeaderIndex(addItemsEvent.Key.Value);
                            if (sourceIndex < 0)
                            {
                                // ここに入るのは、順序系の上に、1個しか内部キーが無かった場合なので現在の分散ロジックでは存在しえないが互換上対策
                                var keyCreatedArgs = new IndexedLookupAddKeyEvent<TSection, ITaskListItem>(new IndexedLookupKeyArgs<TSection>(addItemsEvent.Key.Value, addItemsEvent.Key.Index));
                                // Builds an add-key event and handles it recursively, so the
                                // missing header is created before any row is placed under it.
                                HandleItemChanged(keyCreatedArgs);

                                // どう頑張っても存在することをここでは前提に出来ないので保険
                                sourceIndex = GetSectionHeaderIndex(addItemsEvent.Key.Value);
                            }

                            if (sourceIndex < 0)
                            {
                                return;
                            }
                        }

                        var indices = new HashSet<int>();

                        int? reservedScrollTargetIndex = null;

                        // Positions come from the clone's section as it is now. Walking every
                        // item, not only the new ones, accounts for rows already placed and for
                        // rows inserted earlier in this loop.
                        var targetSection = _rawItems[addItemsEvent.Key.Value].Items;
                        var targetIndexes = new HashSet<int>(addItemsEvent.Items.Select(x => x.Index));

                        // targetIndex starts at the header index, or at -1 when there are no
                        // headers, and advances once per non-deleted item. This makes the first
                        // visible task land at header + 1, or at 0.
                        var targetIndex = sourceIndex;
                        // For example, a header at 2, section items [A, X, B], X pending deletion
                        // and B newly added at item index 2: A moves targetIndex to 3, X is
                        // skipped, and B moves it to 4 and is inserted there.
                        for (var i = 0; i < targetSection.Count; i++)
                        {
                            var item = targetSection.ElementAt(i);

                            // 削除済みはカウントに入れないことで、LinearContent.index が不変になるようにする
                            if (_idsToDelete.Contains(item.Id))
                            {
                                continue;
                            }

                            targetIndex++;

                            // 対象のインデックスじゃないと入れない、なぜなら別スレッドの通知なので、別スレッドで Indexer が変わることを踏まえないといけない
                            // ので、その場合は丸ごと捨てる
                            if (!targetIndexes.Contains(i))
                            {
                                continue;
                            }

                            // 挿入を実行
                            var newItem = CreateViewModelItem(item, addItemsEvent.Key.Value);
                            VisibleItems.Insert(targetIndex, newItem);

                            indices.Add(targetIndex);

                            // The reservation is consumed on first match, so only one scroll
                            // request fires for each task created through CreateTask.
                            if (_reservedScrollTarget.HasValue && item.Id == _reservedScrollTarget.Value)
                            {
                                reservedScrollTargetIndex = targetIndex;
                                _reservedScrollTarget = null;
                            }
                        }

                        // Runs are reported after all inserts. targetIndex only grows, so every
                        // recorded index is already final.
                        foreach (var (startsAt, count) in GroupByNeighbourhood(indices))
                        {
                            _itemsInserted.OnNext(new ItemsInsertedArgs(startsAt, count));
                        }

                        if (reservedScrollTargetIndex.HasValue)
                        {
                            // The scroll is requested after the insert events have been raised.
                            _itemsScrollTo.OnNext(new ItemsScrollToArgs(reservedScrollTargetIndex.Value));
                        }
                    },
                    removeItemsEvent =>
                    {
                        var indicesToRemove = new HashSet<int>();

                        // Indices are resolved and removed one item at a time. Each index is
                        // looked up against the current list, so earlier removals are already
                        // reflected.
                        foreach (var item in removeItemsEvent.Items.OrderByDescending(x => x.Index))
                        {
                            // A row that is not found in its section, such as one hidden as
                            // pending deletion, is skipped.
                            var index = GetTaskItemIndex(removeItemsEvent.Key.Value, item.Value);

                            // セクションが無い場合は無視する
                            if (index < 0)
                            {
                                continue;
                            }

                            VisibleItems.RemoveAt(index);
                            indicesToRemove.Add(index);
                        }

                        // Removing from the back leaves lower indices unchanged, so the recorded
                        // indices are the rows' original positions and group into correct runs.
                        foreach (var (startsAt, count) in GroupByNeighbourhood(indicesToRemove))
                        {
                            _itemsRemoved.OnNext(new ItemsRemovedArgs(startsAt, count));
                        }
                    },
                    replaceItemsEvent =>
                    {
                        // 削除済み状態での置き換えが来た場合は、ピン止めの意味でも繋ぎ手の意味でも繋げておかないと挟まってる間に置き換えが出た際に元に戻らなくなる
                        if (_idsToDelete.Contains(replaceItemsEvent.OldItem.Id))
                        {
                            if (_idsToDelete.Contains(replaceItemsEvent.NewItem.Id))
                            {
                                // これまた候補になってるやつなので何もしない
                                return;
                            }

                            var sectionIndex = GetSectionHeaderIndex(replaceItemsEvent.Key.Value);
                            // The row position is the count of non-deleted items before ItemIndex
                            // plus the header index plus one. For example, with a header at 4 and two
                            // surviving items before it, the row goes in at 7.
                            var index = _rawItems[replaceItemsEvent.Key.Value].Take(replaceItemsEvent.ItemIndex).Count(x => !_idsToDelete.Contains(x.Id)) + sectionIndex + 1;
                            // The replacement row is built from the new item, because the old row
                            // was hidden and is no longer in the list.
                            var viewModelItem = CreateViewModelItem(replaceItemsEvent.NewItem, replaceItemsEvent.Key.Value);
                            VisibleItems.Insert(index, viewModelItem);
                            _itemsInserted.OnNext(new ItemsInsertedArgs(index, 1));

                            return;
                        }

                        // The old row is updated in place when it is a task row, so its view model
                        // instance and any state bound to it are kept. Any other row is replaced
                        // and reported as changed.
                        var targetIndex = GetTaskItemIndex(replaceItemsEvent.Key.Value, replaceItemsEvent.OldItem);
                        if (VisibleItems[targetIndex] is TaskListViewItem.Task targetTaskItem)
                        {
                            // Recomputes the options from the new data and the section. The row
                            // keeps its position.
                            UpdateTaskItem(targetTaskItem, replaceItemsEvent.NewItem, replaceItemsEvent.Key.Value);
                        }
                        else
                        {
                            VisibleItems[targetIndex] = CreateViewModelItem(replaceItemsEvent.NewItem, replaceItemsEvent.Key.Value);
                            // Reported as a change at the same index, since the slot was replaced
                            // rather than moved.
                            _itemChanged.OnNext(new ItemChangedArgs(targetIndex));
                        }
                    },
                    moveItemsEvent =>
                    {
                        // 削除済みの状態で動いた場合はなかったことにする
                        if (_idsToDelete.Contains(moveItemsEvent.Item.Id))
                        {
                            return;
                        }

                        // The source index is looked up in the old section before the row is taken
                        // out.
                        var sourceIndex = GetTaskItemIndex(moveItemsEvent.OldKey.Value, moveItemsEvent.Item);

                        var targetItem = VisibleItems[sourceIndex];
                        VisibleItems.RemoveAt(sourceIndex);

                        // The destination is computed against the new section the same way as for
                        // a replace, skipping items that are pending deletion. It is taken after the
                        // removal, so the header index already reflects it.
                        var targetIndex = _rawItems[moveItemsEvent.NewKey.Value].Take(moveItemsEvent.NewItemIndex).Count(x => !_idsToDelete.Contains(x.Id)) + GetSectionHeaderIndex(moveItemsEvent.NewKey.Value) + 1;
                        VisibleItems.Insert(targetIndex, targetItem);

                        // Reported as one move even when the row changes section. The row instance
                        // is reused, so it keeps the view options it had before.
                        _itemMoved.OnNext(new ItemMovedArgs(sourceIndex, targetIndex));
                    },
                    resetItemsEvent =>
                    {
                        // startCount is the section's header index, and endsAt is the next header
                        // or the end of the list.
                        var startCount = GetSectionHeaderIndex(resetItemsEvent.Key.Value);
                        var endsAt = GetNextSectionHeaderIndex(startCount);

                        // Only the section's tasks are removed. Its header at startCount stays in
                        // place.
                        var start = startCount + 1;
                        // For example, a header at 5 with the next header at 9 removes rows 6 to
                        // 8, a count of 3. Without headers, start is 0 and the whole list goes.
                        var count = endsAt - start;

                        VisibleItems.RemoveRange(start, count);

                        _itemsRemoved.OnNext(new ItemsRemovedArgs(start, count));
                    },
                    resetEvent =>
                    {
                        // The rows are emptied and nothing is rebuilt here. The list stays empty
                        // until later add events or a rebuild.
                        VisibleItems.Clear();
                        _itemsReset.OnNext(ItemsResetArgs.Default);
                    }
                );
            }

            /// <returns>現在セクション指定が意味を成さない状態の場合 -1 が返る</returns>
            private int GetTaskItemIndex(TSection section, ITaskListItem item)
            {
                var sectionHeaderIndex = GetSectionHeaderIndex(section);
                var nextSectionHeaderIndex = GetNextSectionHeaderIndex(sectionHeaderIndex);

                // Searches only between this section's header and the next one. Without headers
                // the range is the whole list, because the header index is -1 and the end is
                // Count.
                var sectionIndex = VisibleItems.Skip(sectionHeaderIndex + 1).Take(nextSectionHeaderIndex - sectionHeaderIndex - 1).IndexOf(item, (viewItem, x) => viewItem is TaskListViewItem.Task task && task.Id == x.Id);
                if (sectionIndex < 0)
                {
                    return sectionIndex;
                }

                // Converts a position within the section's slice back to a position in Items. For
                // example, a header at 4 and a match at slice index 1 give 6.
                return sectionIndex + sectionHeaderIndex + 1;
            }

            private TaskListViewItem.Task CreateViewModelItem(ITaskListItem item, TSection section)
            {
                // View options are computed for each row when it is created, from the item and its
                // section.
                return new TaskListViewItem.Task(item, GetItemViewOptions(item, section));
            }

            private void UpdateTaskItem(TaskListViewItem.Task taskItem, ITaskListItem newData, TSection section)
            {
                // Updates the existing row in place, with options recomputed for the new data.
                taskItem.Update(newData, GetItemViewOptions(newData, section));
            }

            /// <summary>
            /// Sorts the indices and groups consecutive runs by the value minus its rank. For
            /// example, {7, 3, 4, 5} becomes (3, 3) and (7, 1). Duplicates are not expected,
            /// because every caller passes a HashSet.
            /// </summary>
            private static IEnumerable<(int Start, int Count)> GroupByNeighbourhood(IEnumerable<int> source)
            {
                return source
                    .OrderBy(x => x)
                    .WithIndex()
                    .GroupBy(x => x.Item - x.Index, x => x.Item)
                    .Select(x => (x.First(), x.Count()));
            }

            private int GetSectionHeaderIndex(TSection section)
            {
                if (!ShowSectionHeader)
                {
                    return -1;
                }

                // Headers are matched through SectionEquals, not by reference. The result is -1
                // when no header matches or when headers are off.
                return VisibleItems.IndexOf(section, (x, y) => x is TaskListViewItem.SectionHeader<TSection> sectionHeader && SectionEquals(sectionHeader.Section, y));
            }

            private int GetNextSectionHeaderIndex(int sectionHeaderIndex)
            {
                if (!ShowSectionHeader)
                {
                    return VisibleItems.Count;
                }

                // Returns Count when no later header exists, which makes the last section extend
                // to the end of the list.
                return VisibleItems.WithIndex().Skip(sectionHeaderIndex + 1).Where(x => x.Item is TaskListViewItem.SectionHeader).FirstOrNull()?.Index ?? VisibleItems.Count;
            }
        }

        /// <summary>
        /// Lists without sections whose order the user can change. Reordering has three steps.
        /// GetReorderingSelection builds the group and flags it as moving.
        /// MoveItemsAndGetActualTarget checks each drag step against the hierarchy and routine
        /// rules and rearranges the rows in memory. Finally, CommitReorderAsync persists the move,
        /// or CancelReorder only clears the flags.
        /// </summary>
        private abstract class SortableTaskListViewSourceBase<TModel> : TaskListViewSourceBase<Unit, TModel> where TModel : SortableTaskList
        {
            protected override bool ShowSectionHeader => false;
            public override bool CanSort => true;

            protected SortableTaskListViewSourceBase(IStringResourceResolver stringResourceResolver, TModel model) : base(stringResourceResolver, model) { }

            /// <summary>
            /// These lists have no headers: every section is Unit and none is displayed.
            /// </summary>
            protected override TaskListViewItem.SectionHeader<Unit>? CreateViewModelItem(Unit section)
            {
                return null;
            }

            /// <summary>
            /// Not reached, because GetSectionHeaderIndex returns before comparing when
            /// ShowSectionHeader is false.
            /// </summary>
            protected override bool SectionEquals(Unit x, Unit y)
            {
                throw new NotSupportedException();
            }

            public override MultiItemReorderingSelection<TaskListViewItem.Task>? GetReorderingSelection(TaskListViewItem selectedItem)
            {
                // Only task rows can be dragged.
                if (selectedItem is not TaskListViewItem.Task targetItem)
                {
                    return null;
                }

                // Builds the group that moves together: all adjacent rows of the same routine, or
                // the task together with its contiguous descendants, or just the task. Every row
                // in the group is flagged IsMoving.
                var selectedTask = new ItemWithIndex<TaskListViewItem.Task>(IndexOf(selectedItem), targetItem);
                var separated = new List<TaskListViewItem.Task>();

                // ルーチンの場合は前後のタグを含める
                if (selectedTask.Item.RoutineId != null)
                {
                    // The backward scan starts at the selected index itself, and each row is put
                    // at the front, so the group stays in list order.
                    for (var i = selectedTask.Index; i >= 0; i--)
                    {
                        var item = VisibleItems[i];
                        if (item is not TaskListViewItem.Task task)
                        {
                            break;
                        }

                        if (task.RoutineId != selectedTask.Item.RoutineId.Value)
                        {
                            break;
                        }

                        separated.Insert(0, task);
                    }

                    // The forward scan starts one row past the selection, so the selection is not
                    // added twice.
                    for (var i = selectedTask.Index + 1; i < VisibleItems.Count; i++)
                    {
                        var item = VisibleItems[i];
                        if (item is not TaskListViewItem.Task task)
                        {
                            break;
                        }

                        if (task.RoutineId != selectedTask.Item.RoutineId.Value)
                        {
                            break;
                        }

                        separated.Add(task);
                    }
                }
                // 子供を持ってる場合は全ての子孫をまとめて近くに置く
                else if (selectedTask.Item.HasChildren)
                {
                    separated.Add(selectedTask.Item);

                    // Tracks the selection and every descendant found so far, so a grandchild is
                    // accepted through its parent's id.
                    var trackingIds = new HashSet<TaskFamilyId> { selectedTask.Item.Id };
                    for (var i = selectedTask.Index + 1; i < VisibleItems.Count; i++)
                    {
                        var viewItem = VisibleItems[i];
                        // Descendants are collected only while they are contiguous. The first row
                        // whose parent is not in the tracked set ends the subtree.
                        if (viewItem is not TaskListViewItem.Task task || task.Parent == null || !trackingIds.Contains(task.Parent.Id))
                        {
                            break;
                        }

                        separated.Add(task);
                        trackingIds.Add(task.Id);
                    }
                }
                else
                {
                    // A task with no routine and no children moves alone.
                    separated.Add(selectedTask.Item);
                }

                foreach (var item in separated)
                {
                    item.IsMoving.Value = true;
                }

                // The original selection is kept apart from the whole group, because the model
                // move in CommitReorderAsync uses only the original selection's id.
                return new MultiItemReorderingSelection<TaskListViewItem.Task>(selectedTask.Item, separated);
            }

            public override MultiItemReorderingResult<TaskListViewItem.Task> MoveItemsAndGetActualTarget(MultiItemReorderingSelection<TaskListViewItem.Task> selection, TaskListViewItem toItem)
            {
                // Reordering a list with at most one row is impossible, so the method reports
                // failure before doing any index lookups.
                if (Items.Count <= 1)
                {
                    return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                }

                // Both positions are resolved by id against the current rows. A target that is not
                // a task gets -1 and a null Item.
                var selectedTask = new ItemWithIndex<TaskListViewItem.Task>(IndexOf(selection.OriginalSelection), selection.OriginalSelection);
                var directedItem = new ItemWithIndex<TaskListViewItem.Task>(IndexOf(toItem), toItem as TaskListViewItem.Task);

                // リストから解除されている場合はなすすべなし
                if (selectedTask.Index < 0)
                {
                    return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                }

                // 見えてない場合は抜ける
                if (directedItem.Item == null)
                {
                    // ずらした結果セクションになった場合、セクションが勝つことはできないのでここではじく（上記引数の時点でセクションが弾かれている）
                    return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                }

                // 見えてないやつに乗ろうとした
                if (directedItem.Index < 0)
                {
                    return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                }

                // 同じやつに乗ろうとした
                if (selectedTask.Index == directedItem.Index)
                {
                    return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                }

                // The row the model will be told to move next to. Branches below may swap it for a
                // different row.
                var result = directedItem.Item;
                // true means the move is downward, that is, the target is below the original
                // selection.
                var direction = selectedTask.Index < directedItem.Index;

                // Positions of the moving group as they are before this step.
                var indices = selection.MovingItems.Select(x => new ItemWithIndex<TaskListViewItem.Task>(IndexOf(x), x)).ToArray();

                if (directedItem.Item.RoutineId != null)
                {
                    // 一つ手前であれば乗ることができるので、一つ手前であることを検査する
                    if (direction)
                    {
                        // Dropping onto a routine row is allowed only at the edge of its run. For
                        // a downward move that means the last row of the run, and for an upward
                        // move the first row.
                        if (directedItem.Index + 1 < VisibleItems.Count && VisibleItems[directedItem.Index + 1] is TaskListViewItem.Task task && task.RoutineId == directedItem.Item.RoutineId)
                        {
                            return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                        }
                    }
                    else
                    {
                        if (directedItem.Index >= 1 && VisibleItems[directedItem.Index - 1] is TaskListViewItem.Task task && task.RoutineId == directedItem.Item.RoutineId)
                        {
                            return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                        }
                    }
                }

                if (selectedTask.Item.HierarchicalLevel == directedItem.Item.HierarchicalLevel) // 同階層（グループの最後であれば何もしない）
                {
                    // 下に移動のとき、自分が親になっているものの上には動けないので、その検査
                    if (direction && directedItem.Index + 1 < VisibleItems.Count && VisibleItems[directedItem.Index + 1] is TaskListViewItem.Task nextItem)
                    {
                        if (nextItem.Parent?.Id == directedItem.Item.Id)
                        {
                            return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                        }
                    }

                    // At the same depth, a move is allowed only between siblings under the same
                    // parent.
                    if (selectedTask.Item.Parent?.Id != directedItem.Item.Parent?.Id)
                    {
                        return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                    }
                }
                else // 異階層
                {
                    // 上に移動はあり得ない
                    if (!direction)
                    {
                        return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                    }

                    // 下からの選択で同じ木でないと異常
                    if (selectedTask.Item.HierarchicalLevel >= directedItem.Item.HierarchicalLevel)
                    {
                        return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                    }

                    // Moving a root below a deeper row resolves the actual target to that row's
                    // root task. This fails when the row shares a root with the row below it, or
                    // with the selection itself.
                    if (selectedTask.Item.HierarchicalLevel == 0)
                    {
                        // ルートが異なるとすると同じ階層になれないので不変条件扱い．下方向に動くとき，ルートか自分の直下については動いた結果が自分の直下になった時点で結果として不変になるので除く
                        if (directedItem.Index + 1 < VisibleItems.Count)
                        {
                            if (VisibleItems[directedItem.Index + 1] is TaskListViewItem.Task task && directedItem.Item.RootTaskId == task.RootTaskId)
                            {
                                return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                            }
                        }

                        // ルートは巻き込まないといけない，かつ，ルートから外に出られないので，directedItem が選択状態前のルートの ID じゃないと行けない不変条件を設ける
                        if (directedItem.Item.RootTaskId == selectedTask.Item.RootTaskId)
                        {
                            return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                        }

                        // ルートがもし指定されたタグでなかった場合は探す
                        if (Items.OfType<TaskListViewItem.Task>().FirstOrDefault(x => x.Id == directedItem.Item.RootTaskId) is not { } newResult)
                        {
                            // クエリが読み取り限定かなにかの制約で見れてないならダメ
                            return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                        }

                        // For example, a root dropped onto a deeper row of another tree resolves
                        // to that tree's root row.
                        result = newResult;
                    }
                    else
                    {
                        if (selectedTask.Item.RootTaskId != directedItem.Item.RootTaskId) // 選択中の物と同じツリーか
                        {
                            // Below the root level, a move never leaves the selection's own tree.
                            return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                        }

                        if (directedItem.Index + 1 < VisibleItems.Count && VisibleItems[directedItem.Index + 1] is TaskListViewItem.Task nextItem)
                        {
                            if (directedItem.Item.HierarchicalLevel == nextItem.HierarchicalLevel) // 同階層への移動は動いたあと置いた物の同じ親が下にいては行けない
                            {
                                if (directedItem.Item.Parent?.Id == nextItem.Parent?.Id)
                                {
                                    return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                                }
                            }

                            if (directedItem.Item.HierarchicalLevel < nextItem.HierarchicalLevel) // 異階層への移動は動いたあと置いた物の下が親タスクなのは行けない
                            {
                                if (directedItem.Item.Id == nextItem.Parent?.Id)
                                {
                                    return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                                }
                            }
                        }

                        // 今自分が乗ってる階層で自分を含めた親セクションに直接いるやつが決まる
                        // （上方向に動かない前提なので，直の上一つだけ検査するロジックで良い）
                        var deterministicContainer = false;
                        // Walks upward from the target toward the selection, looking for a sibling
                        // of the selection. Reaching a shallower row first means no sibling
                        // exists, and the move fails.
                        for (var i = directedItem.Index; i > selectedTask.Index; i--)
                        {
                            if (VisibleItems[i] is TaskListViewItem.Task block)
                            {
                                if (block.HierarchicalLevel < selectedTask.Item.HierarchicalLevel) // 階層が進んで親が上かどうかを見る試み
                                {
                                    break;
                                }

                                if (block.Parent?.Id == selectedTask.Item.Parent?.Id)
                                {
                                    result = block;
                                    deterministicContainer = true;
                                    break;
                                }
                            }
                        }

                        // 確定したコンテナがいない
                        if (!deterministicContainer)
                        {
                            return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                        }
                    }
                }

                // Indices are resolved again just before moving. Any item that has dropped out of
                // the list, for example after a reload, aborts the move.
                var validRange = indices.Select(x => new ItemWithIndex<TaskListViewItem.Task>(IndexOf(x.Item), x.Item)).ToArray();

                // indexOf がひとつでも見つからなかったら 中止（タスクがリロードされてたりするケースはこれになる）
                if (validRange.Any(x => x.Index < 0))
                {
                    return MultiItemReorderingResult.Failure<TaskListViewItem.Task>();
                }

                if (direction) // 下に行く時は消しながら足す位置を足さずに残ってる配置に会わせて変える
                {
                    // For example, a group at 2 and 3 moved down onto the row at 6: the row at 2
                    // is put at 6, then the row now at 2, which was at 3, is also put at 6. The
                    // group ends at 5 and 6 in order, with the old target at 4.
                    var firstRemoveIndex = validRange.Min(x => x.Index);
                    // On a downward move, each step removes the row now at the first removed index
                    // and inserts it at the target index. Because the earlier rows have shifted
                    // up, the whole group lands in order ending at the target.
                    foreach (var kvp in validRange)
                    {
                        var (_, targetItem) = kvp;

                        VisibleItems.RemoveAt(firstRemoveIndex);
                        VisibleItems.Insert(directedItem.Index, targetItem);
                        NotifyItemMoved(new ItemMovedArgs(firstRemoveIndex, directedItem.Index));
                    }
                }
                else // 上に行く時は追加しながら足す位置をずらす
                {
                    // On an upward move, each item is removed from its precomputed index and
                    // inserted at target + k, so the group keeps its order starting at the target.
                    foreach (var (index, kvp) in indices.WithIndex())
                    {
                        // For example, a group at 5 and 6 moved up onto 2: the row at 5 goes to 2,
                        // which pushes the other row back to 6, so it is taken from its
                        // precomputed index and put at 3.
                        var (diff, targetItem) = kvp;

                        VisibleItems.RemoveAt(diff);
                        VisibleItems.Insert(directedItem.Index + index, targetItem);
                        NotifyItemMoved(new ItemMovedArgs(diff, directedItem.Index + index));
                    }
                }

                // Returns the resolved target together with the direction of the drag.
                return new MultiItemReorderingResult<TaskListViewItem.Task>(result, direction ? ReorderingDirection.Down : ReorderingDirection.Up);
            }

            public override Task CommitReorderAsync(MultiItemReorderingSelection<TaskListViewItem.Task> selection, TaskListViewItem.Task toItem, ReorderingDirection direction)
            {
                foreach (var task in selection.MovingItems)
                {
                    task.IsMoving.Value = false;
                }

                // The in-memory list has already been rearranged. Only the move of the original
                // selection relative to toItem is persisted. IsMoving is cleared before the model
                // call.
                return Task.Run(() => Model.MoveTo(selection.OriginalSelection.Id, toItem.Id, direction == ReorderingDirection.Down));
            }

            /// <summary>
            /// Only the moving flags are cleared. Rows already moved in memory stay where they are.
            /// </summary>
            public override void CancelReorder(MultiItemReorderingSelection<TaskListViewItem.Task> selection)
            {
                foreach (var task in selection.MovingItems)
                {
                    task.IsMoving.Value = false;
                }
            }

            /// <summary>
            /// Rows that are not tasks have no position for reordering.
            /// </summary>
            private int IndexOf(TaskListViewItem target)
            {
                if (target is not TaskListViewItem.Task itemToDirect)
                {
                    return -1;
                }

                return IndexOf(itemToDirect);
            }

            /// <summary>
            /// Matches by task id, so a row rebuilt after a model change is still found.
            /// </summary>
            private int IndexOf(TaskListViewItem.Task target)
            {
                return Items.IndexOf(target, (viewItem, item) => viewItem is TaskListViewItem.Task task && task.Id == item.Id);
            }
        }

        /// <summary>
        /// Enabled commands can be executed. Hidden marks actions the list does not offer.
        /// </summary>
        public enum CommandVisibility
        {
            Enabled,
            Hidden,
        }

        /// <summary>
        /// Every member returns a command object. An action the list lacks is expressed as a hidden
        /// command, not as null.
        /// </summary>
        public interface ICommands
        {
            [NotNull]
            NewCommand New { get; }

            [NotNull]
            EditCommand Edit { get; }

            [NotNull]
            FinishCommand Finish { get; }

            [NotNull]
            DeleteCommand Delete { get; }
        }

        /// <summary>
        /// Private, so that only the nested parameter types can create sources. PrepareCoreAsync
        /// casts to it and rejects any other implementation.
        /// </summary>
        private interface IInternalViewSourceParameters : IViewSourceParameters
        {
            [NotNull]
            IViewSource CreateViewSource(TaskListViewModel viewModel, bool isReordering);
        }

        /// <summary>
        /// The change stream the adapter consumes. Each event is raised after VisibleItems has
        /// already been changed.
        /// </summary>
        public interface IItemsChanges
        {
            IObservable<ItemsInsertedArgs> ItemsInserted { get; }
            IObservable<ItemsRemovedArgs> ItemsRemoved { get; }
            IObservable<ItemChangedArgs> ItemChanged { get; }
            IObservable<ItemMovedArgs> ItemMoved { get; }
            IObservable<ItemsResetArgs> ItemsReset { get; }
            IObservable<ItemsScrollToArgs> ItemsScrollTo { get; }
        }

        /// <summary>
        /// Everything the view model needs from a list kind. The view model calls the reordering
        /// members only after checking CanSort.
        /// </summary>
        public interface IViewSource
        {
            [NotNull]
            IReadOnlyReactiveProperty<string> Title { get; }

            bool CanSort { get; }
            bool HasInitialFocus { get; }

            IObservable<Unit> ReloadRequested { get; }
            IObservable<Unit> CloseRequested { get; }

            [NotNull]
            IReadOnlyList<TaskListViewItem> Items { get; }

            InstantTaskCreationAvailability TaskCreationAvailability { get; }

            [NotNull]
            IItemsChanges ItemsChanges { get; }

            ICommands? Commands { get; }

            [StringRes]
            int CreationTextHintResourceId { get; }

            void Initialize();

            [NotNull]
            IntermediateData GetInitialData();

            [NotNull]
            IViewSourceParameters GetParameters();

            bool GetToggledCreationStar(bool current);

            [NotNull]
            Garvivik.Client.Logics.LogicResult CreateTask(string title, bool isStarred);

            void SetStar(ITaskListItem item, bool isStarred);
            void SetStatus(ITaskListItem item, bool isFinished);

            Task<IReadOnlyList<ItemWithIndex<TaskListViewItem.Task>>> MarkAsDeletedAsync(TaskListViewItem.Task item);
            void UnmarkAsDeleted(IReadOnlyList<TaskListViewItem.Task> items);
            Task CommitDeletionAsync(IReadOnlyList<TaskListViewItem.Task> items);
            Task CommitDeletionAsync();

            MultiItemReorderingSelection<TaskListViewItem.Task>? GetReorderingSelection([NotNull] TaskListViewItem selectedItem);

            [NotNull]
            MultiItemReorderingResult<TaskListViewItem.Task> MoveItemsAndGetActualTarget([NotNull] MultiItemReorderingSelection<TaskListViewItem.Task> selection, [NotNull] TaskListViewItem toItem);

            Task CommitReorderAsync([NotNull] MultiItemReorderingSelection<TaskListViewItem.Task> selection, [NotNull] TaskListViewItem.Task toItem, ReorderingDirection direction);
            void CancelReorder([NotNull] MultiItemReorderingSelection<TaskListViewItem.Task> selection);
        }

        /// <summary>
        /// Tells the view whether quick creation is available, or why not: the project is
        /// restricted, or the label is read-only because the labels feature is not enabled.
        /// </summary>
        public enum InstantTaskCreationAvailability
        {
            Available,
            ProjectRestricted,
            LabelReadOnly
        }
    }
}
