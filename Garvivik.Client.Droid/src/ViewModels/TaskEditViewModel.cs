/*
 * Drives a task editing screen on Android. One of thirteen serializable parameter cases builds a
 * TaskEditor, and this view model exposes that editor's reactive properties and change operations
 * to the view. To survive screen transitions, the parameters are packed with MessagePack into
 * SerializableData along with an IntermediateData snapshot of the editor. PrepareCoreAsync later
 * rebuilds the editor from the parameters and replays the snapshot onto it. InitializeAsync and
 * CopyStatusAsync share a one-permit semaphore around _preloadedData, a snapshot that
 * CopyStatusAsync leaves for the next InitializeAsync to apply. Most editing members forward to
 * the editor, so they assume the editor has already been prepared.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Data;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// タスクの編集画面の ViewModel です。
    /// </summary>
    public partial class TaskEditViewModel : MessagePackViewModelBase<TaskEditViewModel.SerializableData>, ICalendarItemCreationTargetViewModel
    {
        /// <summary>
        /// iOS/Android 間での遷移時にやりとりするためのデータです。
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            /// <summary>エディタのパラメータを取得または設定します。</summary>
            [Key(0)]
            public IEditorParameters EditorParameters { get; set; }

            /// <summary>編集状態を保存/復元するためのデータを取得または設定します。</summary>
            [Key(1)]
            public IntermediateData IntermediateData { get; set; }

            /// <summary>入力にフォーカスを当てる操作を取得または設定します。</summary>
            [Key(2)]
            public CalendarItemCreationFocusOperation FocusOperation { get; set; }
        }

        /// <summary>
        /// 編集中のタスクの状態を保存/復元する際に使う <see cref="TaskEditor"/> の中間データです。
        /// </summary>
        [MessagePackObject]
        public class IntermediateData
        {
            /// <summary>タスクの名称を取得または設定します。</summary>
            [Key(0)]
            public string Title { get; set; }

            /// <summary>タスクの完了・未完了化る状態を取得または設定します。</summary>
            [Key(1)]
            public bool HasFinished { get; set; }

            /// <summary>タスクのお気に入り状態を取得または設定します。</summary>
            [Key(2)]
            public bool IsStarred { get; set; }

            /// <summary>タスクの開始日時を取得または設定します。</summary>
            [Key(3)]
            public UserDateTime? StartsAt { get; set; }

            /// <summary>タスクの終了日時を取得または設定します。</summary>
            [Key(4)]
            public UserDateTime? EndsAt { get; set; }

            /// <summary>終日かどうかを取得または設定します。</summary>
            [Key(5)]
            public bool IsAllday { get; set; }

            /// <summary>プロジェクトの ID を取得または設定します。</summary>
            [Key(6)]
            public ClientProjectId ProjectId { get; set; }

            /// <summary>プロジェクトラベルの定義の ID の並びを取得または設定します。</summary>
            [Key(7)]
            public IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId> LabelDefinitionIds { get; set; }

            /// <summary>開始時刻指定のリマインダーのマージンの分数の並びを取得または設定します。</summary>
            [Key(8)]
            public IReadOnlyCollection<MarginMinutes> StartReminders { get; set; }

            /// <summary>終了時刻指定のリマインダーのマージンの分数の並びを取得または設定します。</summary>
            [Key(9)]
            public IReadOnlyCollection<MarginMinutes> EndReminders { get; set; }

            /// <summary>ルーチン設定を取得または設定します。</summary>
            [Key(10)]
            public RoutineParameters RoutineParameters { get; set; }

            /// <summary>場所を取得または設定します。</summary>
            [Key(11)]
            public string Location { get; set; }

            /// <summary>コメントを取得または設定します。</summary>
            [Key(12)]
            public string Comment { get; set; }

            /// <summary>添付ファイルの並びを取得または設定します。</summary>
            [Key(13)]
            public IReadOnlyList<IIntermediateAttachmentFile> AttachmentFiles { get; set; }

            /// <summary>詳細入力が表示中であるかを取得または設定します。</summary>
            [Key(14)]
            public bool ShowDetail { get; set; }

            /// <summary>
            /// 指定されたエディタから <see cref="IntermediateData"/> を作成して返します。
            /// </summary>
            /// <param name="editor">エディタです。</param>
            /// <returns>作成された <see cref="IntermediateData"/> です。</returns>
            public static IntermediateData FromEditor(TaskEditor editor)
            {
                // Takes a plain snapshot of the editor's current values so it can be serialized
                // with MessagePack. Labels are reduced to their definition IDs. Reminders keep
                // only entries whose IsSelected is true. For example, three start reminder options
                // with two selected give an array of two margins. Attachments are filtered with
                // OfType, so an entry that is not an IIntermediateAttachmentFile is left out of
                // the snapshot.
                return new IntermediateData
                {
                    Title = editor.Title.Value,
                    HasFinished = editor.HasFinished.Value,
                    IsStarred = editor.IsStarred.Value,
                    StartsAt = editor.DateTimes.Value.StartsAt,
                    EndsAt = editor.DateTimes.Value.EndsAt,
                    IsAllday = editor.IsAllday.Value,
                    ProjectId = editor.Project.Value.Id,
                    LabelDefinitionIds = editor.Labels.Value.Select(x => x.Id).ToArray(),
                    StartReminders = editor.StartReminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes).ToArray(),
                    EndReminders = editor.EndReminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes).ToArray(),
                    RoutineParameters = editor.Routine.Value,
                    Location = editor.Location.Value,
                    Comment = editor.Comment.Value,
                    AttachmentFiles = editor.AttachmentFiles.OfType<IIntermediateAttachmentFile>().ToArray(),
                    ShowDetail = editor.ShowDetail.Value,
                };
            }

            /// <summary>
            /// このインスタンスのデータを指定されたエディタに設定します。
            /// </summary>
            /// <param name="editor">設定先のエディタです。</param>
            public void RestoreToEditor(TaskEditor editor)
            {
                // Writes the snapshot back in a fixed order. Simple values go straight into the
                // reactive properties. Dates, project, labels, reminders and routine go through
                // the editor's Change methods, so each one passes through the editor's own
                // handling instead of a raw property write. The project is set before the labels,
                // and the all-day flag and term are set before the reminders.
                editor.Title.Value = Title;
                editor.HasFinished.Value = HasFinished;
                editor.IsStarred.Value = IsStarred;
                // The all-day flag and the term are applied together in one call. StartsAt and
                // EndsAt are nullable, so a snapshot without dates yields a TaskTerm holding
                // nulls.
                editor.ChangeDateTimes(IsAllday, new TaskTerm(StartsAt, EndsAt));
                editor.ChangeProject(ProjectId);
                editor.ChangeLabels(LabelDefinitionIds);
                // FromEditor stored only the selected margins, so each one is rebuilt as a
                // ReminderSelection with IsSelected set to true. Options that were unselected do
                // not come back as entries. For example, margins {10, 30} become two selected
                // selections in a sorted set.
                editor.ChangeStartReminders(StartReminders.Select(x => new ReminderSelection(x, true)).ToImmutableSortedSet());
                editor.ChangeEndReminders(EndReminders.Select(x => new ReminderSelection(x, true)).ToImmutableSortedSet());
                // The routine parameters are passed through as stored. The snapshot kept the
                // editor's RoutineParameters object as it was.
                editor.ChangeRoutine(RoutineParameters);
                editor.Location.Value = Location;
                editor.Comment.Value = Comment;
                // The existing attachments are cleared before AddRange. Without this, restoring
                // onto an editor that already holds files, such as one created from copy
                // parameters, would keep its old files alongside the snapshot's.
                editor.AttachmentFiles.Clear();
                editor.AttachmentFiles.AddRange(AttachmentFiles);
                // ShowDetail is restored last. PrepareCoreAsync may still force it to true
                // afterwards for TaskEdit mode.
                editor.ShowDetail.Value = ShowDetail;
            }
        }

        /// <summary>
        /// <see cref="TaskEditViewModel"/> の編集モードを表します。
        /// </summary>
        public enum EditorType
        {
            /// <summary>既存のタスクの新規追加または編集のためのモードです。</summary>
            TaskEdit,

            /// <summary>スケジュールの新規追加時のタスク追加のためのモードです。</summary>
            CalendarItemCreation,
        }

        /// <summary>
        /// <see cref="TaskEditViewModel"/> のパラメータです。
        /// </summary>
        [Union(0, typeof(EditorParameters.NewTask))]
        [Union(1, typeof(EditorParameters.NormalTaskEdit))]
        [Union(2, typeof(EditorParameters.RoutineTaskEdit))]
        [Union(3, typeof(EditorParameters.AnomalyTaskEdit))]
        [Union(4, typeof(EditorParameters.Create))]
        [Union(5, typeof(EditorParameters.NormalTaskCopyForTaskEdit))]
        [Union(6, typeof(EditorParameters.NormalTaskCopyForCreation))]
        [Union(7, typeof(EditorParameters.RoutineTaskCopyForTaskEdit))]
        [Union(8, typeof(EditorParameters.RoutineTaskCopyForCreation))]
        [Union(9, typeof(EditorParameters.AnomalyTaskCopyForTaskEdit))]
        [Union(10, typeof(EditorParameters.AnomalyTaskCopyForCreation))]
        [Union(11, typeof(EditorParameters.ReturnFromStampPlacement))]
        [Union(12, typeof(EditorParameters.FromIntent))]
        public interface IEditorParameters
        {
            /// <summary>編集モードを取得します。</summary>
            EditorType EditorType { get; }

            /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
            CalendarItemCreationFocusOperation InitialFocusOperation { get; }
        }

        /// <summary>
        /// 内部実装用のパラメータのインターフェイスです。
        /// </summary>
        private interface IInternalEditorParameters : IEditorParameters
        {
            /// <summary>タスクのエディタを作成します。</summary>
            /// <remarks>
            /// <see cref="TaskEditor"/> は非揮発データを含まないデータであるため、これを
            /// <see cref="SerializableData"/> に含めてシリアライズすることはできません。一方
            /// <see cref="EditorParameters"/> は <see cref="SerializableData"/> に含まれて
            /// シリアライズされるため、ここで <see cref="TaskEditor"/> を作成するためのデータを返しているのです。
            /// </remarks>
            /// <param name="taskDisplayTexts">表示用テキストです。</param>
            /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
            TaskEditor CreateEditor([NotNull] TaskDisplayTexts taskDisplayTexts);
        }

        /// <summary>
        /// <see cref="TaskEditViewModel"/> のパラメータのインスタンスを生成するためのオブジェクトです。
        /// </summary>
        public static class EditorParameters
        {
            #region 使い回すメソッド

            /// <summary>
            /// タスクの編集のための <see cref="TaskEditor.IEditingParameters"/> を取得します。
            /// </summary>
            /// <param name="callFromCalendar">カレンダー上で表示している予定からの遷移であるかを示す値。</param>
            /// <param name="taskDisplayTexts">表示用テキスト。</param>
            /// <returns>生成されたタスク編集時のパラメータ。</returns>
            [NotNull]
            private static TaskEditor.IEditingParameters GetEditingParameters(bool callFromCalendar, [NotNull] TaskDisplayTexts taskDisplayTexts)
            {
                // Editing an existing task wraps each stored attachment in a LoadedAttachmentFile.
                // The callFromCalendar flag and the display texts are forwarded unchanged.
                return new TaskEditingParameters(
                    callFromCalendar,
                    taskDisplayTexts,
                    x => new LoadedAttachmentFile(x));
            }

            /// <summary>
            /// スケジュールまたはタスクの新規作成のための <see cref="CalendarItemCreationParameters"/> を取得します。
            /// </summary>
            /// <param name="displayTexts">表示用テキスト。</param>
            /// <returns>生成されたタスク新規作成時のパラメータ。</returns>
            [NotNull]
            private static CalendarItemCreationParameters GetCreationParameters(TaskDisplayTexts displayTexts)
            {
                // Creation from the calendar combines the default schedule texts with the given
                // task texts. It also supplies the schedule creators that
                // AndroidExternalCalendarService reports as available, so a combined schedule/task
                // editor can be built.
                return new CalendarItemCreationParameters(
                    ScheduleDisplayTexts.Default,
                    displayTexts,
                    AndroidExternalCalendarService.AvailableScheduleCreators);
            }

            /// <summary>
            /// タスクの複製のための <see cref="TaskEditor.ICopyingParameters"/> を取得します。
            /// </summary>
            /// <param name="callFromCalendar">カレンダー上で表示している予定からの遷移であるかを示す値。</param>
            /// <param name="displayTexts">表示用テキスト。</param>
            /// <returns>生成されたタスク複製時のパラメータ。</returns>
            [NotNull]
            private static TaskEditor.ICopyingParameters GetCopyingParameters(bool callFromCalendar, [NotNull] TaskDisplayTexts displayTexts)
            {
                // Copying wraps each source attachment in a CopiedAttachmentFile instead of a
                // LoadedAttachmentFile. This keeps the attachment type for a copy distinct from
                // the type used when editing.
                return new TaskCopyingParameters(
                    callFromCalendar,
                    displayTexts,
                    x => new CopiedAttachmentFile(x));
            }

            #endregion

            #region 新規欄に入力したタスクの登録

            /// <summary>
            /// 新規欄に入力したタスクの保存のためのパラメータを表します。
            /// </summary>
            [MessagePackObject]
            public class NewTask : ITaskEditEditorParameters, IInternalEditorParameters
            {
                /// <summary>プロジェクトの ID を取得または設定します。</summary>
                [Key(0)]
                public ClientProjectId? ProjectId { get; set; }

                /// <summary>ラベルの ID を取得または設定します。</summary>
                [Key(1)]
                public ClientProjectGlobalLabelDefinitionId? LabelId { get; set; }

                /// <summary>日付を取得または設定します。</summary>
                [Key(2)]
                public UserDate? Date { get; set; }

                /// <summary>お気に入りかどうかを示す値を取得または設定します。</summary>
                [Key(3)]
                public bool IsStarred { get; set; }

                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得または設定します。</summary>
                [Key(4)]
                public bool CallFromCalendar { get; set; }

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public EditorType EditorType => EditorType.TaskEdit;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.TitleFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                [UsedImplicitly]
                public NewTask()
                {
                }

                /// <summary>タスクのエディタを作成します。</summary>
                /// <param name="taskDisplayTexts">表示用テキストです。</param>
                /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
                TaskEditor IInternalEditorParameters.CreateEditor(TaskDisplayTexts taskDisplayTexts)
                {
                    // Builds a fresh task editor from the optional project, label and date, so any
                    // of them may be null. The star flag is passed as given. CallFromCalendar
                    // travels inside TaskCreationParameters together with the display texts.
                    return TaskEditor.Create(
                        ProjectId,
                        LabelId,
                        Date,
                        IsStarred,
                        new TaskCreationParameters(CallFromCalendar, taskDisplayTexts));
                }
            }

            #endregion

            #region 通常のタスク編集

            /// <summary>
            /// 通常のタスクの編集のためのパラメータです。
            /// </summary>
            [MessagePackObject]
            public class NormalTaskEdit : ITaskEditEditorParameters, IInternalEditorParameters
            {
                /// <summary>ID を取得または設定します。</summary>
                [Key(0)]
                public ClientTaskId Id { get; set; }

                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得または設定します。</summary>
                [Key(1)]
                public bool CallFromCalendar { get; set; }

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public EditorType EditorType => EditorType.TaskEdit;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                public NormalTaskEdit()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                public NormalTaskEdit(ClientTaskId id)
                {
                    Id = id;
                }

                /// <summary>タスクのエディタを作成します。</summary>
                /// <param name="taskDisplayTexts">表示用テキストです。</param>
                /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
                TaskEditor IInternalEditorParameters.CreateEditor(TaskDisplayTexts taskDisplayTexts)
                {
                    // Opens an existing ordinary task by its ClientTaskId with editing parameters,
                    // so stored attachments load as LoadedAttachmentFile.
                    return TaskEditor.Edit(
                        Id,
                        GetEditingParameters(CallFromCalendar, taskDisplayTexts));
                }
            }

            #endregion

            #region 定期的繰り返し設定のタスクの編集

            /// <summary>
            /// 定期的繰り返し設定のタスクの編集のためのパラメータを表します。
            /// </summary>
            [MessagePackObject]
            public class RoutineTaskEdit : ITaskEditEditorParameters, IInternalEditorParameters
            {
                /// <summary>ID を取得または設定します。</summary>
                [Key(0)]
                public ClientRoutineId Id { get; set; }

                /// <summary>リピートオーダーを取得または設定します。</summary>
                [Key(1)]
                public RepeatOrder RepeatOrder { get; set; }

                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得または設定します。</summary>
                [Key(2)]
                public bool CallFromCalendar { get; set; }

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public EditorType EditorType => EditorType.TaskEdit;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                public RoutineTaskEdit()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                /// <param name="repeatOrder">リピートオーダー</param>
                public RoutineTaskEdit(ClientRoutineId id, RepeatOrder repeatOrder)
                {
                    Id = id;
                    RepeatOrder = repeatOrder;
                }

                /// <summary>タスクのエディタを作成します。</summary>
                /// <param name="taskDisplayTexts">表示用テキストです。</param>
                /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
                TaskEditor IInternalEditorParameters.CreateEditor(TaskDisplayTexts taskDisplayTexts)
                {
                    // A routine task is identified by both its routine ID and the RepeatOrder.
                    // Both are forwarded to the TaskEditor.Edit overload that takes a
                    // ClientRoutineId.
                    return TaskEditor.Edit(
                        Id,
                        RepeatOrder,
                        GetEditingParameters(CallFromCalendar, taskDisplayTexts));
                }
            }

            #endregion

            #region 定期の例外タスクの編集

            /// <summary>
            /// 定期の例外タスクの編集のためのパラメータです。
            /// </summary>
            [MessagePackObject]
            public class AnomalyTaskEdit : ITaskEditEditorParameters, IInternalEditorParameters
            {
                /// <summary>ID を取得または設定します。</summary>
                [Key(0)]
                public ClientAnomalyRoutineId Id { get; set; }

                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得または設定します。</summary>
                [Key(1)]
                public bool CallFromCalendar { get; set; }

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public EditorType EditorType => EditorType.TaskEdit;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                public AnomalyTaskEdit()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                public AnomalyTaskEdit(ClientAnomalyRoutineId id)
                {
                    Id = id;
                }

                /// <summary>タスクのエディタを作成します。</summary>
                /// <param name="taskDisplayTexts">表示用テキストです。</param>
                /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
                TaskEditor IInternalEditorParameters.CreateEditor(TaskDisplayTexts taskDisplayTexts)
                {
                    // An anomaly routine task is opened through the TaskEditor.Edit overload that
                    // takes a ClientAnomalyRoutineId, with the same editing parameters as the
                    // other edit cases.
                    return TaskEditor.Edit(
                        Id,
                        GetEditingParameters(CallFromCalendar, taskDisplayTexts));
                }
            }

            #endregion

            #region カレンダーでスケジュールまたはタスクを新規作成

            /// <summary>
            /// カレンダーでスケジュールまたはタスクを新規作成するためのパラメータを表します。
            /// </summary>
            [MessagePackObject]
            public class Create : ICalendarItemCreationEditorParameters, IInternalEditorParameters
            {
                /// <summary>終日かどうかを取得または設定します。</summary>
                [Key(0)]
                public bool IsAllday { get; set; }

                /// <summary>開始日時を取得または設定します。</summary>
                [Key(1)]
                public UserDateTime StartsAt { get; set; }

                /// <summary>終了日時を取得または設定します。</summary>
                [Key(2)]
                public UserDateTime EndsAt { get; set; }

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public EditorType EditorType => EditorType.CalendarItemCreation;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [Key(3)]
                public CalendarItemCreationFocusOperation InitialFocusOperation { get; set; }

                /// <summary>デフォルトコンストラクター。</summary>
                [Obsolete("シリアライザー専用です。", true)]
                [UsedImplicitlyAttribute]
                public Create()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="isAllday">終日予定かどうかを表す値。</param>
                /// <param name="term">EditorTerm</param>
                /// <param name="hasInitialFocus">初期フォーカスを保持しているかを表す値。</param>
                public Create(bool isAllday, EditorScheduleTerm term, bool hasInitialFocus)
                {
                    // The term is split into StartsAt and EndsAt because only these keyed values
                    // are serialized. CreateEditor reassembles them into an EditorScheduleTerm.
                    IsAllday = isAllday;
                    StartsAt = term.StartsAt;
                    EndsAt = term.EndsAt;
                    // A true hasInitialFocus gives TitleFocus; false gives Nothing, so the view
                    // applies no focus.
                    InitialFocusOperation = hasInitialFocus ? CalendarItemCreationFocusOperation.TitleFocus : CalendarItemCreationFocusOperation.Nothing;
                }

                /// <summary>タスクのエディタを作成します。</summary>
                /// <param name="displayTexts">表示用テキストです。</param>
                /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
                TaskEditor IInternalEditorParameters.CreateEditor(TaskDisplayTexts displayTexts)
                {
                    // Describes the calendar creation request: default creation type, the stored
                    // all-day flag and term, and stamps marked available.
                    var calendarItemCreation = new CalendarItemCreation(
                        CalendarItemCreation.CreationType.Default,
                        isAllday: IsAllday,
                        term: new EditorScheduleTerm(StartsAt, EndsAt),
                        isStampAvailable: CalendarItemCreation.StampAvailability.Available);
                    // Builds a combined calendar item editor that can produce both a schedule and
                    // a task. Only its Task part is returned, so this view model holds the task
                    // side and the schedule side is not kept here.
                    var editor = CalendarItemEditor.Create(calendarItemCreation, GetCreationParameters(displayTexts));
                    return editor.Task;
                }

                /// <summary>FromCalendarItemCreation</summary>
                /// <param name="calendarItemCreation">CalendarItemCreation</param>
                /// <returns>Create</returns>
                [NotNull]
                public static Create FromCalendarItemCreation([NotNull] CalendarItemCreation calendarItemCreation)
                {
                    // Always passes true for the focus flag, so parameters built this way start
                    // with TitleFocus.
                    return new Create(
                        calendarItemCreation.IsAllday,
                        calendarItemCreation.Term,
                        true);
                }
            }

            /// <summary>
            /// スタンプ配置から戻っての新規作成のためのパラメータを表します。
            /// </summary>
            [MessagePackObject]
            public class ReturnFromStampPlacement : ICalendarItemCreationEditorParameters, IInternalEditorParameters
            {
                /// <summary>画面遷移前の状態を保持するシリアライザブルデータを取得または設定します。</summary>
                [Key(0)]
                public SerializableData SerializableData { get; set; }

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public EditorType EditorType => EditorType.CalendarItemCreation;

                /// <summary>入力にフォーカスを当てる操作を取得または設定します。</summary>
                [Key(1)]
                public CalendarItemCreationFocusOperation InitialFocusOperation { get; set; }

                /// <summary>デフォルトコンストラクター。</summary>
                [Obsolete("シリアライザー専用です。", true)]
                [UsedImplicitlyAttribute]
                public ReturnFromStampPlacement()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="serializableData">画面遷移前の状態を保持するシリアライザブルデータ。</param>
                /// <param name="hasInitialFocus">初期フォーカスを保持しているかを表す値。</param>
                public ReturnFromStampPlacement(SerializableData serializableData, bool hasInitialFocus)
                {
                    SerializableData = serializableData;
                    // Same mapping as in Create: true gives TitleFocus, false gives Nothing.
                    InitialFocusOperation = hasInitialFocus ? CalendarItemCreationFocusOperation.TitleFocus : CalendarItemCreationFocusOperation.Nothing;
                }

                /// <summary>タスクのエディタを作成します。</summary>
                /// <param name="displayTexts">表示用テキストです。</param>
                /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
                TaskEditor IInternalEditorParameters.CreateEditor(TaskDisplayTexts displayTexts)
                {
                    // Starts a blank task editor dated from the application clock's current user
                    // date. It then overwrites that editor with the state saved before the stamp
                    // placement screen. SerializableData and its IntermediateData must both be
                    // non-null here, or the RestoreToEditor call throws a NullReferenceException.
                    var editor = TaskEditor.Create(GarvivikApplication.Current.Clock.Now().UserDate, GetCreationParameters(displayTexts));
                    SerializableData.IntermediateData.RestoreToEditor(editor);
                    return editor;
                }
            }

            #endregion

            #region スケジュールまたはタスクの複製

            /// <summary>
            /// 通常タスクの複製の入力のためのベースです。
            /// </summary>
            [MessagePackObject]
            public abstract class NormalTaskCopyBase : IInternalEditorParameters
            {
                /// <summary>ID を取得または設定します。</summary>
                [Key(0)]
                public ClientTaskId Id { get; set; }

                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得します。</summary>
                [IgnoreMember]
                public abstract bool CallFromCalendar { get; }

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public abstract EditorType EditorType { get; }

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public abstract CalendarItemCreationFocusOperation InitialFocusOperation { get; }

                /// <summary>デフォルトコンストラクター。</summary>
                protected NormalTaskCopyBase()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                protected NormalTaskCopyBase(ClientTaskId id)
                {
                    Id = id;
                }

                /// <summary>タスクのエディタを作成します。</summary>
                /// <param name="taskDisplayTexts">表示用テキストです。</param>
                /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
                TaskEditor IInternalEditorParameters.CreateEditor(TaskDisplayTexts taskDisplayTexts)
                {
                    // The task is looked up when the editor is built, not when the parameters are
                    // created. If the ID no longer resolves, an InvalidOperationException naming
                    // the ID is thrown.
                    var task = TaskBase.GetOrNull(Id)
                               ?? throw new InvalidOperationException($"{Id} のタスクが見つかりません。");
                    // The copy uses copying parameters, so attachments become
                    // CopiedAttachmentFile. CallFromCalendar comes from the concrete subclass:
                    // false for the TaskEdit variant and true for the Creation variant.
                    return TaskEditor.CopyFrom(task, GetCopyingParameters(CallFromCalendar, taskDisplayTexts));
                }
            }

            /// <summary>
            /// タスク編集でのスケジュールまたはタスクの複製の編集パラメータを表します。
            /// </summary>
            public class NormalTaskCopyForTaskEdit : NormalTaskCopyBase, ITaskEditEditorParameters
            {
                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得します。</summary>
                [IgnoreMember]
                public override bool CallFromCalendar => false;

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public override EditorType EditorType => EditorType.TaskEdit;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public override CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                [Obsolete("シリアライザー専用です。", true)]
                [UsedImplicitly]
                public NormalTaskCopyForTaskEdit()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                public NormalTaskCopyForTaskEdit(ClientTaskId id)
                    : base(id)
                {
                }
            }

            /// <summary>
            /// カレンダーでのスケジュールまたはタスクの複製の編集パラメータを表します。
            /// </summary>
            public class NormalTaskCopyForCreation : NormalTaskCopyBase, ICalendarItemCreationEditorParameters
            {
                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得します。</summary>
                [IgnoreMember]
                public override bool CallFromCalendar => true;

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public override EditorType EditorType => EditorType.CalendarItemCreation;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public override CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                [Obsolete("シリアライザー専用です。", true)]
                [UsedImplicitly]
                public NormalTaskCopyForCreation()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                public NormalTaskCopyForCreation(ClientTaskId id)
                    : base(id)
                {
                }
            }

            /// <summary>
            /// 定期的繰り返し設定のタスクの複製の入力のためのベースです。
            /// </summary>
            [MessagePackObject]
            public abstract class RoutineTaskCopyBase : IInternalEditorParameters
            {
                /// <summary>ID を取得または設定します。</summary>
                [Key(0)]
                public ClientRoutineId Id { get; set; }

                /// <summary>リピートオーダーを取得または設定します。</summary>
                [Key(1)]
                public RepeatOrder RepeatOrder { get; set; }

                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得します。</summary>
                [IgnoreMember]
                public abstract bool CallFromCalendar { get; }

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public abstract EditorType EditorType { get; }

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public abstract CalendarItemCreationFocusOperation InitialFocusOperation { get; }

                /// <summary>デフォルトコンストラクター。</summary>
                protected RoutineTaskCopyBase()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                /// <param name="repeatOrder">リピートオーダー</param>
                protected RoutineTaskCopyBase(ClientRoutineId id, RepeatOrder repeatOrder)
                {
                    Id = id;
                    RepeatOrder = repeatOrder;
                }

                /// <summary>タスクのエディタを作成します。</summary>
                /// <param name="taskDisplayTexts">表示用テキストです。</param>
                /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
                TaskEditor IInternalEditorParameters.CreateEditor(TaskDisplayTexts taskDisplayTexts)
                {
                    // The item is located by routine ID and RepeatOrder and must be a
                    // RoutineTaskItem. The exception is thrown both when nothing is found and when
                    // the item found is of another type, because the as cast yields null.
                    var task = Garvivik.Client.Logics.Domains.Calendar.Routine.GetItemOrNull(Id, RepeatOrder) as RoutineTaskItem
                               ?? throw new InvalidOperationException($"{Id} {RepeatOrder} のタスクが見つかりません。");
                    // The copy is built from the RoutineTaskItem with copying parameters, using
                    // the subclass's CallFromCalendar value.
                    return TaskEditor.CopyFrom(task, GetCopyingParameters(CallFromCalendar, taskDisplayTexts));
                }
            }

            /// <summary>
            /// タスク編集での定期的繰り返し設定のタスクの複製の編集パラメータを表します。
            /// </summary>
            public class RoutineTaskCopyForTaskEdit : RoutineTaskCopyBase, ITaskEditEditorParameters
            {
                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得します。</summary>
                [IgnoreMember]
                public override bool CallFromCalendar => false;

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public override EditorType EditorType => EditorType.TaskEdit;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public override CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                [Obsolete("シリアライザー専用です。", true)]
                [UsedImplicitly]
                public RoutineTaskCopyForTaskEdit()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                /// <param name="repeatOrder">RepeatOrder</param>
                public RoutineTaskCopyForTaskEdit(ClientRoutineId id, RepeatOrder repeatOrder)
                    : base(id, repeatOrder)
                {
                }
            }

            /// <summary>
            /// カレンダーでの定期的繰り返し設定のタスクの複製の編集パラメータを表します。
            /// </summary>
            public class RoutineTaskCopyForCreation : RoutineTaskCopyBase, ICalendarItemCreationEditorParameters
            {
                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得します。</summary>
                [IgnoreMember]
                public override bool CallFromCalendar => true;

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public override EditorType EditorType => EditorType.CalendarItemCreation;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public override CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                [Obsolete("シリアライザー専用です。", true)]
                [UsedImplicitly]
                public RoutineTaskCopyForCreation()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                /// <param name="repeatOrder">RepeatOrder</param>
                public RoutineTaskCopyForCreation(ClientRoutineId id, RepeatOrder repeatOrder)
                    : base(id, repeatOrder)
                {
                }
            }

            /// <summary>
            /// 定期的繰り返し設定の例外タスクの複製の入力のためのベースです。
            /// </summary>
            [MessagePackObject]
            public abstract class AnomalyTaskCopyBase : IInternalEditorParameters
            {
                /// <summary>ID を取得または設定します。</summary>
                [Key(0)]
                public ClientAnomalyRoutineId Id { get; set; }

                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得します。</summary>
                [IgnoreMember]
                public abstract bool CallFromCalendar { get; }

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public abstract EditorType EditorType { get; }

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public abstract CalendarItemCreationFocusOperation InitialFocusOperation { get; }

                /// <summary>デフォルトコンストラクター。</summary>
                protected AnomalyTaskCopyBase()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                protected AnomalyTaskCopyBase(ClientAnomalyRoutineId id)
                {
                    Id = id;
                }

                /// <summary>タスクのエディタを作成します。</summary>
                /// <param name="taskDisplayTexts">表示用テキストです。</param>
                /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
                TaskEditor IInternalEditorParameters.CreateEditor(TaskDisplayTexts taskDisplayTexts)
                {
                    // The item is found through the anomaly ID overload of Routine.GetItemOrNull
                    // and must be an AnomalyTask. A missing item and a non-AnomalyTask item both
                    // end in the InvalidOperationException.
                    var task = Garvivik.Client.Logics.Domains.Calendar.Routine.GetItemOrNull(Id) as AnomalyTask
                               ?? throw new InvalidOperationException($"{Id} のタスクが見つかりません。");
                    // The copy is built from the AnomalyTask with copying parameters, so
                    // attachments become CopiedAttachmentFile.
                    return TaskEditor.CopyFrom(task, GetCopyingParameters(CallFromCalendar, taskDisplayTexts));
                }
            }

            /// <summary>
            /// タスク編集での定期的繰り返し設定の例外タスクの複製の編集パラメータを表します。
            /// </summary>
            public class AnomalyTaskCopyForTaskEdit : AnomalyTaskCopyBase, ITaskEditEditorParameters
            {
                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得します。</summary>
                [IgnoreMember]
                public override bool CallFromCalendar => false;

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public override EditorType EditorType => EditorType.TaskEdit;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public override CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                [Obsolete("シリアライザー専用です。", true)]
                [UsedImplicitly]
                public AnomalyTaskCopyForTaskEdit()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                public AnomalyTaskCopyForTaskEdit(ClientAnomalyRoutineId id)
                    : base(id)
                {
                }
            }

            /// <summary>
            /// カレンダーでの定期的繰り返し設定の例外タスクの複製の編集パラメータを表します。
            /// </summary>
            public class AnomalyTaskCopyForCreation : AnomalyTaskCopyBase, ICalendarItemCreationEditorParameters
            {
                /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得します。</summary>
                [IgnoreMember]
                public override bool CallFromCalendar => true;

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public override EditorType EditorType => EditorType.CalendarItemCreation;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public override CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                [Obsolete("シリアライザー専用です。", true)]
                [UsedImplicitly]
                public AnomalyTaskCopyForCreation()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="id">ID</param>
                public AnomalyTaskCopyForCreation(ClientAnomalyRoutineId id)
                    : base(id)
                {
                }
            }

            #endregion

            #region インテントから新規作成

            /// <summary>
            /// インテント外部アプリケーションからの新規作成ためのパラメータを表します。
            /// </summary>
            [MessagePackObject]
            public class FromIntent : ITaskEditEditorParameters, IInternalEditorParameters
            {
                /// <summary>タイトルを取得または設定します。</summary>
                [Key(0)]
                public string Title { get; set; }

                /// <summary>コメントを取得または設定します。</summary>
                [Key(1)]
                public string Comment { get; set; }

                /// <summary>編集モードを取得します。</summary>
                [IgnoreMember]
                public EditorType EditorType => EditorType.TaskEdit;

                /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
                [IgnoreMember]
                public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.TitleFocus;

                /// <summary>デフォルトコンストラクター。</summary>
                [Obsolete("シリアライザー専用です。", true)]
                [UsedImplicitly]
                public FromIntent()
                {
                }

                /// <summary>初期化</summary>
                /// <param name="title">タイトル</param>
                /// <param name="comment">コメント</param>
                public FromIntent(string title, string comment)
                {
                    Title = title;
                    Comment = comment;
                }

                /// <summary>タスクのエディタを作成します。</summary>
                /// <param name="taskDisplayTexts">表示用テキストです。</param>
                /// <returns>作成された <see cref="TaskEditor"/> です。</returns>
                TaskEditor IInternalEditorParameters.CreateEditor(TaskDisplayTexts taskDisplayTexts)
                {
                    // Starts a new task with the title and comment received from another
                    // application. A literal true is passed as the first TaskCreationParameters
                    // argument, the position where NewTask passes CallFromCalendar.
                    return TaskEditor.Create(
                        Title,
                        Comment,
                        new TaskCreationParameters(true, taskDisplayTexts));
                }
            }

            #endregion
        }

        /// <summary>新規欄をタップした時に全画面を開いて、タイトル欄にフォーカスを当てる操作です。</summary>
        public IReactiveProperty<bool> HasTitleFocused { get; } = new ReactiveProperty<bool>(true);

        /// <summary>編集する要素が満たすべき特性を取得します。</summary>
        public TaskEditProperties AvailableProperties => _taskEditor?.AvailableProperties ?? TaskEditProperties.None;

        /// <summary>画面上部のアクティビティーラベルを取得します。</summary>
        public string ActivityLabel =>
            _taskEditor == null
                ? string.Empty
                : GetResourceString(_taskEditor.IsEdit ? 2131756034 : 2131756035);

        /// <summary>新規作成ではなく編集であるかを示す値を取得します。</summary>
        public bool IsEdit => _taskEditor?.IsEdit ?? false;

        /// <summary>カレンダー上で表示している予定からの遷移であるかを示す値を取得します。</summary>
        public bool FromCalendar => _taskEditor?.FromCalendar ?? false;

        /// <summary>「指定なし」が選択可能であるかを取得します。</summary>
        public bool CanChooseUndefined => _editorParameters?.EditorType == EditorType.TaskEdit;

        /// <summary>編集が行われているかを取得します。</summary>
        public bool IsDirty => _taskEditor?.IsDirty ?? false;

        /// <summary>編集内容の保存が可能であるかを取得します。</summary>
        public IReadOnlyReactiveProperty<bool> CanSave => _taskEditor?.CanSave;

        /// <summary>完了しているかを示す状態を取得します。</summary>
        public IReactiveProperty<bool> HasFinished => _taskEditor?.HasFinished;

        /// <summary>お気に入り登録をしているかを示す状態を取得します。</summary>
        public IReactiveProperty<bool> IsStarred => _taskEditor?.IsStarred;

        /// <summary>タイトルを取得します。</summary>
        public IReactiveProperty<string> Title => _taskEditor?.Title;

        /// <summary>開始日時と終了日時の組を取得します。</summary>
        public IReadOnlyReactiveProperty<TaskTerm> DateTimes => _taskEditor?.DateTimes;

        /// <summary>終日かどうかを取得します。</summary>
        public IReadOnlyReactiveProperty<bool> IsAllday => _taskEditor?.IsAllday;

        /// <summary>プロジェクトを取得します。</summary>
        public IReadOnlyReactiveProperty<GarvivikProjectInfo> Project => _taskEditor?.Project;

        /// <summary>ラベルを取得します。</summary>
        public IReadOnlyReactiveProperty<IReadOnlyCollection<ProjectLabel>> Labels => _taskEditor?.Labels;

        /// <summary>開始時刻指定のリマインダーを取得します。</summary>
        public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> StartReminders => _taskEditor?.StartReminders;

        /// <summary>終了時刻指定のリマインダーを取得します。</summary>
        public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> EndReminders => _taskEditor?.EndReminders;

        /// <summary>ルーチン設定を取得します。</summary>
        public IReadOnlyReactiveProperty<RoutineParameters> Routine => _taskEditor?.Routine;

        /// <summary>場所を取得します。</summary>
        public IReactiveProperty<string> Location => _taskEditor?.Location;

        /// <summary>コメントを取得します。</summary>
        public IReactiveProperty<string> Comment => _taskEditor?.Comment;

        /// <summary>
        /// The view observes this attachment list instead of the editor's collection. It starts as
        /// an empty array and is replaced with a fresh array after every prepare, add and remove,
        /// so each change produces a new value for subscribers.
        /// </summary>
        private readonly ReactiveProperty<IReadOnlyList<IIntermediateAttachmentFile>> _attachmentFiles
            = new ReactiveProperty<IReadOnlyList<IIntermediateAttachmentFile>>(Array.Empty<IIntermediateAttachmentFile>());

        /// <summary>添付ファイルを取得します。</summary>
        public IReadOnlyReactiveProperty<IReadOnlyList<IIntermediateAttachmentFile>> AttachmentFiles => _attachmentFiles;

        /// <summary>詳細入力の表示有無を取得します。</summary>
        public IReactiveProperty<bool> ShowDetail => _taskEditor?.ShowDetail;

        /// <summary>入力にフォーカスを当てる操作を取得します。</summary>
        public CalendarItemCreationFocusOperation FocusOperation { get; private set; }

        /// <summary>
        /// Stays null until PrepareCoreAsync or CopyStatusAsync creates it. Until then, the
        /// null-conditional properties above return null or their fallback defaults, and the
        /// unguarded methods below expect it to be set.
        /// </summary>
        private TaskEditor _taskEditor;
        /// <summary>
        /// Kept for GetSerializableData and for CanChooseUndefined. It is assigned together with
        /// _taskEditor in both creation paths.
        /// </summary>
        private IEditorParameters _editorParameters;
        /// <summary>
        /// One-permit semaphore that serializes InitializeAsync and CopyStatusAsync. It stops one
        /// of them from reading or clearing _preloadedData, or replacing the editor, while the
        /// other is part-way through.
        /// </summary>
        private readonly SemaphoreSlim _preloadedDataLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Set by OverrideFocusOperation and never cleared in this class. Once set, InitializeAsync
        /// no longer takes the parameters' InitialFocusOperation.
        /// </summary>
        private bool _ignoreFocusOperationInInitialize;
        /// <summary>
        /// Snapshot left by CopyStatusAsync. The next InitializeAsync passes it as
        /// IntermediateData, so the rebuilt editor gets the copied state, and then clears it.
        /// </summary>
        private IntermediateData _preloadedData;

        /// <summary>初期化</summary>
        /// <param name="lifecycle">ライフサイクル</param>
        public TaskEditViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        /// <summary>
        /// 初期化します。アクティビティーに新規作成要求が舞い込んできた時用です。
        /// </summary>
        /// <param name="editorParameters">タスクの編集のためのパラメータ。</param>
        public async Task InitializeAsync([NotNull] IEditorParameters editorParameters)
        {
            // _preloadedData の状態の変更がデータ更新中に発生することを防ぎます。
            await _preloadedDataLock.WaitAsync();

            // The try/finally returns the permit even if building or restoring the editor throws.
            // Without it, a later InitializeAsync or CopyStatusAsync would wait forever.
            try
            {
                // An earlier OverrideFocusOperation call takes precedence over the focus defined
                // by the parameters.
                if (!_ignoreFocusOperationInInitialize)
                {
                    // For example, NewTask and FromIntent supply TitleFocus, while the edit and
                    // copy cases supply ClearFocus.
                    FocusOperation = editorParameters.InitialFocusOperation;
                }

                // The parameters and any pending snapshot are wrapped in SerializableData and
                // handed to the inherited PrepareAsync. FocusOperation is left unset in this
                // object because the property was assigned directly above.
                await PrepareAsync(new SerializableData
                {
                    EditorParameters = editorParameters,
                    IntermediateData = _preloadedData,
                });
                // The snapshot is cleared once used, so a later InitializeAsync does not restore
                // stale copied state over newer parameters.
                _preloadedData = null;
            }
            finally
            {
                _preloadedDataLock.Release();
            }
        }

        /// <inheritdoc />
        protected override SerializableData GetSerializableData()
        {
            // Saving state requires a prepared editor. Without one there is nothing to snapshot,
            // so the base class's exception is thrown.
            if (_taskEditor == null)
                throw GetSaveStateBeforePreparedException();

            if (_editorParameters == null)
                throw GetSaveStateBeforePreparedException();

            // The pending FocusOperation is saved as well. A focus request the view has not yet
            // applied, and therefore not cleared through NotifyFocusApplied, survives the
            // transition.
            return new SerializableData
            {
                EditorParameters = _editorParameters,
                IntermediateData = IntermediateData.FromEditor(_taskEditor),
                FocusOperation = FocusOperation,
            };
        }

        /// <inheritdoc />
        protected override async Task PrepareCoreAsync(SerializableData data)
        {
            // Recorded before the editor is built, so the parameters are available for later
            // serialization and for CanChooseUndefined.
            _editorParameters = data.EditorParameters;
            // The editor is built on the thread pool by CreateEditorAsync.
            _taskEditor = await CreateEditorAsync(data.EditorParameters);

            // With no snapshot, as on a fresh start, the editor keeps the values from its
            // parameters. Otherwise the snapshot's values replace them.
            data.IntermediateData?.RestoreToEditor(_taskEditor);

            // TaskEdit mode always shows the detail inputs, even when a restored snapshot had
            // ShowDetail set to false. CalendarItemCreation mode keeps whatever the editor or
            // snapshot holds.
            if (data.EditorParameters.EditorType == EditorType.TaskEdit)
            {
                _taskEditor.ShowDetail.Value = true;
            }

            // Publishes the editor's initial attachments to the observable list.
            _attachmentFiles.Value = _taskEditor.AttachmentFiles.OfType<IIntermediateAttachmentFile>().ToArray();
        }

        /// <summary>タスクの表示用テキストを作成する</summary>
        /// <returns>作成した表示用テキスト</returns>
        private TaskDisplayTexts CreateTaskDisplayTexts()
        {
            // Eight resource strings are passed in the order the TaskDisplayTexts constructor
            // expects. Changing the order would attach the wrong text to each slot.
            var result = new TaskDisplayTexts(
                GetResourceString(2131755103),
                GetResourceString(2131755102),
                GetResourceString(2131755094),
                GetResourceString(2131755097),
                GetResourceString(2131755095),
                GetResourceString(2131755098),
                GetResourceString(2131755096),
                GetResourceString(2131755093));

            return result;
        }

        /// <summary>
        /// <see cref="TaskEditor"/> を作成する。
        /// </summary>
        /// <param name="editorParameters">エディタのパラメータ</param>
        /// <returns><see cref="TaskEditor"/></returns>
        private Task<TaskEditor> CreateEditorAsync(IEditorParameters editorParameters)
        {
            // Only the nested parameter classes implement the private IInternalEditorParameters
            // interface. Any other IEditorParameters implementation is rejected with an
            // ArgumentException naming its type.
            if (!(editorParameters is IInternalEditorParameters internalEditorParameters))
            {
                throw new ArgumentException($"{editorParameters.GetType().Name} は {nameof(IInternalEditorParameters)} を実装していません。", nameof(editorParameters));
            }

            // The display texts are read on the calling thread before Task.Run, so only the editor
            // construction itself runs on the thread pool.
            var taskDisplayTexts = CreateTaskDisplayTexts();
            return Task.Run(() => internalEditorParameters.CreateEditor(taskDisplayTexts));
        }

        /// <summary>
        /// フォーカス操作が適用された時に呼び出します。
        /// </summary>
        public void NotifyFocusApplied()
        {
            // Called once the view has applied the focus. The request is then neither reapplied
            // nor carried into saved state by GetSerializableData.
            FocusOperation = CalendarItemCreationFocusOperation.Nothing;
        }

        /// <summary>
        /// フォーカス操作を上書きします。MessagePack から生成しているためコンストラクターで指定できないためです。
        /// </summary>
        /// <param name="focusOperation">上書きするフォーカス操作</param>
        public void OverrideFocusOperation(CalendarItemCreationFocusOperation focusOperation)
        {
            // Raising the flag makes a following InitializeAsync keep this value instead of the
            // parameters' InitialFocusOperation.
            _ignoreFocusOperationInInitialize = true;
            FocusOperation = focusOperation;
        }

        /// <summary>
        /// プロジェクトを作成できるかどうかを調べます。
        /// </summary>
        /// <returns>プロジェクトを作成できる場合は <c>true</c>、作成できない場合は <c>false</c>。</returns>
        public bool CanCreateProject()
        {
            // Counts every project except those flagged Inbox and asks ProjectSelection whether
            // one more may be created. For example, four projects with one Inbox give a count of
            // 3.
            var projectSelection = new ProjectSelection();

            return projectSelection.CanCreateNew(
                projectSelection
                    .GetAll(null)
                    .Count(x => !x.Data.Attributes.HasFlag(ProjectAttributes.Inbox)));
        }

        /// <summary>
        /// プロジェクトのカラーを取得する。
        /// </summary>
        /// <returns>選択されたカラーと使用されているカラーの配列</returns>
        public Task<(Color SelectedColor, Color[] UsedColors)> GetProjectSelectedAndUsedColorsAsync()
        {
            // Runs on the thread pool. The colour offered for a new project is paired with the
            // colours already in use.
            return Task.Run(() =>
            {
                var projSelection = new ProjectEdit();
                // GetNewColor supplies the proposed colour. It is also passed to GetProjectColors,
                // whose entries are then filtered to those marked IsUsed.
                var selectedColor = projSelection.GetNewColor();
                return (
                    selectedColor,
                    new ColorSelection().GetProjectColors(selectedColor, null)
                        .Where(x => x.IsUsed)
                        .Select(x => x.Data)
                        .ToArray());
            });
        }

        /// <summary>
        /// タスクやカレンダーラベルのカラーを取得する。
        /// </summary>
        /// <returns>選択されたカラーと使用されているカラーの配列</returns>
        public Task<(Color SelectedColor, Color[] UsedColors)> GetProjectLabelSelectedAndUsedColorsAsync()
        {
            return Task.Run(() =>
            {
                // Initialize must run before InitialColor and GetColors are read. The null
                // argument is the same one CreateLabel passes when making a new label.
                var edit = new ProjectLabelEdit(null);
                edit.Initialize();
                // Returns the initial colour together with the data of every colour entry marked
                // IsUsed.
                return (edit.InitialColor, edit.GetColors().Where(x => x.IsUsed).Select(x => x.Data).ToArray());
            });
        }

        /// <summary>
        /// プロジェクトを取得する。
        /// </summary>
        /// <returns>プロジェクト一覧</returns>
        public Task<IReadOnlyList<SelectionItem<ProjectData>>> GetProjects()
        {
            return Task.Run(() =>
            {
                var selection = new ProjectSelection();
                // The current project's ID is passed to GetAll, so this requires a prepared
                // editor; otherwise Project is null.
                return selection.GetAll(Project.Value.Id);
            });
        }

        /// <summary>
        /// ラベルを取得する
        /// </summary>
        /// <param name="additionalSelectedLabelId">追加の選択ラベルID。ディフォルトは null</param>
        /// <returns>ラベル一覧</returns>
        public Task<IReadOnlyList<ProjectLabelSelectionItem>> GetProjectLabels(
            ClientProjectGlobalLabelDefinitionId? additionalSelectedLabelId = null)
        {
            return Task.Run(() =>
            {
                // A HashSet merges duplicates. For example, current labels {A, B} plus an
                // additional A still give {A, B}.
                var ids = Labels.Value.Select(x => x.Id).ToHashSet();
                if (additionalSelectedLabelId.HasValue)
                {
                    ids.Add(additionalSelectedLabelId.Value);
                }

                // LabelSelection receives the set of label IDs to treat as selected, built from
                // the current labels plus the optional extra.
                return new LabelSelection().GetByProjectId(ids);
            });
        }

        /// <summary>終日の予定として表示するかどうかを変更する。</summary>
        /// <param name="isAllday">終日の予定として表示するかどうか。</param>
        public void ChangeIsAllday(bool isAllday)
        {
            // Before the editor exists this call does nothing, unlike the other change methods,
            // which call the editor directly.
            _taskEditor?.ChangeIsAllday(isAllday);
        }

        /// <summary>プロジェクトを変更できるかどうかを判定します。</summary>
        /// <returns>プロジェクトを変更できるかどうかが含まれた結果。</returns>
        public LogicResult CanChangeProject()
        {
            // Forwards to the editor, which returns a LogicResult telling whether the project may
            // be changed.
            return _taskEditor.GetCanChangeProject();
        }

        /// <summary>プロジェクトを変更する。</summary>
        /// <param name="projectId">プロジェクト ID。</param>
        /// <returns>処理が成功したかどうかと、成功した場合に発生した支払いダイアログの情報が含まれた結果。</returns>
        public LogicResult ChangeProject(ClientProjectId projectId)
        {
            // The LogicResult from the editor is returned unchanged to the caller.
            return _taskEditor.ChangeProject(projectId);
        }

        /// <summary>プロジェクトを作成したあと、ViewModel のプロジェクトを変更する。</summary>
        /// <param name="name">プロジェクト名。</param>
        /// <param name="color">プロジェクトのカラー。</param>
        /// <returns>処理結果。</returns>
        public Task<LogicResult> CreateAndChangeProject(
            string name,
            Color color)
        {
            // The project is created and then selected on the thread pool, so the editor change
            // also happens off the calling thread.
            return Task.Run(() =>
            {
                var edit = new ProjectEdit();

                // A null first argument to CreateOrUpdate means a new project. The input carries
                // the name, a resource string and the chosen colour.
                var result = edit.CreateOrUpdate(
                    null,
                    new ProjectEdit.Input(name, GetResourceString(2131755081), color));

                // On success, result.Data holds the new project's ID and the editor switches to
                // it. On failure, the creation result is returned unchanged and the editor keeps
                // its project.
                return result.IsSucceeded
                    ? ChangeProject(result.Data)
                    : result;
            });
        }

        /// <summary>ラベルを変更できるかどうかを判定します。</summary>
        /// <returns>ラベルを変更できるかどうかが含まれた結果。</returns>
        public bool CanChangeLabels()
        {
            // Label editing depends only on whether the user's current plan enables the
            // ProjectLabels feature. The editor is not consulted.
            return GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value
                .IsEnabled(PlanFeature.ProjectLabels);
        }

        /// <summary>
        /// ラベルを選択する
        /// </summary>
        /// <param name="labelDefinitionIds">選択するラベル定義 ID の一覧</param>
        public void ChangeLabels(IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId> labelDefinitionIds)
        {
            // The whole set of label definition IDs is passed to the editor, so it replaces the
            // selection instead of adding to it.
            _taskEditor.ChangeLabels(labelDefinitionIds);
        }

        /// <summary>
        /// ラベルを作成する、。
        /// </summary>
        /// <param name="name">ラベル名。</param>
        /// <param name="color">ラベルのカラー。</param>
        /// <returns>ラベル定義 ID。</returns>
        public Task<LogicResult<ClientProjectGlobalLabelDefinitionId>> CreateLabel(
            string name,
            Color color)
        {
            return Task.Run(() =>
            {
                // As in GetProjectLabelSelectedAndUsedColorsAsync, the edit object must be
                // initialized before its inputs are assigned.
                var edit = new ProjectLabelEdit(null);
                edit.Initialize();
                edit.CurrentName.Value = name;
                // A resource string is assigned as the name's display name before saving.
                edit.CurrentNameDisplayName = GetResourceString(2131755079);
                edit.CurrentColor.Value = color;
                // The save result is returned as is. On success it carries the new label
                // definition ID, which the caller can then pass to GetProjectLabels or
                // ChangeLabels.
                return edit.Save();
            });
        }

        /// <summary>リマインダー設定のエディタタイプを取得します。</summary>
        /// <returns>リマインダー設定のエディタタイプ一覧が含まれた結果。</returns>
        public LogicResult<ReminderEditorType> GetReminderEditorType()
        {
            // Forwards to the editor, which returns the LogicResult with the reminder editor type.
            return _taskEditor.GetReminderEditorType();
        }

        /// <summary>開始時刻指定のリマインダー設定を変更します。</summary>
        /// <param name="reminderSelections">開始時刻指定のリマインダーリスト。</param>
        /// <returns>処理が成功したかどうかを示すデータが含まれた結果。</returns>
        public LogicResult ChangeStartReminders(IReadOnlyList<ReminderSelection> reminderSelections)
        {
            // Converting to an ImmutableSortedSet orders the selections and merges entries that
            // ReminderSelection's comparison treats as equal.
            return _taskEditor.ChangeStartReminders(reminderSelections.ToImmutableSortedSet());
        }

        /// <summary>終了時刻指定のリマインダー設定を変更します。</summary>
        /// <param name="reminderSelections">終了時刻指定のリマインダーリスト。</param>
        /// <returns>処理が成功したかどうかを示すデータが含まれた結果。</returns>
        public LogicResult ChangeEndReminders(IReadOnlyList<ReminderSelection> reminderSelections)
        {
            // Same conversion as for start reminders, applied to the end reminder list.
            return _taskEditor.ChangeEndReminders(reminderSelections.ToImmutableSortedSet());
        }

        /// <summary>リマインダー設定を変更します。</summary>
        /// <param name="startReminderSelections">開始時刻指定のリマインダーリスト。</param>
        /// <param name="endReminderSelections">終了時刻指定のリマインダーリスト。</param>
        /// <returns>処理が成功したかどうかを示すデータが含まれた結果。</returns>
        public LogicResult ChangeReminders(
                IReadOnlyList<ReminderSelection> startReminderSelections,
                IReadOnlyList<ReminderSelection> endReminderSelections)
        {
            // Start reminders are applied first. If they fail, the end reminders are not attempted
            // and the start failure is returned.
            var startResult = ChangeStartReminders(startReminderSelections);
            if (!startResult.IsSucceeded)
            {
                return startResult;
            }

            // If this step fails, the start reminders changed in the step above stay changed,
            // because nothing reverts them.
            return ChangeEndReminders(endReminderSelections);
        }

        /// <summary>定期的繰り返し設定を変更できるかどうかを判定します。</summary>
        /// <returns>定期的繰り返し設定を変更できるかどうかを示すデータが含まれた結果。</returns>
        public LogicResult CanChangeRoutine()
        {
            // Forwards to the editor, which returns the LogicResult for whether the routine may be
            // changed.
            return _taskEditor.GetCanChangeRoutine();
        }

        /// <summary>定期的繰り返し設定を変更します。</summary>
        /// <param name="parameters">定期的繰り返し設定。</param>
        /// <returns>定期的繰り返し設定を変更できるかどうかを示すデータが含まれた結果。</returns>
        public LogicResult ChangeRoutine(RoutineParameters parameters)
        {
            // The editor's LogicResult is returned to the caller unchanged.
            return _taskEditor.ChangeRoutine(parameters);
        }

        /// <summary>保存のリクエストを行います。</summary>
        /// <returns>リクエストが受理されたかどうかと、処理の準備のためのオブジェクトが含まれた結果。</returns>
        public LogicResult<ITaskSave> RequestSave()
        {
            // The returned ITaskSave lets the caller finish the save. SaveWithScopeAsync below is
            // one such caller.
            return _taskEditor.RequestSave();
        }

        /// <summary>スコープを指定して保存します。</summary>
        /// <param name="scope">適用するスコープ。</param>
        /// <returns>処理結果。</returns>
        public async Task<LogicResult> SaveWithScopeAsync(RoutineApplicableScope scope)
        {
            // A rejected request is passed straight back, so its failure reason reaches the
            // caller.
            var saveResult = RequestSave();
            if (!saveResult.IsSucceeded)
            {
                return saveResult;
            }

            // Only a SelectableTaskSave offers a choice of scopes. Any other save kind fails with
            // a resource message.
            if (!(saveResult.Data is SelectableTaskSave selectableTaskSave))
            {
                return LogicResult.Failure(GetResourceString(2131755844));
            }

            // Picks the first option whose Scope equals the requested scope. If no option matches,
            // the same failure message is returned.
            var selection = selectableTaskSave.FirstOrDefault(x => x.Scope == scope);
            if (selection == null)
            {
                return LogicResult.Failure(GetResourceString(2131755844));
            }

            // The chosen option's result becomes the result of the whole save.
            var executeResult = await selection.Execute();
            return executeResult;
        }

        /// <summary>添付ファイルを追加します。</summary>
        /// <param name="attachmentFiles">添付ファイルの並び。</param>
        public void AddAttachmentFiles(IEnumerable<IIntermediateAttachmentFile> attachmentFiles)
        {
            // Every file is added before the single refresh below, so observers receive one new
            // array per call instead of one per file.
            foreach (var newItem in attachmentFiles)
            {
                _taskEditor.AttachmentFiles.Add(newItem);
            }

            _attachmentFiles.Value = _taskEditor.AttachmentFiles.OfType<IIntermediateAttachmentFile>().ToArray();
        }

        /// <summary>指定された添付ファイルを取り除きます。</summary>
        /// <param name="attachmentFile">添付ファイル。</param>
        public void RemoveAttachmentFile(IIntermediateAttachmentFile attachmentFile)
        {
            // The removal is handed to the editor's collection. The observable list is then
            // rebuilt from whatever that collection now holds.
            _taskEditor.AttachmentFiles.Remove(attachmentFile);

            _attachmentFiles.Value = _taskEditor.AttachmentFiles.OfType<IIntermediateAttachmentFile>().ToArray();
        }

        /// <summary>終日かどうかと日時の組を変更します。</summary>
        /// <param name="isAllDay">終日かどうか。</param>
        /// <param name="term">開始日時と終了日時の組。</param>
        /// <returns>処理が成功したかどうかを表す値が含まれた結果。</returns>
        public LogicResult ChangeDateTimes(
            bool isAllDay,
            [NotNull] TaskTerm term)
        {
            // The all-day flag and the term are changed in one editor call. RestoreToEditor uses
            // the same combined call.
            return _taskEditor.ChangeDateTimes(isAllDay, term);
        }

        /// <summary>
        /// 移動する直前の状態の検証に使うシリアライズのための状態を返すメソッドです。
        /// </summary>
        /// <returns>移動する直前時点でのシリアライズのための状態。</returns>
        public SerializableData UnsafeGetSerializableData()
        {
            // Public entry to the protected snapshot method. Before preparation it throws the same
            // exception as GetSerializableData.
            return GetSerializableData();
        }

        /// <summary>
        /// 状態を複製します。
        /// </summary>
        /// <param name="editorParameters">新規作成時の編集状態のため。 複製元が新規作成かどうかを示す。</param>
        /// <param name="from">複製元の <see cref="ICalendarItemCreationTargetViewModel"/></param>
        public async Task CopyStatusAsync(IEditorParameters editorParameters, [NotNull] ICalendarItemCreationTargetViewModel from)
        {
            // Copying from itself is skipped. Otherwise the editor would snapshot and restore its
            // own state and reset FocusOperation from its own flag.
            if (ReferenceEquals(from, this))
            {
                return;
            }

            // _preloadedData の状態の変更がデータ更新中に発生することを防ぎます。
            await _preloadedDataLock.WaitAsync();

            try
            {
                // If this view model was never prepared, an editor is first built from the given
                // parameters so there is a target to copy onto.
                if (_taskEditor == null)
                {
                    _editorParameters = editorParameters;
                    _taskEditor = await CreateEditorAsync(editorParameters);
                }

                // The source decides what the result is. The TaskEditor overload of CopyTo on
                // another TaskEditViewModel restores that view model's state onto the existing
                // editor, so each view model keeps its own editor object.
                _taskEditor = from.CopyTo(_taskEditor);
                // The copied state is saved as _preloadedData. The next InitializeAsync rebuilds
                // its editor from its own parameters and then restores this snapshot onto it.
                _preloadedData = IntermediateData.FromEditor(_taskEditor);

                // The source's title focus decides the focus here: true gives TitleFocus, false
                // gives ClearFocus.
                FocusOperation = from.HasTitleFocused
                    ? CalendarItemCreationFocusOperation.TitleFocus
                    : CalendarItemCreationFocusOperation.ClearFocus;
            }
            finally
            {
                // Released in finally so a failed copy does not block later InitializeAsync or
                // CopyStatusAsync calls.
                _preloadedDataLock.Release();
            }
        }

        /// <summary>読み取り専用にした <see cref="HasTitleFocused"/> の値を取得します。</summary>
        bool ICalendarItemCreationTargetViewModel.HasTitleFocused => HasTitleFocused.Value;

        /// <summary>
        /// Used when the other side of the creation screen is a schedule. EditorHelper carries the
        /// shared values from this task editor onto the schedule editor, and the same target is
        /// returned.
        /// </summary>
        ScheduleEditor ICalendarItemCreationTargetViewModel.CopyTo(ScheduleEditor target)
        {
            EditorHelper.CopyStatus(_taskEditor, target);
            return target;
        }

        /// <summary>
        /// Assumes this view model's editor exists, since a snapshot is taken from _taskEditor.
        /// </summary>
        TaskEditor ICalendarItemCreationTargetViewModel.CopyTo(TaskEditor target)
        {
            // The state of this view model's editor is restored onto the target, so the caller
            // keeps its own instance rather than sharing this one.
            IntermediateData.FromEditor(_taskEditor).RestoreToEditor(target);
            // The caller's own instance is returned, now holding a copy of this editor's values.
            return target;
        }
    }
}
