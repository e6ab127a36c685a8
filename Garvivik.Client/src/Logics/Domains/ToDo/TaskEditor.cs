/*
 * Backs the task edit form. A TaskEditor owns one TaskEditStatus holding every bound field, and
 * forwards each change request to a replaceable provider. The provider is chosen by what is edited
 * (a new task or routine, an existing task, a routine occurrence, or an anomaly occurrence) and by
 * whether repeating is on. Static factories build or load the status, then WithProvider installs
 * the first provider. When an edit crosses between repeating and non-repeating, the active
 * provider raises ProviderChangeRequested with a successor over the same status, and the editor
 * rewires itself to it. Saving validates first, then RequestSave wraps the provider's Save per
 * applicable scope.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Subjects;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    public partial class TaskEditor : ICalendarItemEditor
    {
        /// <summary>
        /// Carries (isSavingAndSucceeded, id) pairs pushed by InvokeIdChanged when a provider's
        /// save returns an id. The flag repeats the save result, so a pair can arrive with false
        /// when the call failed but still produced an id.
        /// </summary>
        private readonly Subject<(bool isSavingAndSucceeded, TaskFamilyId id)> _idChanged =
            new Subject<(bool isSavingAndSucceeded, TaskFamilyId id)>();

        /// <summary>
        /// The single edit state shared by every provider: providers read and write it through
        /// ProviderBase.Status, so swapping providers keeps all user input as it was.
        /// </summary>
        private readonly TaskEditStatus _status;
        private readonly ReactiveProperty<bool> _showDetail = new ReactiveProperty<bool>();
        private readonly TaskDisplayTexts _displayTexts;
        /// <summary>
        /// Set by WithProvider and replaced whenever the current provider raises
        /// ProviderChangeRequested. Every public change method reads the field afresh, so a call
        /// reaches whichever provider was installed last.
        /// </summary>
        private ProviderBase _provider;

        public bool FromCalendar { get; }

        /// <summary>
        /// IsDirty, IsEdit and AvailableProperties are evaluated on the current provider at each
        /// read, so their answers can change after a provider swap even if no field changed; a
        /// conversion provider, for example, reports the task as dirty from the moment it is
        /// installed.
        /// </summary>
        public bool IsDirty => _provider.IsDirty;

        public bool IsEdit => _provider.IsEdit;

        public TaskEditProperties AvailableProperties => _provider.AvailableProperties;

        [NotNull]
        public IReactiveProperty<bool> ShowDetail => _showDetail;

        [NotNull]
        public IReactiveProperty<string> Title => _status.Title;

        [NotNull]
        public ReactiveProperty<bool> IsStarred => _status.IsStarred;

        [NotNull]
        public ReactiveProperty<bool> HasFinished => _status.HasFinished;

        /// <summary>
        /// 保存可能な場合は正常値、不能な場合は異常値を出力する。
        /// Messages には、現在不正値の理由を入力する。
        /// </summary>
        [NotNull]
        public IReadOnlyReactiveProperty<bool> CanSave => _status.CanSave;

        [NotNull]
        public IReadOnlyReactiveProperty<GarvivikProjectInfo> Project => _status.Project;

        [NotNull]
        public IReadOnlyReactiveProperty<bool> IsAllday => _status.IsAllday;

        [NotNull]
        public IReadOnlyReactiveProperty<TaskTerm> DateTimes => _status.DateTimes;

        [NotNull]
        public IReadOnlyReactiveProperty<IReadOnlyCollection<ProjectLabel>> Labels => _status.Labels;

        [NotNull]
        public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> StartReminders => _status.StartReminders;

        [NotNull]
        public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> EndReminders => _status.EndReminders;

        [NotNull]
        public IReadOnlyReactiveProperty<RoutineParameters> Routine => _status.Routine;

        [NotNull]
        public IReactiveProperty<string> Location => _status.Location;

        [NotNull]
        public IReactiveProperty<string> Comment => _status.Comment;

        [NotNull]
        public IList<IAttachmentFile> AttachmentFiles => _status.AttachmentFiles;

        ICalendarItemCreationStatus ICalendarItemEditor.Status => _status;

        /// <summary>
        /// The interface gets only the current bool rather than the reactive property; CopyFrom
        /// reads it once from the other editor.
        /// </summary>
        bool ICalendarItemEditor.ShowDetail => _showDetail.Value;

        /// <summary>
        /// Private, so instances come only from the static factories, and each of those calls
        /// WithProvider before returning, which leaves _provider set for every caller. A null
        /// status falls back to an empty TaskEditStatus.
        /// </summary>
        private TaskEditor(TaskEditStatus status, [NotNull] IParameters parameters)
        {
            _status = status ?? new TaskEditStatus();
            FromCalendar = parameters.CallFromCalendar;
            _displayTexts = parameters.DisplayTexts;
        }

        /// <summary>
        /// Goes through the provider's ChangeIsAllday, which gives an empty term a default from
        /// TaskTerm.FromNextHour before the flag is applied; the provider's result is not passed
        /// back.
        /// </summary>
        public void ChangeIsAllday(bool isAllday)
        {
            _provider.ChangeIsAllday(isAllday);
        }

        /// <summary>
        /// 指定された DateTimes プロパティに その値を直接反映させるためのセーフティネット的なメソッド。
        /// 状態によっては値がそのまま反映されないこともあるので、呼び出し元はその套を考慮して調整する必要がある。
        /// また、本当はそのような実装も決して好ましいものではなく、リアクティブ層に実装で対処すべき問題を忘れそうだが、
        /// リアクティブ実装の不慣れによるリグレッションのリスクに対応できない都合、このような対応も許容される今後の課題とする。
        /// ^
        /// [連続した受け渡しをしない理由]
        /// 受け渡す値がすでに保持している状態を示す値だった場合に予期しない動作になることを防ぐため。
        /// 実行者が状態を判断した上で、追加でなんらかの操作を続けることができる。つまり状態の提供とその活用の責務を分離するためであり
        /// 余分な連続リクエストは発生しない。
        /// </summary>
        public LogicResult ChangeDateTimes(bool isAllday, TaskTerm dateTimes) =>
            _provider.ChangeDateTimes(isAllday, dateTimes);

        /// <summary>
        /// ChangeProject repeats this check itself and returns its failure, so calling the getter
        /// first is needed only to decide what to show before the change.
        /// </summary>
        public LogicResult GetCanChangeProject() => _provider.GetCanChangeProject();

        public LogicResult ChangeProject(ClientProjectId projectId) => _provider.ChangeProject(projectId);

        public void ChangeLabels([NotNull] IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId> labelDefinitionIds)
        {
            _provider.ChangeLabels(labelDefinitionIds);
        }

        /// <summary>
        /// Tells which reminder lists may be edited for the current term; ChangeStartReminders and
        /// ChangeEndReminders recompute it and refuse writes to a list it excludes.
        /// </summary>
        public LogicResult<ReminderEditorType> GetReminderEditorType() => _provider.GetReminderEditorType();

        public LogicResult ChangeStartReminders(ImmutableSortedSet<ReminderSelection> reminderSelections) =>
            _provider.ChangeStartReminders(reminderSelections);

        public LogicResult ChangeEndReminders(ImmutableSortedSet<ReminderSelection> reminderSelections) =>
            _provider.ChangeEndReminders(reminderSelections);

        /// <summary>
        /// Not read-only: for an empty or multi-day term the provider disables repeating as a side
        /// effect, which on a routine provider swaps to its non-repeating successor.
        /// </summary>
        public LogicResult GetCanChangeRoutine() => _provider.GetCanChangeRoutine();

        public LogicResult ChangeRoutine(RoutineParameters parameters) => _provider.ChangeRoutine(parameters);

        public LogicResult<ITaskSave> RequestSave()
        {
            // Validation runs before any save object exists, so a failing result is returned as a
            // typed failure and nothing can be saved from it.
            var r = _provider.Validate();
            if (!r.IsSucceeded) return r.OfType<ITaskSave>();

            var options = _provider.SelectableScopes;
            ITaskSave save;
            // RequireSelection decides between a single save over RoutineApplicableScope.All and a
            // list with one Selection per offered scope, each bound to Save with that scope.
            if (!options.RequireSelection)
            {
                // The lambdas read _provider through this when they run, not when they are built,
                // so the provider current at that moment performs the save.
                save = new SimpleTaskSave(() => _provider.Save(RoutineApplicableScope.All));
            }
            else
            {
                save = new SelectableTaskSave(options.SelectableScopes.Select(x =>
                    new SelectableTaskSave.Selection(x, () => _provider.Save(x))));
            }

            return LogicResult.Success(save);
        }

        /// <summary>
        /// Takes over another editor's schedule, routine, texts, reminders, attachments and detail
        /// flag. The target's own GetCanChangeRoutine is asked first, and that call may already
        /// disable repeating here if the current term is empty or spans days.
        /// </summary>
        internal void CopyFrom([NotNull] ICalendarItemEditor editor)
        {
            var scheduleFrom = editor.Status;

            // The order depends on that answer. If repeating can change now, the routine goes
            // first, so the following date change is handled by the provider that routine selects.
            // If not, the dates go first so the routine check can pass afterwards. Each line reads
            // _provider again, so the second call reaches any successor installed by the first.
            if (_provider.GetCanChangeRoutine().IsSucceeded)
            {
                _provider.ChangeRoutine(scheduleFrom.Routine);
                _provider.ChangeDateTimes(scheduleFrom.IsAllday, new TaskTerm(scheduleFrom.StartsAt, scheduleFrom.EndsAt));
            }
            else
            {
                _provider.ChangeDateTimes(scheduleFrom.IsAllday, new TaskTerm(scheduleFrom.StartsAt, scheduleFrom.EndsAt));
                _provider.ChangeRoutine(scheduleFrom.Routine);
            }

            // Refer is a non-virtual ProviderBase method that writes only the shared status, so it
            // behaves the same whichever provider the previous steps left installed.
            _provider.Refer(editor.Status);
            _showDetail.Value = editor.ShowDetail;
        }

        /// <summary>
        /// Called from the providers' SaveCore with the save result and the id the save returned.
        /// </summary>
        private void InvokeIdChanged(bool isSavingAndSucceeded, TaskFamilyId id)
        {
            _idChanged.OnNext((isSavingAndSucceeded, id));
        }

        /// <summary>
        /// Installs the first provider and keeps following its replacements; the selector gets this
        /// editor so the provider can be built against it. Handler detaches itself from the raising
        /// provider before attaching to the successor, so only the installed provider is
        /// subscribed. Example: enabling repeating on a TaskCreationProvider raises with a
        /// RoutineCreationProvider; Handler unhooks the first, stores the second in _provider and
        /// hooks it.
        /// </summary>
        private TaskEditor WithProvider([NotNull] Func<TaskEditor, ProviderBase> providerSelector)
        {
            void RegisterProvider(ProviderBase provider)
            {
                _provider = provider;
                _provider.ProviderChangeRequested += Handler;
            }

            void Handler(ProviderBase provider)
            {
                _provider.ProviderChangeRequested -= Handler;
                RegisterProvider(provider);
            }

            RegisterProvider(providerSelector(this));
            return this;
        }

        /// <summary>
        /// Loads an ordinary task; an unknown id throws InvalidOperationException instead of giving
        /// an empty editor. The first provider is TaskEditProvider; conversion to a routine happens
        /// later through a provider swap.
        /// </summary>
        public static TaskEditor Edit([NotNull] ClientTaskId id, [NotNull] IEditingParameters parameters)
        {
            var data = TaskBase.GetOrNull(id);
            if (data == null)
            {
                throw new InvalidOperationException($"Task ID '{id}' のタスクが見つかりませんでした。");
            }

            return new TaskEditor(new TaskEditStatus(data, parameters.AttachmentFileFactory), parameters)
                .WithProvider(x => new TaskEditProvider(x, data));
        }

        /// <summary>
        /// Looks up one occurrence of a routine by repeat order, and the kind of item returned
        /// picks the provider: a RoutineTaskItem gets RoutineTaskEditProvider, an AnomalyTask gets
        /// AnomalyTaskEditProvider. Any other result, null included, ends in the exception below.
        /// </summary>
        public static TaskEditor Edit(
            [NotNull] ClientRoutineId id, RepeatOrder repeatOrder,
            [NotNull] IEditingParameters parameters)
        {
            var data = Garvivik.Client.Logics.Domains.Calendar.Routine.GetItemOrNull(id, repeatOrder);
            switch (data)
            {
                case RoutineTaskItem r:
                    return new TaskEditor(new TaskEditStatus(r, parameters.AttachmentFileFactory), parameters)
                        .WithProvider(x => new RoutineTaskEditProvider(x, r));
                case AnomalyTask a:
                    return new TaskEditor(new TaskEditStatus(a, parameters.AttachmentFileFactory), parameters)
                        .WithProvider(x => new AnomalyTaskEditProvider(x, a));
            }

            throw new InvalidOperationException($"Task ID '{id}' の繰り返しタスクが見つかりませんでした。");
        }

        /// <summary>
        /// For an id that names the anomaly directly; only an AnomalyTask result is accepted,
        /// anything else throws.
        /// </summary>
        public static TaskEditor Edit([NotNull] ClientAnomalyRoutineId id, [NotNull] IEditingParameters parameters)
        {
            var data = Garvivik.Client.Logics.Domains.Calendar.Routine.GetItemOrNull(id);
            if (data is AnomalyTask anomaly)
            {
                return new TaskEditor(new TaskEditStatus(anomaly, parameters.AttachmentFileFactory), parameters)
                    .WithProvider(x => new AnomalyTaskEditProvider(x, anomaly));
            }

            throw new InvalidOperationException($"Task ID '{id}' の繰り返し例外タスクが見つかりませんでした。");
        }

        /// <summary>
        /// ToDo画面で、繰り返しタスクを作成するときに使用します。
        /// </summary>
        public static TaskEditor Create(UserDate date, ICreationParameters parameters)
        {
            return Create(new TaskEditStatus(date), parameters);
        }

        /// <summary>
        /// カレンダー画面で、行動を新規作成するときに使用します。
        /// </summary>
        public static TaskEditor Create(
            ClientProjectId? projectId, ClientProjectGlobalLabelDefinitionId? labelId, UserDate? date, bool isStarred, ICreationParameters parameters)
        {
            return Create(new TaskEditStatus(projectId, labelId, date, isStarred), parameters);
        }

        /// <summary>
        /// A null title or comment keeps the TaskEditStatus defaults. A non-null comment also opens
        /// the detail section; that flag is set after Create because ShowDetail is held by
        /// TaskEditor, not by the status.
        /// </summary>
        public static TaskEditor Create(string title, string comment, ICreationParameters parameters)
        {
            var status = new TaskEditStatus();
            if (title != null)
            {
                status.Title.Value = title;
            }

            if (comment != null)
            {
                status.Comment.Value = comment;
            }

            var editor = Create(status, parameters);
            if (comment != null)
            {
                editor.ShowDetail.Value = true;
            }

            return editor;
        }

        /// <summary>
        /// Common path of every creation and copy factory. A status with no project is given the
        /// calendar's inbox project before the editor exists, so providers and validation see a
        /// project from the start. The first provider follows the routine flag already in the
        /// status: RoutineCreationProvider when repeating is enabled, otherwise
        /// TaskCreationProvider.
        /// </summary>
        internal static TaskEditor Create(TaskEditStatus status, ICreationParameters parameters)
        {
            if (status.Project.Value == null)
            {
                status.Project.Value = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxProject;
            }

            return new TaskEditor(status, parameters)
                .WithProvider(x =>
                {
                    return x._status.Routine.Value.IsEnabled
                        ? (ProviderBase)new RoutineCreationProvider(x)
                        : new TaskCreationProvider(x);
                });
        }

        /// <summary>
        /// Copies an existing task as a new one. A one-sided term is completed from its other end:
        /// start null and end 18:00 becomes 18:00–18:00, which routine providers accept. A term
        /// with both ends null stays empty.
        /// </summary>
        public static TaskEditor CopyFrom(TaskBase data, ICopyingParameters parameters)
        {
            var copy = new TaskEditStatus(data, parameters.AttachmentFileFactory);
            var currentDateTimes = copy.DateTimes.Value;
            copy.DateTimes.Value = new TaskTerm(
                currentDateTimes.StartsAt ?? currentDateTimes.EndsAt,
                currentDateTimes.EndsAt ?? currentDateTimes.StartsAt);
            return CopyFrom(copy, parameters);
        }

        public static TaskEditor CopyFrom(RoutineTaskItem routine, IEditingParameters parameters)
        {
            return CopyFrom(new TaskEditStatus(routine, parameters.AttachmentFileFactory), parameters);
        }

        public static TaskEditor CopyFrom(AnomalyTask anomaly, IEditingParameters parameters)
        {
            return CopyFrom(new TaskEditStatus(anomaly, parameters.AttachmentFileFactory), parameters);
        }

        /// <summary>
        /// Every copy goes through Create, so it is saved later as a new item by a creation
        /// provider, and it opens with details shown.
        /// </summary>
        private static TaskEditor CopyFrom(TaskEditStatus status, ICreationParameters parameters)
        {
            var editor = Create(status, parameters);
            editor.ShowDetail.Value = true;
            return editor;
        }

        /// <summary>
        /// Edits an occurrence stored as an anomaly while repeating stays on. IsIndependent splits
        /// it into two modes: a dependent anomaly can change project and routine and offers save
        /// scopes; an independent one keeps its project and routine and offers no scope. Turning
        /// repeating off (dependent only), moving to a one-sided term, or (independent only) moving
        /// to a multi-day term switches to AnomalyTaskToTaskEditProvider.
        /// </summary>
        private class AnomalyTaskEditProvider : EditProviderBase<AnomalyTask>
        {
            /// <summary>
            /// Scope sets offered by SelectableScopes: Any when nothing routine-wide changed, Only
            /// or After when the date moved, After alone when the repeat end changed, All alone
            /// when the project changed.
            /// </summary>
            private static readonly RoutineApplicableScopeOptions _defaultSelectableScopes = RoutineApplicableScopeOptions.Any;

            private static readonly RoutineApplicableScopeOptions _dateModifiedBeforeOrInRepeatSelectableScopes = new RoutineApplicableScopeOptions(
                RoutineApplicableScope.Only, RoutineApplicableScope.After);

            private static readonly RoutineApplicableScopeOptions _repeatEndsOnModifiedSelectableScopes = new RoutineApplicableScopeOptions(
                RoutineApplicableScope.After);

            private static readonly RoutineApplicableScopeOptions _projectModifiedSelectableScopes = new RoutineApplicableScopeOptions(
                RoutineApplicableScope.All);

            public bool IsIndependent => LoadedData.IsIndependent;

            /// <summary>
            /// Independent anomalies do not count routine differences as dirty;
            /// GetCanChangeRoutineCore refuses routine changes for them.
            /// </summary>
            protected override bool IsRoutineParametersDirty =>
                !IsIndependent && !LoadedData.GetRoutineParameters().IsSameParameters(Status.Routine.Value);

            public override TaskEditProperties AvailableProperties => TaskEditProperties.All;

            /// <summary>
            /// Checks run in a fixed order and the first match wins: no start or independent gives
            /// NoSelection; project changed gives All; repeat end changed gives After; start date
            /// moved gives NoSelection if it lands after the new repeat end, otherwise Only or
            /// After; else Any. Example: moving the occurrence one day later with no repeat end and
            /// nothing else changed offers Only and After.
            /// </summary>
            public override RoutineApplicableScopeOptions SelectableScopes
            {
                get
                {
                    var term = Status.DateTimes.Value;
                    if (term.StartsAt == null)
                    {
                        return RoutineApplicableScopeOptions.NoSelection; // 理論上発生しないパターン
                    }

                    if (IsIndependent)
                    {
                        return RoutineApplicableScopeOptions.NoSelection;
                    }

                    if (LoadedData.Project.Id != Status.Project.Value.Id)
                    {
                        return _projectModifiedSelectableScopes;
                    }

                    term = Status.DateTimes.Value;
                    var startsAt = term.StartsAt.Value;

                    if (LoadedData.GetRoutineParameters().RepeatEndsOn != Status.Routine.Value.RepeatEndsOn)
                    {
                        return _repeatEndsOnModifiedSelectableScopes;
                    }

                    // Only calendar dates are compared, so moving the time within the same day
                    // falls through to Any.
                    if (LoadedData.Term.StartsAt.Date != startsAt.Date)
                    {
                        if (Status.Routine.Value.RepeatEndsOn != null &&
                            startsAt.Date > Status.Routine.Value.RepeatEndsOn)
                        {
                            return RoutineApplicableScopeOptions.NoSelection;
                        }

                        return _dateModifiedBeforeOrInRepeatSelectableScopes;
                    }

                    return _defaultSelectableScopes;
                }
            }

            public AnomalyTaskEditProvider(TaskEditor editor, AnomalyTask loadedData) : base(editor, loadedData)
            {
            }

            protected override (bool isAllday, TaskTerm dateTimes) GetTerm(AnomalyTask data)
                => (data.IsAllday, new TaskTerm(data.Term.StartsAt, data.Term.EndsAt));

            protected override (IReadOnlyList<MarginMinutes> startReminder, IReadOnlyList<MarginMinutes> endReminder) GetReminders(AnomalyTask data)
                => (data.StartReminders, data.EndReminders);

            /// <summary>
            /// The new parameters are stored before any swap so the successor reads them. A
            /// dependent anomaly that turns repeating off is handed to the converter; an
            /// independent one stays on this provider whatever the parameters.
            /// </summary>
            protected override void ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;

                // 以下、繰り返し行動と関連しているケースの制御

                if (LoadedData.IsIndependent)
                {
                    return;
                }

                if (!parameters.IsEnabled)
                {
                    RaiseProviderChanged(new AnomalyTaskToTaskEditProvider(Editor, LoadedData));
                }
            }

            /// <summary>
            /// Handles three cases by the term: both ends on different days, one end missing, or
            /// both ends on one day. A multi-day term is refused for a dependent anomaly, while an
            /// independent one accepts it and switches to the converter.
            /// </summary>
            protected override LogicResult ChangeDateTimesCore(bool isAllday, TaskTerm dateTimes)
            {
                if (dateTimes.StartsAt != null && dateTimes.EndsAt != null && !EditorHelper.IsSameDay(dateTimes))
                {
                    if (IsIndependent)
                    {
                        Status.IsAllday.Value = isAllday;
                        Status.DateTimes.Value = dateTimes;
                        RaiseProviderChanged(new AnomalyTaskToTaskEditProvider(Editor, LoadedData));
                        return LogicResult.Success();
                    }

                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                // A missing end is accepted in both modes: repeating is disabled and the converter
                // takes over, with the term already written.
                if (dateTimes.StartsAt == null || dateTimes.EndsAt == null)
                {
                    Status.IsAllday.Value = isAllday;
                    Status.DateTimes.Value = dateTimes;
                    Status.Routine.Value = RoutineParameters.Disable;

                    // スケジュール・タスクのプロバイダに差し替え
                    RaiseProviderChanged(new AnomalyTaskToTaskEditProvider(Editor, LoadedData));
                    return LogicResult.Success();
                }

                // 常にこのルートを通るが、DateTiemIsNullが解消された場合にそのままでいいか？という懸念もあるので当面このままで良しとする
                var victim = Status.DateTimes.Value;
                if (victim.StartsAt == null || dateTimes.StartsAt.Value.Date != victim.StartsAt.Value.Date)
                {
                    var hoge = Status.Routine.Value.Clone();
                    hoge.Update(victim.StartsAt?.Date, dateTimes.StartsAt.Value.Date);
                    ChangeRoutineCore(hoge);
                }

                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            /// <summary>
            /// A dependent anomaly may change project; an independent one fails with the
            /// independent-project message.
            /// </summary>
            protected override LogicResult GetCanChangeProjectCore()
            {
                if (!IsIndependent)
                {
                    return LogicResult.Success();
                }

                return LogicResult.Failure(Messages.IndependentCannotChangeProjectAttention);
            }

            /// <summary>
            /// Same split as the project check, with the independent-routine message.
            /// </summary>
            protected override LogicResult GetCanChangeRoutineCore()
            {
                if (!IsIndependent)
                {
                    return LogicResult.Success();
                }

                return LogicResult.Failure(Messages.IndependentCannotChangeRoutineAttention);
            }

            /// <summary>
            /// Independent mode checks only that the project is unchanged and the term is complete
            /// and single-day. Dependent mode requires repeating enabled (failure with no message
            /// otherwise), then a complete single-day term, then the combination rules below.
            /// </summary>
            protected override LogicResult ValidateCore()
            {
                if (IsIndependent)
                {
                    if (LoadedData.Project.Id != Status.Project.Value.Id)
                    {
                        return LogicResult.Failure(Messages.IndependentCannotChangeProjectAttention);
                    }

                    if (Status.DateTimes.Value.StartsAt == null || Status.DateTimes.Value.EndsAt == null)
                    {
                        return LogicResult.Failure(Messages.RoutineUndefinedDateAttention);
                    }

                    if (Status.DateTimes.Value.StartsAt.Value.Date != Status.DateTimes.Value.EndsAt.Value.Date)
                    {
                        return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                    }

                    return LogicResult.Success();
                }

                // 以下、繰り返しとして処理を行う妥当性の検証

                if (!Status.Routine.Value.IsEnabled)
                {
                    // 繰り返しを利用しない
                    return LogicResult.Failure();
                }

                if (Status.DateTimes.Value.StartsAt == null || Status.DateTimes.Value.EndsAt == null)
                {
                    return LogicResult.Failure(Messages.RoutineUndefinedDateAttention);
                }

                if (Status.DateTimes.Value.StartsAt.Value.Date != Status.DateTimes.Value.EndsAt.Value.Date)
                {
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                // 日付を変更し、かつリストを変更していた場合にキャンセル
                // 変更しないなら、日付だけ合致するタイミングが分かりにくいので除外
                // 終了条件の日付が移動前もしくは移動後にまたがっている場合にはキャンセル
                // ※ 通常は UI 上発生しないはずなのでチェックの書き方を緩くしてよい？

                // UI 上の動作としては、どちらが違うなどは表示できないので、
                // とりあえず「変更できない条件」でメッセージを表示する

                // たぶん状態から自動算出させたほうがミスがないだろうので ToDoReminder 側をそのように合わせる

                // 独立している場合
                // 日付を変え、リストを変え、繰り返し終了条件日を加減し
                // 移動後の繰り返しタスク行動が、同じ日に2度以上存在する可能性が出現していてはならない。

                // ------------------- ここから上だけ ToDoService と共通 -----------------------------------


                if (Status.DateTimes.Value.StartsAt.Value.Date != LoadedData.Term.StartsAt.Date &&
                    LoadedData.Project.Id != Status.Project.Value.Id)
                {
                    return LogicResult.Failure(Messages.CannotChangeOnSameTimeAttention);
                }

                // count tallies routine-wide changes that may not be combined: a moved date that
                // lands after the new repeat end, a changed repeat end, and a changed project. Two
                // or more fail. Example: repeat end and project both changed gives 2 and is
                // refused; a moved date inside the repeat range adds nothing, so date moved plus
                // repeat end changed gives 1 and passes.
                var count = 0;
                // さらに、日付を変え、繰り返し終了条件日を加減し
                if (Status.DateTimes.Value.StartsAt.Value.Date != LoadedData.Term.StartsAt.Date)
                {
                    // 現在操作中のタスクの日付が、無効化条件日より大きければカウント;
                    // 時点時間情報が失われていることに注意
                    if (Status.Routine.Value.RepeatEndsOn != null &&
                        Status.DateTimes.Value.StartsAt.Value.Date > Status.Routine.Value.RepeatEndsOn)
                    {
                        count++;
                    }
                }

                if (LoadedData.GetRoutineParameters().RepeatEndsOn != Status.Routine.Value.RepeatEndsOn)
                {
                    count++;
                }

                // さらに、リストを変え、繰り返し終了条件日を加減し
                if (LoadedData.Project.Id != Status.Project.Value.Id)
                {
                    count++;
                }

                if (count > 1)
                {
                    return LogicResult.Failure(Messages.CannotChangeOnSameTimeAttention);
                }


                // ------------------- ここから下だけ ToDoService と共通 -----------------------------------

                return LogicResult.Success();
            }

            /// <summary>
            /// Update returns a routine id; whenever one comes back, the editor reports it as a
            /// TaskFamilyId with RepeatOrder(0), with the save result as the flag, failed saves
            /// included.
            /// </summary>
            protected override LogicResult SaveCore(RoutineApplicableScope scope)
            {
                var r = Update(scope);
                if (r.Data != null)
                {
                    Editor.InvokeIdChanged(
                        r.IsSucceeded, new TaskFamilyId(r.Data.Value, new RepeatOrder(0)));
                }

                return r;
            }

            private LogicResult<ClientRoutineId?> Update(RoutineApplicableScope scope)
            {
                var edited = GetEditedTask();
                return LoadedData.Update(scope, edited);
            }
        }

        /// <summary>
        /// Turns an anomaly occurrence into an ordinary task. It hands back to
        /// AnomalyTaskEditProvider when a dependent anomaly re-enables repeating, or when an
        /// independent one returns to a complete single-day term. Saving calls ConvertToTask with
        /// the chosen scope.
        /// </summary>
        private class AnomalyTaskToTaskEditProvider : ConvertProviderBase<AnomalyTask>
        {
            private static readonly RoutineApplicableScopeOptions _defaultSelectableScopes = RoutineApplicableScopeOptions.Any;

            public override TaskEditProperties AvailableProperties => TaskEditProperties.All;
            /// <summary>
            /// Independent anomalies convert with no scope choice; dependent ones may pick from
            /// Any.
            /// </summary>
            public override RoutineApplicableScopeOptions SelectableScopes =>
                IsIndependent ? RoutineApplicableScopeOptions.NoSelection : _defaultSelectableScopes;

            public bool IsIndependent => LoadedData.IsIndependent;

            public AnomalyTaskToTaskEditProvider(TaskEditor editor, AnomalyTask loadedData) : base(editor, loadedData)
            {
            }

            protected override void ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;

                // 以下、繰り返し行動と関連しているケースの制御

                if (LoadedData.IsIndependent)
                {
                    return;
                }

                if (parameters.IsEnabled)
                {
                    RaiseProviderChanged(new AnomalyTaskEditProvider(Editor, LoadedData));
                }
            }

            /// <summary>
            /// Any term is accepted. For an independent anomaly, a complete single-day term is
            /// written first and then AnomalyTaskEditProvider takes over; every other term is just
            /// written.
            /// </summary>
            protected override LogicResult ChangeDateTimesCore(bool isAllday, TaskTerm dateTimes)
            {
                if (IsIndependent)
                {
                    if (dateTimes.StartsAt != null && dateTimes.EndsAt != null && EditorHelper.IsSameDay(dateTimes))
                    {
                        Status.IsAllday.Value = isAllday;
                        Status.DateTimes.Value = dateTimes;
                        RaiseProviderChanged(new AnomalyTaskEditProvider(Editor, LoadedData));
                        return LogicResult.Success();
                    }
                }

                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            protected override LogicResult GetCanChangeProjectCore()
            {
                if (!IsIndependent)
                {
                    return LogicResult.Success();
                }

                return LogicResult.Failure(Messages.IndependentCannotChangeProjectAttention);
            }

            protected override LogicResult GetCanChangeRoutineCore()
            {
                if (!IsIndependent)
                {
                    return LogicResult.Success();
                }

                return LogicResult.Failure(Messages.IndependentCannotChangeRoutineAttention);
            }

            /// <summary>
            /// Repeating must be off here; an enabled routine fails without a message. An
            /// independent anomaly still may not change project.
            /// </summary>
            protected override LogicResult ValidateCore()
            {
                if (Status.Routine.Value.IsEnabled)
                {
                    return LogicResult.Failure();
                }

                // リストは「独立」ではない場合は変更不可（項目を非表示にしている）
                if (IsIndependent && LoadedData.Project.Id != Status.Project.Value.Id)
                {
                    return LogicResult.Failure(Messages.IndependentCannotChangeProjectAttention);
                }

                return LogicResult.Success();
            }

            /// <summary>
            /// A returned task id is reported whatever the result. On success with a start date,
            /// calendar focus moves to the new task on its start date in the current project.
            /// </summary>
            protected override LogicResult SaveCore(RoutineApplicableScope scope)
            {
                var r = Update(scope);
                if (r.Data != null)
                {
                    Editor.InvokeIdChanged(r.IsSucceeded, new TaskFamilyId(r.Data.Value));
                }

                if (r.IsSucceeded && Status.DateTimes.Value.StartsAt != null)
                {
                    if (r.Data != null)
                    {
                        GarvivikApplication.Current.CalendarItemFocus.FromTaskEditing(
                            r.Data.Value, Status.DateTimes.Value.StartsAt.Value.Date, Status.Project.Value);
                    }
                }


                return r;
            }

            private LogicResult<ClientTaskId?> Update(RoutineApplicableScope scope)
            {
                var edited = GetEditedTask();
                return LoadedData.ConvertToTask(scope, edited);
            }
        }

        /// <summary>
        /// Shared base for providers that turn a loaded item into another kind. IsTaskDirty is
        /// fixed to true, so IsDirty stays true while one of these is active even with no field
        /// edited. Attachments are compared with the loaded item's images.
        /// </summary>
        private abstract class ConvertProviderBase<TData> : ProviderBase
            where TData : ITask
        {
            protected TData LoadedData { get; }
            public sealed override bool IsEdit => true;

            protected sealed override bool IsAttachmentDirty =>
                AttachmentFileEdit.CreateInstance().IsDirty(LoadedData.Images, Status.AttachmentFiles.ToArray());

            protected override bool IsTaskDirty => true;

            protected ConvertProviderBase(TaskEditor editor, TData loadedData) : base(editor)
            {
                LoadedData = loadedData;
            }
        }

        /// <summary>
        /// TaskCreationProvider および RoutineCreationProvider のための、詳細拡張です。
        /// </summary>
        private abstract class CreationProviderBase : ProviderBase
        {
            public sealed override bool IsEdit => false;

            /// <summary>
            /// A new item counts as dirty once it has a non-empty title or any attachment; other
            /// fields are not looked at.
            /// </summary>
            protected sealed override bool IsTaskDirty => !string.IsNullOrEmpty(Status.Title.Value);

            protected sealed override bool IsAttachmentDirty => Status.AttachmentFiles.Any();

            public sealed override TaskEditProperties AvailableProperties => TaskEditProperties.All;

            /// <summary>
            /// New items offer no scope selection.
            /// </summary>
            public sealed override RoutineApplicableScopeOptions SelectableScopes => RoutineApplicableScopeOptions.NoSelection;

            protected CreationProviderBase(TaskEditor editor) : base(editor)
            {
            }

            /// <summary>
            /// Project and routine can always change for new items here;
            /// ProviderBase.GetCanChangeRoutine still applies its term checks before this hook.
            /// </summary>
            protected sealed override LogicResult GetCanChangeProjectCore()
            {
                return LogicResult.Success();
            }

            protected sealed override LogicResult GetCanChangeRoutineCore()
            {
                return LogicResult.Success();
            }
        }

        /// <summary>
        /// AnomalyTaskEditProvider および RoutineTaskEditProvider のための、詳細拡張です。
        /// </summary>
        private abstract class EditProviderBase<TData> : ProviderBase
            where TData : ITask
        {
            /// <summary>
            /// Lets each subclass decide whether routine settings count toward IsTaskDirty; it is
            /// checked last there.
            /// </summary>
            protected abstract bool IsRoutineParametersDirty { get; }

            protected TData LoadedData { get; }

            public sealed override bool IsEdit => true;

            protected sealed override bool IsAttachmentDirty =>
                AttachmentFileEdit.CreateInstance().IsDirty(LoadedData.Images, Status.AttachmentFiles.ToArray());

            /// <summary>
            /// Compares the status with the loaded item field by field and returns at the first
            /// difference. Texts, star and finished flag compare directly; the loaded term and
            /// reminders come from GetTerm and GetReminders, so each item kind supplies its own.
            /// </summary>
            protected sealed override bool IsTaskDirty
            {
                get
                {
                    if (LoadedData.Title != Status.Title.Value)
                    {
                        return true;
                    }

                    if (LoadedData.Location != Status.Location.Value)
                    {
                        return true;
                    }

                    if (LoadedData.Comment != Status.Comment.Value)
                    {
                        return true;
                    }

                    if (LoadedData.IsStarred != Status.IsStarred.Value)
                    {
                        return true;
                    }

                    if (LoadedData.HasFinished != Status.HasFinished.Value)
                    {
                        return true;
                    }

                    var currentTerm = Status.DateTimes.Value;
                    var currentStartsAt = currentTerm.StartsAt;
                    var currentEndsAt = currentTerm.EndsAt;
                    var currentIsAllday = Status.IsAllday.Value;
                    var (isAllday, term) = GetTerm(LoadedData);

                    var (startReminders, endReminders) = GetReminders(LoadedData);

                    // Start and end compare by calendar date, and by exact value only when the
                    // current state is not all-day. Example: loaded 9:00, now 0:00 on the same day
                    // is clean if all-day and dirty if timed.
                    if (term.StartsAt?.Date != currentTerm.StartsAt?.Date ||
                        (!currentIsAllday && term.StartsAt != currentStartsAt))
                    {
                        return true;
                    }

                    if (term.EndsAt?.Date != currentTerm.EndsAt?.Date ||
                        (!currentIsAllday && term.EndsAt != currentEndsAt))
                    {
                        return true;
                    }

                    if (isAllday != currentIsAllday)
                    {
                        return true;
                    }

                    if (LoadedData.Project.Id != Status.Project.Value.Id)
                    {
                        return true;
                    }

                    // Labels compare by id through IsSameSet. Reminders compare only the selected
                    // margins in the status with the loaded lists, so unselected entries do not
                    // matter.
                    if (!LoadedData.GetLabels().Select(x => x.Id).IsSameSet(Status.Labels.Value.Select(x => x.Id)))
                    {
                        return true;
                    }

                    if (!startReminders.IsSameSet(
                        Status.StartReminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes)))
                    {
                        return true;
                    }

                    if (!endReminders.IsSameSet(
                        Status.EndReminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes)))
                    {
                        return true;
                    }

                    if (IsRoutineParametersDirty)
                    {
                        return true;
                    }

                    return false;
                }
            }

            protected EditProviderBase(TaskEditor editor, TData loadedData) : base(editor)
            {
                LoadedData = loadedData;
            }

            /// <summary>
            /// The loaded term and reminder lists come from these hooks because TaskBase exposes
            /// StartsAt and EndsAt while the routine types expose Term.
            /// </summary>
            protected abstract (bool isAllday, TaskTerm dateTimes) GetTerm(TData data);

            protected abstract (IReadOnlyList<MarginMinutes> startReminder, IReadOnlyList<MarginMinutes> endReminder)
                GetReminders(TData data);
        }

        /// <summary>
        /// Holds the rules every provider shares and declares the hooks that vary. Public methods
        /// do the common checks, then call a Core hook; the hooks write Editor._status and may
        /// request a successor through RaiseProviderChanged. IsDirty is true when either the task
        /// fields or the attachments differ.
        /// </summary>
        private abstract class ProviderBase
        {
            /// <summary>
            /// Raised with the successor provider; TaskEditor subscribes to it in WithProvider.
            /// </summary>
            public event Action<ProviderBase> ProviderChangeRequested;
            protected TaskEditor Editor { get; }
            protected TaskEditStatus Status => Editor._status;

            protected abstract bool IsTaskDirty { get; }

            protected abstract bool IsAttachmentDirty { get; }

            public bool IsDirty => IsTaskDirty || IsAttachmentDirty;

            public abstract bool IsEdit { get; }

            public abstract TaskEditProperties AvailableProperties { get; }

            protected ProviderBase(TaskEditor editor)
            {
                Editor = editor;
            }

            /// <summary>
            /// An empty term gets TaskTerm.FromNextHour first, so toggling the flag on an item
            /// without dates also gives it a term. The change then goes through ChangeDateTimes and
            /// its provider rules, and their result is discarded here.
            /// </summary>
            public void ChangeIsAllday(bool isAllday)
            {
                var term = Status.DateTimes.Value;
                if (term.IsEmpty)
                {
                    term = TaskTerm.FromNextHour();
                }

                ChangeDateTimes(isAllday, term);
            }

            [NotNull]
            public LogicResult ChangeDateTimes(bool isAllday, TaskTerm term)
            {
                // An empty term is forced to all-day before the provider sees it, whatever the
                // caller passed.
                if (term.IsEmpty)
                {
                    isAllday = true;
                }

                return ChangeDateTimesCore(isAllday, term);
            }

            public LogicResult GetCanChangeProject()
            {
                return GetCanChangeProjectCore();
            }

            /// <summary>
            /// リストを変更します。
            /// </summary>
            public LogicResult ChangeProject(ClientProjectId projectId)
            {
                // The check is repeated here, so a refused change returns its message and leaves
                // the project untouched.
                var isSucceeded = GetCanChangeProject();
                if (!isSucceeded.IsSucceeded)
                {
                    return isSucceeded;
                }

                Status.UpdateProject(projectId);
                return LogicResult.Success();
            }

            /// <summary>
            /// ラベルを変更します。
            /// </summary>
            public void ChangeLabels(IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId> labelDefinitionIds)
            {
                Status.UpdateLabels(labelDefinitionIds);
            }

            /// <summary>
            /// 終日の場合は EndReminder、終日でなくかつ開始時刻が存在する場合（終日だが繰り返し行動しているのかもしれない）は双方。
            /// </summary>
            public LogicResult ChangeStartReminders(ImmutableSortedSet<ReminderSelection> reminderSelections)
            {
                // A term with no dates fails with the reminder-date message. A term whose editor
                // type lacks the StartReminder flag fails without a message. Only after both
                // checks are the selections stored.
                var r = GetReminderEditorType();
                // timeがnullでもendTimeの時間判定などは出来る。ただ、現在の実装では使わないためここで止めておく
                if (r.IsSucceeded == false)
                {
                    return LogicResult.Failure(r.Message);
                }

                if (!r.Data.HasFlag(ReminderEditorType.StartReminder))
                {
                    return LogicResult.Failure();
                }

                Status.UpdateStartReminders(reminderSelections);
                return LogicResult.Success();
            }

            /// <summary>
            /// 終日ではなく、かつ開始時刻が存在する場合は StartReminder、それ以外は双方。
            /// </summary>
            public LogicResult ChangeEndReminders(ImmutableSortedSet<ReminderSelection> reminderSelections)
            {
                // Same gates as ChangeStartReminders, testing the EndReminder flag instead.
                var r = GetReminderEditorType();
                // timeがnullでもendTimeの時間判定などは出来る。ただ、現在の実装では使わないためここで止めておく
                if (r.IsSucceeded == false)
                {
                    return LogicResult.Failure(r.Message);
                }

                if (!r.Data.HasFlag(ReminderEditorType.EndReminder))
                {
                    return LogicResult.Failure();
                }

                Status.UpdateEndReminders(reminderSelections);
                return LogicResult.Success();
            }


            /// <summary>
            /// Decides from the term which reminder lists apply. Both ends null fails with None;
            /// with one end only, that end's list alone. With both ends, isSameDay compares dates
            /// when all-day and exact instants otherwise. A same-day term uses one list (start from
            /// the calendar, end elsewhere) unless the other list already holds entries, which
            /// gives Both. Example: timed 10:00–10:00 from the calendar with empty end reminders
            /// gives StartReminder; 10:00–11:00 gives Both.
            /// </summary>
            public LogicResult<ReminderEditorType> GetReminderEditorType()
            {
                var startTime = Status.DateTimes.Value.StartsAt;
                var endTime = Status.DateTimes.Value.EndsAt;
                const ReminderEditorType None = ReminderEditorType.None;
                if (startTime == null && endTime == null)
                {
                    return LogicResult.Failure(Messages.ReminderUndefinedDateAttention, None);
                }

                if (startTime == null)
                {
                    return LogicResult.Success(ReminderEditorType.EndReminder);
                }

                if (endTime == null)
                {
                    return LogicResult.Success(ReminderEditorType.StartReminder);
                }

                var isSameDay = Status.IsAllday.Value ? startTime.Value.Date == endTime.Value.Date : startTime == endTime;

                if (Editor.FromCalendar)
                {
                    if (isSameDay && !Status.EndReminders.Value.Any())
                    {
                        return LogicResult.Success(ReminderEditorType.StartReminder);
                    }
                    else
                    {
                        return LogicResult.Success(ReminderEditorType.Both);
                    }
                }
                else
                {
                    if (isSameDay && !Status.StartReminders.Value.Any())
                    {
                        return LogicResult.Success(ReminderEditorType.EndReminder);
                    }
                    else
                    {
                        return LogicResult.Success(ReminderEditorType.Both);
                    }
                }
            }

            /// <summary>
            /// Common term checks before the provider's own rule. An empty or multi-day term is
            /// refused, and as a side effect repeating is disabled through ChangeRoutineCore, which
            /// on a routine provider swaps to its non-repeating successor. A one-sided term passes
            /// on to GetCanChangeRoutineCore.
            /// </summary>
            public LogicResult GetCanChangeRoutine()
            {
                if (Status.DateTimes.Value.StartsAt == null && Status.DateTimes.Value.EndsAt == null)
                {
                    ChangeRoutineCore(RoutineParameters.Disable);
                    return LogicResult.Failure(Messages.RoutineUndefinedDateAttention);
                }

                if (Status.DateTimes.Value.StartsAt != null && Status.DateTimes.Value.EndsAt != null)
                {
                    if (Status.DateTimes.Value.StartsAt.Value.Date != Status.DateTimes.Value.EndsAt.Value.Date)
                    {
                        ChangeRoutineCore(RoutineParameters.Disable);
                        return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                    }
                }

                return GetCanChangeRoutineCore();
            }

            [NotNull]
            public LogicResult ChangeRoutine(RoutineParameters parameters)
            {
                var canChange = GetCanChangeRoutine();
                if (!canChange.IsSucceeded)
                {
                    return canChange;
                }

                // When the parameters really change, the term is first completed from its other
                // end through the current provider (start null, end 18:00 becomes 18:00–18:00).
                // After ChangeRoutineCore the term then has both ends, which routine validation
                // requires.
                if (!parameters.IsSameParameters(Status.Routine.Value))
                {
                    var currentDateTimes = Status.DateTimes.Value;
                    var currentIsAllday = Status.IsAllday.Value;
                    ChangeDateTimes(currentIsAllday, new TaskTerm(
                        currentDateTimes.StartsAt ?? currentDateTimes.EndsAt,
                        currentDateTimes.EndsAt ?? currentDateTimes.StartsAt));
                }

                ChangeRoutineCore(parameters);
                return LogicResult.Success();
            }

            public LogicResult Validate()
            {
                // The general task rules run first with the editor's display texts; ValidateCore
                // runs only if they pass.
                var validation = GeneralValidator.ValidateTask(Status, Editor._displayTexts);
                if (!validation.IsSucceeded)
                {
                    return validation;
                }

                return ValidateCore();
            }

            [NotNull]
            public LogicResult Save(RoutineApplicableScope scope)
            {
                // Analytics are recorded only after a successful save. A new item reports title
                // length, whether an end is set, whether a location is set, comment length,
                // whether repeating is on and the attachment count, all read from the editor after
                // the save. An edit reports TaskUpdated with no details.
                var r = SaveCore(scope);
                if (r.IsSucceeded)
                {
                    IAnalyticsTrackEvent trackEvent;
                    if (!IsEdit)
                    {
                        trackEvent = new TaskCreated(
                            Editor.Title.Value.Length,
                            Editor.DateTimes.Value.EndsAt != null,
                            !string.IsNullOrEmpty(Editor.Location.Value),
                            Editor.Comment.Value.Length,
                            Editor.Routine.Value.IsEnabled,
                            Editor.AttachmentFiles.Count);
                    }
                    else
                    {
                        trackEvent = new TaskUpdated();
                    }

                    GarvivikApplication.Current.AnalyticsTracker.TrackEvent(trackEvent);
                }

                return r;
            }

            /// <summary>
            /// 他のタスク編集状態を指摘して、関連しうる情報を引き受けます。
            /// </summary>
            public void Refer(ICalendarItemCreationStatus status)
            {
                // Copies reminders through Status.Refer, then the texts, and replaces the
                // attachment list with the other status's files instead of merging.
                Status.Refer(status.ScheduleReminders, status.AlldayReminders);
                Status.Title.Value = status.Title;
                Status.Location.Value = status.Location;
                Status.Comment.Value = status.Comment;
                Status.AttachmentFiles.Clear();
                Status.AttachmentFiles.AddRange(status.AttachmentFiles);
            }

            /// <summary>
            /// Does nothing when no one is subscribed. Callers write the status before raising, so
            /// the successor starts from the updated values.
            /// </summary>
            protected void RaiseProviderChanged(ProviderBase provider)
            {
                ProviderChangeRequested?.Invoke(provider);
            }

            /// <summary>
            /// Builds the EditedTask passed to the save calls from the shared status.
            /// </summary>
            protected EditedTask GetEditedTask()
            {
                return EditedTask.FromEditor(Editor._status);
            }

            protected abstract void ChangeRoutineCore(RoutineParameters parameters);

            protected abstract LogicResult ChangeDateTimesCore(bool isAllday, TaskTerm dateTimes);

            protected abstract LogicResult GetCanChangeProjectCore();

            protected abstract LogicResult GetCanChangeRoutineCore();

            protected abstract LogicResult ValidateCore();

            [NotNull]
            protected abstract LogicResult SaveCore(RoutineApplicableScope scope);

            [NotNull]
            public abstract RoutineApplicableScopeOptions SelectableScopes { get; }
        }

        /// <summary>
        /// Creates a new routine. Turning repeating off, or setting a one-sided term, hands over to
        /// TaskCreationProvider; multi-day terms are refused. Saving goes through
        /// RoutineTask.Create.
        /// </summary>
        private class RoutineCreationProvider : CreationProviderBase
        {
            public RoutineCreationProvider(TaskEditor editor) : base(editor)
            {
            }

            protected override void ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;

                if (!parameters.IsEnabled)
                {
                    RaiseProviderChanged(new TaskCreationProvider(Editor));
                }
            }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, TaskTerm dateTimes)
            {
                // A multi-day term fails without writing anything, so the caller keeps the old
                // term and can react to the failure.
                if (dateTimes.StartsAt != null && dateTimes.EndsAt != null && !EditorHelper.IsSameDay(dateTimes))
                {
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                if (dateTimes.StartsAt == null || dateTimes.EndsAt == null)
                {
                    Status.IsAllday.Value = isAllday;
                    Status.DateTimes.Value = dateTimes;
                    Status.Routine.Value = RoutineParameters.Disable;

                    // スケジュール・タスクのプロバイダに差し替え
                    RaiseProviderChanged(new TaskCreationProvider(Editor));
                    return LogicResult.Success();
                }

                // 常にこのルートを通るが、DateTiemIsNullが解消された場合にそのままでいいか？という懸念もあるので当面このままで良しとする
                var victim = Status.DateTimes.Value;
                if (victim.StartsAt == null || dateTimes.StartsAt.Value.Date != victim.StartsAt.Value.Date)
                {
                    var hoge = Status.Routine.Value.Clone();
                    hoge.Update(victim.StartsAt?.Date, dateTimes.StartsAt.Value.Date);
                    ChangeRoutineCore(hoge);
                }

                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            /// <summary>
            /// Requires repeating on, then a complete single-day term; the first failure carries no
            /// message, the others do.
            /// </summary>
            protected override LogicResult ValidateCore()
            {
                // 繰り返しを利用する場合
                if (!Status.Routine.Value.IsEnabled)
                {
                    // 繰り返しを利用しない
                    return LogicResult.Failure();
                }

                if (Status.DateTimes.Value.StartsAt == null || Status.DateTimes.Value.EndsAt == null)
                {
                    return LogicResult.Failure(Messages.RoutineUndefinedDateAttention);
                }

                if (Status.DateTimes.Value.StartsAt.Value.Date != Status.DateTimes.Value.EndsAt.Value.Date)
                {
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                return LogicResult.Success();
            }

            /// <summary>
            /// Calendar focus moves only when creation succeeded, returned an id and the item has a
            /// start date.
            /// </summary>
            protected override LogicResult SaveCore(RoutineApplicableScope scope)
            {
                var edited = GetEditedTask();

                var r = RoutineTask.Create(edited);
                if (r.IsSucceeded)
                {
                    if (r.Data != null)
                    {
                        if (edited.StartsAt != null)
                        {
                            GarvivikApplication.Current.CalendarItemFocus.FromTaskCreation(
                                r.Data.Value, edited.StartsAt.Value.Date, Status.Project.Value);
                        }
                    }
                }

                return r;
            }
        }

        /// <summary>
        /// Edits one occurrence of a routine without an anomaly record. It offers scope choices
        /// like AnomalyTaskEditProvider but has no independent mode, so project and routine can
        /// always change. Turning repeating off or setting a one-sided term swaps to
        /// RoutineTaskToTaskEditProvider.
        /// </summary>
        private class RoutineTaskEditProvider : EditProviderBase<RoutineTaskItem>
        {
            private static readonly RoutineApplicableScopeOptions _defaultSelectableScopes =
                RoutineApplicableScopeOptions.Any;

            private static readonly RoutineApplicableScopeOptions _dateModifiedBeforeOrInRepeatSelectableScopes =
                new RoutineApplicableScopeOptions(
                    RoutineApplicableScope.Only, RoutineApplicableScope.After);

            private static readonly RoutineApplicableScopeOptions _repeatEndsOnModifiedSelectableScopes =
                new RoutineApplicableScopeOptions(
                    RoutineApplicableScope.After);

            private static readonly RoutineApplicableScopeOptions _projectModifiedSelectableScopes =
                new RoutineApplicableScopeOptions(
                    RoutineApplicableScope.All);

            public override TaskEditProperties AvailableProperties => TaskEditProperties.All;

            /// <summary>
            /// Same order as the anomaly version without the independent check. Example: changing
            /// project and repeat end together returns All alone, because project is tested first.
            /// </summary>
            public override RoutineApplicableScopeOptions SelectableScopes
            {
                get
                {
                    var term = Status.DateTimes.Value;
                    if (term.StartsAt == null)
                    {
                        return RoutineApplicableScopeOptions.NoSelection; // 理論上発生しないパターン
                    }

                    if (LoadedData.Project.Id != Status.Project.Value.Id)
                    {
                        return _projectModifiedSelectableScopes;
                    }

                    term = Status.DateTimes.Value;
                    var startsAt = term.StartsAt.Value;

                    if (LoadedData.GetRoutineParameters().RepeatEndsOn != Status.Routine.Value.RepeatEndsOn)
                    {
                        return _repeatEndsOnModifiedSelectableScopes;
                    }

                    if (LoadedData.Term.StartsAt.Date != startsAt.Date)
                    {
                        if (Status.Routine.Value.RepeatEndsOn != null &&
                            startsAt.Date > Status.Routine.Value.RepeatEndsOn)
                        {
                            return RoutineApplicableScopeOptions.NoSelection;
                        }

                        return _dateModifiedBeforeOrInRepeatSelectableScopes;
                    }

                    return _defaultSelectableScopes;
                }
            }

            /// <summary>
            /// Any difference between the loaded routine's parameters and the status counts as
            /// dirty.
            /// </summary>
            protected override bool IsRoutineParametersDirty =>
                !LoadedData.GetRoutineParameters().IsSameParameters(Status.Routine.Value);

            public RoutineTaskEditProvider(TaskEditor editor, RoutineTaskItem loadedData) : base(editor, loadedData)
            {
            }

            protected override (bool isAllday, TaskTerm dateTimes) GetTerm(RoutineTaskItem data)
                => (data.IsAllday, new TaskTerm(data.Term.StartsAt, data.Term.EndsAt));

            protected override (IReadOnlyList<MarginMinutes> startReminder, IReadOnlyList<MarginMinutes> endReminder)
                GetReminders(RoutineTaskItem data)
                => (data.StartReminders, data.EndReminders);

            /// <summary>
            /// Parameters are stored before the swap; a disabled routine hands over to the
            /// converter.
            /// </summary>
            protected override void ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;

                if (!parameters.IsEnabled)
                {
                    RaiseProviderChanged(new RoutineTaskToTaskEditProvider(Editor, LoadedData));
                }
            }

            /// <summary>
            /// Same term rules as the other routine providers: multi-day refused, one-sided hands
            /// over to the converter, a moved start date is passed to the routine through Update
            /// before the term is written.
            /// </summary>
            protected override LogicResult ChangeDateTimesCore(bool isAllday, TaskTerm dateTimes)
            {
                if (dateTimes.StartsAt != null && dateTimes.EndsAt != null && !EditorHelper.IsSameDay(dateTimes))
                {
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                if (dateTimes.StartsAt == null || dateTimes.EndsAt == null)
                {
                    Status.IsAllday.Value = isAllday;
                    Status.DateTimes.Value = dateTimes;
                    Status.Routine.Value = RoutineParameters.Disable;

                    // スケジュール・タスクのプロバイダに差し替え
                    RaiseProviderChanged(new RoutineTaskToTaskEditProvider(Editor, LoadedData));
                    return LogicResult.Success();
                }

                // 常にこのルートを通るが、DateTiemIsNullが解消された場合にそのままでいいか？という懸念もあるので当面このままで良しとする
                var victim = Status.DateTimes.Value;
                if (victim.StartsAt == null || dateTimes.StartsAt.Value.Date != victim.StartsAt.Value.Date)
                {
                    var hoge = Status.Routine.Value.Clone();
                    hoge.Update(victim.StartsAt?.Date, dateTimes.StartsAt.Value.Date);
                    ChangeRoutineCore(hoge);
                }

                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            protected override LogicResult GetCanChangeProjectCore()
            {
                return LogicResult.Success();
            }

            protected override LogicResult GetCanChangeRoutineCore()
            {
                return LogicResult.Success();
            }

            /// <summary>
            /// Same checks as the dependent anomaly path: repeating on, complete single-day term,
            /// no date move together with a project change, and at most one of: date moved past the
            /// new repeat end, repeat end changed, project changed.
            /// </summary>
            protected override LogicResult ValidateCore()
            {
                // 繰り返しを利用する場合
                if (!Status.Routine.Value.IsEnabled)
                {
                    // 繰り返しを利用しない
                    return LogicResult.Failure();
                }

                // 繰り返しとして処理を行う妥当性の検証

                if (Status.DateTimes.Value.StartsAt == null || Status.DateTimes.Value.EndsAt == null)
                {
                    return LogicResult.Failure(Messages.RoutineUndefinedDateAttention);
                }

                // 繰り返し設定変更中に、日付が2日にまたがったスケジュールを設定しようとする
                if (Status.DateTimes.Value.StartsAt.Value.Date != Status.DateTimes.Value.EndsAt.Value.Date)
                {
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                // 日付を変更し、かつリストを変更していた場合にキャンセル
                // 変更しないなら、日付だけ合致するタイミングが分かりにくいので除外
                // 終了条件の日付が移動前もしくは移動後にまたがっている場合にはキャンセル
                // ※ 通常は UI 上発生しないはずなのでチェックの書き方を緩くしてよい？

                // UI 上の動作としては、どちらが違うなどは表示できないので、
                // とりあえず「変更できない条件」でメッセージを表示する

                // たぶん状態から自動算出させたほうがミスがないだろうので ToDoReminder 側をそのように合わせる

                // 独立している場合
                // 日付を変え、リストを変え、繰り返し終了条件日を加減し
                // 移動後の繰り返しタスク行動が、同じ日に2度以上存在する可能性が出現していてはならない。

                // ------------------- ここから上だけ ToDoService と共通 -----------------------------------


                if (Status.DateTimes.Value.StartsAt.Value.Date != LoadedData.Term.StartsAt.Date &&
                    LoadedData.Project.Id != Status.Project.Value.Id)
                {
                    return LogicResult.Failure(Messages.CannotChangeOnSameTimeAttention);
                }

                var count = 0;
                // さらに、日付を変え、繰り返し終了条件日を加減し
                if (Status.DateTimes.Value.StartsAt.Value.Date != LoadedData.Term.StartsAt.Date)
                {
                    // 現在操作中のタスクの日付が、無効化条件日より大きければカウント;
                    // 時点時間情報が失われていることに注意
                    if (Status.Routine.Value.RepeatEndsOn != null &&
                        Status.DateTimes.Value.StartsAt.Value.Date > Status.Routine.Value.RepeatEndsOn)
                    {
                        count++;
                    }
                }

                if (LoadedData.GetRoutineParameters().RepeatEndsOn != Status.Routine.Value.RepeatEndsOn)
                {
                    count++;
                }

                // さらに、リストを変え、繰り返し終了条件日を加減し
                if (LoadedData.Project.Id != Status.Project.Value.Id)
                {
                    count++;
                }

                if (count > 1)
                {
                    return LogicResult.Failure(Messages.CannotChangeOnSameTimeAttention);
                }


                // ------------------- ここから下だけ ToDoService と共通 -----------------------------------

                return LogicResult.Success();
            }

            /// <summary>
            /// The id is reported only when the save returns something other than this same
            /// routine, either a non-routine family id or a different routine id; a save that keeps
            /// the routine raises nothing.
            /// </summary>
            protected override LogicResult SaveCore(RoutineApplicableScope scope)
            {
                var r = Update(scope);
                if (r.Data.Type != TaskFamilyType.Routine || LoadedData.RoutineId != r.Data.Value.Cast(ClientObjectId.Routine))
                {
                    Editor.InvokeIdChanged(
                        r.IsSucceeded, r.Data);
                }

                return r;
            }

            private LogicResult<TaskFamilyId> Update(RoutineApplicableScope scope)
            {
                var edited = GetEditedTask();
                return LoadedData.Update(scope, edited);
            }
        }

        /// <summary>
        /// Turns a routine occurrence into an ordinary task. Any term is accepted and any scope may
        /// be chosen; re-enabling repeating returns to RoutineTaskEditProvider. Saving calls
        /// ConvertToTask, reports the task id and moves calendar focus on success.
        /// </summary>
        private class RoutineTaskToTaskEditProvider : ConvertProviderBase<RoutineTaskItem>
        {
            public override TaskEditProperties AvailableProperties =>
                TaskEditProperties.All;

            public override RoutineApplicableScopeOptions SelectableScopes =>
                RoutineApplicableScopeOptions.Any;

            public RoutineTaskToTaskEditProvider(TaskEditor editor, RoutineTaskItem loadedData) : base(editor, loadedData) { }

            protected override void ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;

                if (parameters.IsEnabled)
                {
                    RaiseProviderChanged(new RoutineTaskEditProvider(Editor, LoadedData));
                }
            }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, TaskTerm dateTimes)
            {
                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            protected override LogicResult GetCanChangeProjectCore()
            {
                return LogicResult.Success();
            }

            protected override LogicResult GetCanChangeRoutineCore()
            {
                return LogicResult.Success();
            }

            /// <summary>
            /// Succeeds only while repeating is off.
            /// </summary>
            protected override LogicResult ValidateCore()
            {
                // 繰り返しを利用する場合
                if (Status.Routine.Value.IsEnabled)
                {
                    // 繰り返しを利用しない
                    return LogicResult.Failure();
                }

                return LogicResult.Success();
            }

            protected override LogicResult SaveCore(RoutineApplicableScope scope)
            {
                var r = Update(scope);
                if (r.Data != null)
                {
                    Editor.InvokeIdChanged(r.IsSucceeded, new TaskFamilyId(r.Data.Value));
                }

                if (r.IsSucceeded && Status.DateTimes.Value.StartsAt != null)
                {
                    if (r.Data != null)
                    {
                        GarvivikApplication.Current.CalendarItemFocus
                            .FromTaskEditing(r.Data.Value, Status.DateTimes.Value.StartsAt.Value.Date, Status.Project.Value);
                    }
                }

                return r;
            }

            private LogicResult<ClientTaskId?> Update(RoutineApplicableScope scope)
            {
                var edited = GetEditedTask();
                return LoadedData.ConvertToTask(scope, edited);
            }
        }

        /// <summary>
        /// Creates an ordinary task: any term is accepted and there is no extra validation.
        /// Enabling repeating swaps to RoutineCreationProvider. Saving uses TaskBase.Create and
        /// moves calendar focus to the new task's start date when it has one.
        /// </summary>
        private class TaskCreationProvider : CreationProviderBase
        {
            public TaskCreationProvider(TaskEditor editor) : base(editor)
            {
            }

            protected override void ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;

                if (parameters.IsEnabled)
                {
                    RaiseProviderChanged(new RoutineCreationProvider(Editor));
                }
            }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, TaskTerm dateTimes)
            {
                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            protected override LogicResult ValidateCore()
            {
                return LogicResult.Success();
            }

            protected override LogicResult SaveCore(RoutineApplicableScope scope)
            {
                var edited = GetEditedTask();

                var r = TaskBase.Create(edited);
                if (r.IsSucceeded)
                {
                    if (r.Data != null)
                    {
                        if (edited.StartsAt != null)
                        {
                            GarvivikApplication.Current.CalendarItemFocus.FromTaskCreation(
                                r.Data.Value, edited.StartsAt.Value.Date, Status.Project.Value);
                        }
                    }
                }

                return r;
            }
        }

        /// <summary>
        /// Edits an existing ordinary task; routine settings do not make it dirty. Enabling
        /// repeating swaps to TaskToRoutineTaskEditProvider, guarded by GetCanChangeRoutineCore.
        /// </summary>
        private class TaskEditProvider : EditProviderBase<TaskBase>
        {
            protected override bool IsRoutineParametersDirty => false;

            /// <summary>
            /// サブタスクの場合は、編集内容が制限されます。
            /// </summary>
            public override TaskEditProperties AvailableProperties => IsSubtask
                ? TaskEditProperties.Date | TaskEditProperties.Label | TaskEditProperties.Reminder
                : TaskEditProperties.All;

            public override RoutineApplicableScopeOptions SelectableScopes => RoutineApplicableScopeOptions.NoSelection;

            /// <summary>
            /// A task with a parent counts as a subtask: it may edit only date, label and
            /// reminders, and cannot repeat.
            /// </summary>
            private bool IsSubtask => LoadedData.GetParentTask() != null;

            private bool HasSubtask => LoadedData.GetHasSubtask();

            public TaskEditProvider(TaskEditor editor, TaskBase loadedData) : base(editor, loadedData)
            {
            }

            protected override (bool isAllday, TaskTerm dateTimes) GetTerm(TaskBase data)
                => (data.IsAllday, new TaskTerm(data.StartsAt, data.EndsAt));

            protected override (IReadOnlyList<MarginMinutes> startReminder, IReadOnlyList<MarginMinutes> endReminder)
                GetReminders(TaskBase data)
                => (data.StartReminders, data.EndReminders);

            protected override void ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;

                if (parameters.IsEnabled)
                {
                    RaiseProviderChanged(new TaskToRoutineTaskEditProvider(Editor, LoadedData));
                }
            }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, TaskTerm dateTimes)
            {
                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            protected override LogicResult GetCanChangeProjectCore()
            {
                return LogicResult.Success();
            }

            /// <summary>
            /// Repeating is refused for subtasks (no message), for tasks that have subtasks, and
            /// for tasks that are a multi-schedule parent or child.
            /// </summary>
            protected override LogicResult GetCanChangeRoutineCore()
            {
                if (IsSubtask)
                {
                    return LogicResult.Failure();
                }

                if (HasSubtask)
                {
                    return LogicResult.Failure(Messages.RoutineHasSubtaskAttention);
                }

                if (LoadedData.IsMultiScheduleParent || LoadedData.IsMultiScheduleChild)
                {
                    return LogicResult.Failure(Messages.RoutineNotSupportedDueToLegacyLimitationAttention);
                }

                return LogicResult.Success();
            }

            /// <summary>
            /// Repeating must be off; an enabled routine fails without a message.
            /// </summary>
            protected override LogicResult ValidateCore()
            {
                // 繰り返しを利用する場合
                if (Status.Routine.Value.IsEnabled)
                {
                    // 繰り返しを利用しない
                    return LogicResult.Failure();
                }

                return LogicResult.Success();
            }

            /// <summary>
            /// Focus after a successful update uses LoadedData.Id and the edited start date.
            /// </summary>
            protected override LogicResult SaveCore(RoutineApplicableScope scope)
            {
                var edited = GetEditedTask();
                var r = LoadedData.Update(edited);
                if (r.IsSucceeded)
                {
                    if (edited.StartsAt != null)
                    {
                        GarvivikApplication.Current.CalendarItemFocus.FromTaskEditing(
                            LoadedData.Id, edited.StartsAt.Value.Date, Status.Project.Value);
                    }
                }

                return r;
            }
        }

        /// <summary>
        /// Converts an existing task into a routine. Its term rules match the other routine
        /// providers; turning repeating off or setting a one-sided term returns to
        /// TaskEditProvider. Validation checks subtasks again, and saving reports the new routine
        /// id with RepeatOrder(0).
        /// </summary>
        private class TaskToRoutineTaskEditProvider : ConvertProviderBase<TaskBase>
        {
            private bool IsSubtask => LoadedData.GetParentTask() != null;

            private bool HasSubtask => LoadedData.GetHasSubtask();

            public override TaskEditProperties AvailableProperties => IsSubtask
                ? TaskEditProperties.Date | TaskEditProperties.Label | TaskEditProperties.Reminder
                : TaskEditProperties.All;

            public override RoutineApplicableScopeOptions SelectableScopes => RoutineApplicableScopeOptions.NoSelection;

            public TaskToRoutineTaskEditProvider(TaskEditor editor, TaskBase loadedData) : base(editor, loadedData)
            {
            }

            protected override void ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;

                if (!parameters.IsEnabled)
                {
                    RaiseProviderChanged(new TaskEditProvider(Editor, LoadedData));
                }
            }

            /// <summary>
            /// Multi-day refused, one-sided hands back to TaskEditProvider with repeating disabled,
            /// and a moved start date goes to the routine through Update before the term is
            /// written.
            /// </summary>
            protected override LogicResult ChangeDateTimesCore(bool isAllday, TaskTerm dateTimes)
            {
                if (dateTimes.StartsAt != null && dateTimes.EndsAt != null && !EditorHelper.IsSameDay(dateTimes))
                {
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                if (dateTimes.StartsAt == null || dateTimes.EndsAt == null)
                {
                    Status.IsAllday.Value = isAllday;
                    Status.DateTimes.Value = dateTimes;
                    Status.Routine.Value = RoutineParameters.Disable;

                    // スケジュール・タスクのプロバイダに差し替え
                    RaiseProviderChanged(new TaskEditProvider(Editor, LoadedData));
                    return LogicResult.Success();
                }

                // 常にこのルートを通るが、DateTiemIsNullが解消された場合にそのままでいいか？という懸念もあるので当面このままで良しとする
                var victim = Status.DateTimes.Value;
                if (victim.StartsAt == null || dateTimes.StartsAt.Value.Date != victim.StartsAt.Value.Date)
                {
                    var hoge = Status.Routine.Value.Clone();
                    hoge.Update(victim.StartsAt?.Date, dateTimes.StartsAt.Value.Date);
                    ChangeRoutineCore(hoge);
                }

                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            protected override LogicResult GetCanChangeProjectCore()
            {
                return LogicResult.Success();
            }

            protected override LogicResult GetCanChangeRoutineCore()
            {
                if (IsSubtask)
                {
                    return LogicResult.Failure();
                }

                if (HasSubtask)
                {
                    return LogicResult.Failure(Messages.RoutineHasSubtaskAttention);
                }

                return LogicResult.Success();
            }

            protected override LogicResult ValidateCore()
            {
                // 繰り返しを利用する場合
                if (!Status.Routine.Value.IsEnabled)
                {
                    // 繰り返しを利用しない
                    return LogicResult.Failure();
                }

                if (HasSubtask)
                {
                    return LogicResult.Failure(Messages.RoutineHasSubtaskAttention);
                }

                if (Status.DateTimes.Value.StartsAt == null || Status.DateTimes.Value.EndsAt == null)
                {
                    return LogicResult.Failure(Messages.RoutineUndefinedDateAttention);
                }

                if (Status.DateTimes.Value.StartsAt.Value.Date != Status.DateTimes.Value.EndsAt.Value.Date)
                {
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                return LogicResult.Success();
            }

            protected override LogicResult SaveCore(RoutineApplicableScope scope)
            {
                var r = Update();
                if (r.Data != null)
                {
                    Editor.InvokeIdChanged(r.IsSucceeded, new TaskFamilyId(r.Data.Value, new RepeatOrder(0)));
                }

                return r;
            }

            private LogicResult<ClientRoutineId?> Update()
            {
                var edited = GetEditedTask();
                return LoadedData.ConvertToRoutine(edited);
            }
        }

        /// <summary>
        /// Editing and copying also need AttachmentFileFactory, which is passed to TaskEditStatus
        /// together with the loaded item; creation needs only IParameters.
        /// </summary>
        public interface IEditingParameters : ICreationParameters, IParameters
        {
            Func<AttachmentFileListItem, IAttachmentFile> AttachmentFileFactory { get; }
        }

        /// <summary>
        /// CallFromCalendar becomes TaskEditor.FromCalendar, which steers GetReminderEditorType;
        /// DisplayTexts is passed to GeneralValidator in Validate.
        /// </summary>
        public interface IParameters
        {
            bool CallFromCalendar { get; }
            TaskDisplayTexts DisplayTexts { get; }
        }

        /// <summary>
        /// Parameters for creating a new task.
        /// </summary>
        public interface ICreationParameters : IParameters
        {
        }

        /// <summary>
        /// Parameters for copying an existing task into a new one.
        /// </summary>
        public interface ICopyingParameters : IEditingParameters
        {
        }

        /// <summary>
        /// Texts returned with failing LogicResult values by the providers; each name states the
        /// condition it reports.
        /// </summary>
        private static class Messages
        {
            public static string CannotChangeOnSameTimeAttention => "同時に編集できない条件となっています。編集項目を減らしてお試しください。";

            public static string ReminderUndefinedDateAttention => "日時を設定すると通知を設定できます。";

            public static string RoutineUndefinedDateAttention => "日付を設定すると繰り返しを設定できます。";

            public static string RoutineDifferentDateAttention => "日付をまたぐ行動を繰り返すことはできません。";
            public static string RoutineHasSubtaskAttention => "サブタスクがあるため、このタスクを繰り返すことができません。";

            public static string IndependentCannotChangeProjectAttention =>
                "リストの変更は、過去に編集したことのない繰り返しタスクから編集できます。";

            public static string IndependentCannotChangeRoutineAttention =>
                "繰り返しの変更は、過去に編集したことのない繰り返し行動から編集できます。";

            public static string RoutineNotSupportedDueToLegacyLimitationAttention =>
                "古いバージョンで作成されたタスクのため、繰り返しを設定することができません。";
        }
    }
}
