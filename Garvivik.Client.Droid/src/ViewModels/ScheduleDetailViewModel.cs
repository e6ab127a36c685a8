/*
 * Backs the detail screen for one calendar entry, which can be a plain schedule, one occurrence of
 * a routine, an anomaly of a routine, an entry from a read-only source, or an event from the
 * device calendar provider. A small MessagePack key object, one of the SerializableData classes
 * tagged by union index, arrives through InitializeAsync or from restored view state.
 * PrepareCoreAsync asks that key to build the matching private IDataProvider, and the view model
 * then forwards its display properties and Commands to that provider, substituting fixed defaults
 * while none exists yet. Each provider exposes the schedule fields through IData and, except the
 * read-only one, a set of Copy, Edit, Share, Delete and Attach command objects whose Hidden
 * instances carry CommandVisibility.Hidden. Saving state asks the provider for its key again, so
 * only identifiers are stored and the model is re-read on restore; saving before a provider exists
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Interop;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// 予定詳細ビューのビューモデル。
    /// </summary>
    public partial class ScheduleDetailViewModel : MessagePackViewModelBase<ScheduleDetailViewModel.ISerializableData>,
        ScheduleDetailViewModel.IData,
        IStringResourceResolver
    {
        /// <summary>
        /// データプロバイダ。
        /// </summary>
        private IDataProvider _dataProvider;

        /// <summary>
        /// ユーザーの操作可能なコマンドを取得する。
        /// </summary>
        public ICommands Commands => _dataProvider?.Commands;

        /// <inheritdoc/>
        public string Title => _dataProvider?.Data.Title ?? "";

        /// <inheritdoc/>
        public string CalendarName => _dataProvider?.Data.CalendarName ?? "";

        /// <inheritdoc/>
        public Color CalendarColor => _dataProvider?.Data.CalendarColor ?? KnownColors.Black;

        /// <inheritdoc/>
        public UserDateTime StartsAt => _dataProvider?.Data.StartsAt ?? Client.Logics.Domains.Calendar.Calendar.FirstDate.ToUserDateTime();

        /// <inheritdoc/>
        public UserDateTime EndsAt => _dataProvider?.Data.EndsAt ?? Client.Logics.Domains.Calendar.Calendar.FirstDate.ToUserDateTime();

        /// <inheritdoc/>
        public bool IsAllday => _dataProvider?.Data.IsAllday ?? true;

        /// <inheritdoc/>
        public GarvivikStamp Stamp => _dataProvider?.Data.Stamp;

        /// <inheritdoc/>
        public string LabelName => _dataProvider?.Data.LabelName ?? "";

        /// <inheritdoc/>
        public Color? LabelColor => _dataProvider?.Data.LabelColor;

        /// <inheritdoc/>
        public string ReminderDescription => _dataProvider?.Data.ReminderDescription ?? "";

        /// <inheritdoc/>
        public string RoutineDescription => _dataProvider?.Data.RoutineDescription ?? "";

        /// <inheritdoc/>
        public string Location => _dataProvider?.Data.Location ?? "";

        /// <inheritdoc/>
        public string Comment => _dataProvider?.Data.Comment ?? "";

        /// <inheritdoc/>
        public IReadOnlyList<AttachmentFileListItem> AttachmentFiles => _dataProvider?.Data.AttachmentFiles ?? Array.Empty<AttachmentFileListItem>();


        /// <summary>
        /// マップに遷移できるかどうかを取得する。
        /// </summary>
        public bool CanOpenMap => Prepared.Value && !string.IsNullOrEmpty(Location) && PlatformGarvivikApplication.Current.MapApplication.HasMapApplication;

        /// <summary>
        /// <see cref="ScheduleDetailViewModel"/> のインスタンスを初期化する。
        /// </summary>
        /// <inheritdoc/>
        public ScheduleDetailViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        /// <summary>
        /// ビューモデルを初期化する。
        /// </summary>
        /// <param name="data">表示する予定に関する情報。</param>
        /// <returns>待機可能な処理。</returns>
        /// <exception cref="ItemNotFoundException"><paramref name="data"/> が示す予定が見つからなかった。</exception>
        public Task InitializeAsync(ISerializableData data)
        {
            // Preparation goes through the base class's PrepareAsync, and the PrepareCoreAsync
            // override below is where the key builds its provider. A key whose schedule cannot be
            // found makes the provider factory throw ItemNotFoundException, which is the exception
            // documented above.
            return PrepareAsync(data);
        }

        /// <inheritdoc/>
        protected override ISerializableData GetSerializableData()
        {
            // _dataProvider is only assigned after PrepareCoreAsync has built a provider. A state
            // save requested earlier has no key to store, so it fails with the exception the base
            // class supplies instead of writing an empty state.
            if (_dataProvider == null)
            {
                throw GetSaveStateBeforePreparedException();
            }

            // Only the identifier-bearing key object is returned, never the loaded model. On
            // restore the same key builds a fresh provider from current data, so changes made
            // elsewhere in the meantime show up, and a schedule deleted meanwhile surfaces as
            // ItemNotFoundException.
            return _dataProvider.GetSerializableData();
        }

        /// <inheritdoc/>
        protected override Task PrepareCoreAsync(ISerializableData data)
        {
            // Every SerializableData class implements the private IInternalISerializableData, so
            // this test fails only for some other ISerializableData implementation. For a null
            // argument the test is also false, and the GetType call below then throws
            // NullReferenceException.
            if (!(data is IInternalISerializableData d))
            {
                var t = data.GetType();
                throw new ArgumentException($"{t.Name} は IInternalISerializableData を実装していません。");
            }

            // The view model passes itself as the IStringResourceResolver, so providers resolve
            // their messages through the explicit Resolve implementation below. The factory runs
            // inside ProfilerHelper.Run with the view's ProfilerSession. The assignment only
            // happens after the factory returns, so an ItemNotFoundException leaves _dataProvider
            // null and the view model keeps its defaults.
            return ProfilerHelper.Run(() => _dataProvider = d.CreateDataProvider(this), ProfilerSession);
        }

        /// <summary>
        /// チュートリアル画面表示済みか取得する。
        /// </summary>
        /// <returns>チュートリアル画面表示済みなら true。表示済みでないなら false。</returns>
        public bool GetIsTutorialShown()
        {
            // The stored preference is treated as a ViewsToShowHint flag set. HasFlag is true only
            // when the ScheduleOrTaskDetail bit is set, whatever the other bits hold, so hints
            // recorded for other screens do not count here.
            return GarvivikApplication.Current.PreferencesStorage.GetHintShownOnViews()
                .HasFlag(ViewsToShowHint.ScheduleOrTaskDetail);
        }

        /// <summary>
        /// チュートリアル画面表示済み情報を更新する。
        /// </summary>
        public void UpdateTutorialShown()
        {
            // Records the same ScheduleOrTaskDetail flag that GetIsTutorialShown tests. It goes
            // through the static helper on PreferencesStorage, which receives the current
            // application's storage instance as an argument.
            PreferencesStorage.AddHintShownOnView(GarvivikApplication.Current.PreferencesStorage, ViewsToShowHint.ScheduleOrTaskDetail);
        }

        /// <summary>
        /// This is an explicit implementation, so Resolve is reachable only through the interface.
        /// Providers receive this view model as their resolver, and each lookup is forwarded to the
        /// base class's GetResourceString.
        /// </summary>
        string IStringResourceResolver.Resolve([AndroidX.Annotations.StringRes] int stringResourceId) => GetResourceString(stringResourceId);

        /// <summary>
        /// 例外予定データプロバイダ。
        /// </summary>
        private class AnomalyScheduleDataProvider : GarvivikScheduleDataProviderBase<AnomalySchedule>
        {
            /// <inheritdoc/>
            /// <remarks>
            /// ファクトリメソッドでモデルを初期化して提供するので、ここでは必ず非 Null 参照。
            /// </remarks>
            protected override GarvivikCalendarInfo Calendar => _calendar ??= Model.GetCalendar();

            /// <summary>
            /// 繰り返しのパラメータを取得する。
            /// </summary>
            private RoutineParameters RoutineParameters => _routineParameters ??= Model.GetRoutineParameters();

            /// <summary>
            /// 必要になった際にのみ初期化する。
            /// </summary>
            private GarvivikCalendarInfo _calendar;

            /// <summary>
            /// 必要になった際にのみ初期化する。
            /// </summary>
            private RoutineParameters _routineParameters;

            /// <inheritdoc/>
            public override string RoutineDescription
            {
                get
                {
                    var r = RoutineParameters;
                    // A disabled routine yields null rather than text. The view model's
                    // RoutineDescription property turns that null into an empty string, so the
                    // view never sees null. The parameters come from the lazily cached property,
                    // which calls GetRoutineParameters again only while the cached value is still
                    // null.
                    return r.IsEnabled ? r.ToDetailString() : null;
                }
            }

            /// <inheritdoc/>
            public override CopyCommand Copy { get; }

            /// <inheritdoc/>
            public override EditCommand Edit { get; }

            /// <inheritdoc/>
            public override ShareCommand Share { get; }

            /// <inheritdoc/>
            public override DeleteCommand Delete { get; }

            /// <inheritdoc/>
            public override AttachCommand Attach { get; }

            /// <summary>
            /// 削除可能オプション。
            /// </summary>
            private static readonly DeleteCommand.Options _deleteCommandOptions =
                new DeleteCommand.Options(RoutineApplicableScope.Only, RoutineApplicableScope.After, RoutineApplicableScope.All);

            /// <summary>
            /// <see cref="AnomalyScheduleDataProvider"/> のインスタンスを初期化する。
            /// </summary>
            private AnomalyScheduleDataProvider(AnomalySchedule model, IStringResourceResolver resolver)
                : base(model, resolver)
            {
                // Edit and copy parameters carry only the anomaly routine id, so the editor
                // receives an identifier rather than the loaded schedule. The lambdas read Model
                // when the command runs, not when the provider is constructed.
                Edit = new EditCommand(() => new ScheduleEditViewModel.EditorParameters.AnomalyScheduleEdit(Model.AnomalyRoutineId));
                // The options lambda always returns the shared static Only/After/All set. Because
                // RequireScopeSelection is true there, the user picks one of the three scopes, and
                // DeleteAsync hands that choice to the model.
                Delete = new DeleteCommand(() => _deleteCommandOptions, DeleteAsync);
                // Share receives the model object itself. Every other command here receives a
                // delegate instead.
                Share = new ShareCommand(model);
                // Attachment addition is enabled for the app's own schedules. It runs the model's
                // AppendAttachmentFiles on the thread pool through AppendAttachmentFilesAsync.
                Attach = new AttachCommand(AppendAttachmentFilesAsync);

                // CanCopy is evaluated once, here at construction. A schedule whose stamp is not
                // available in the user's stamp sets gets the Hidden copy command, while a
                // schedule without a stamp always passes the check.
                if (CanCopy)
                {
                    // The generator repeats the stamp check each time the user copies, so
                    // availability is judged at the moment of copying and not only at
                    // construction. When the check fails it returns a LogicResult failure carrying
                    // the resolved message instead of throwing. For example, a stamped schedule
                    // whose set becomes unavailable after the screen opened keeps a visible copy
                    // command, but invoking it yields the failure result. The second argument
                    // becomes HasStamp.
                    Copy = new CopyCommand(
                        () => Stamp == null || GarvivikApplication.Current.UserContext.StampSets.IsAvailable(Stamp.Id)
                            ? LogicResult.Success<ScheduleEditViewModel.ICreateEditorParameters>(new ScheduleEditViewModel.EditorParameters.AnomalyScheduleCopy(Model.AnomalyRoutineId))
                            : LogicResult.Failure<ScheduleEditViewModel.ICreateEditorParameters>(Resolver.Resolve(2131755239), null),
                        Stamp != null);
                }
                else
                {
                    // Hidden has no generator, so GetEditorParameters on it throws
                    // NotSupportedException. Callers must check Visibility before asking for
                    // parameters.
                    Copy = CopyCommand.Hidden;
                }
            }

            /// <summary>
            /// <see cref="AnomalyScheduleDataProvider"/> のインスタンスを作成する。
            /// </summary>
            /// <param name="id">読み込むスケジュールのID</param>
            /// <param name="resolver">文字列リソースの解決先。</param>
            /// <returns>生成したインスタンス。</returns>
            /// <exception cref="ItemNotFoundException">指定した予定が見つからなかった。</exception>
            public static IDataProvider Create(ClientAnomalyRoutineId id, IStringResourceResolver resolver)
            {
                // GetItemOrNull may return any routine item kind or null. Only an AnomalySchedule
                // is accepted here, and every other result, null included, becomes
                // ItemNotFoundException.
                var m = Garvivik.Client.Logics.Domains.Calendar.Routine.GetItemOrNull(id);
                if (m is AnomalySchedule a)
                {
                    return new AnomalyScheduleDataProvider(a, resolver);
                }
                else
                {
                    throw new ItemNotFoundException("存在しない例外予定です");
                }
            }

            /// <inheritdoc/>
            public override ISerializableData GetSerializableData()
            {
                // The key stores only the anomaly id, so a restore re-reads the schedule through
                // Create. A schedule deleted in the meantime then fails to restore with
                // ItemNotFoundException.
                return new SerializableData.AnomalySchedule(Model.AnomalyRoutineId);
            }

            /// <inheritdoc/>
            public override Task DeleteAttachmentAsync(ClientAttachmentFileId id)
            {
                // Task.Run moves the model call onto the thread pool. An exception from the model
                // surfaces when the returned task is awaited, not at this call.
                return Task.Run(() => Model.DeleteAttachmentFile(id));
            }

            /// <summary>
            /// 指定した範囲の予定を削除する。
            /// </summary>
            /// <param name="scope">削除範囲。</param>
            /// <returns>削除が完了した際に終了するタスク。</returns>
            private Task DeleteAsync(RoutineApplicableScope scope)
            {
                // The scope is whichever of Only, After or All the user picked from
                // _deleteCommandOptions, and it goes to the model unchanged.
                return Task.Run(() => Model.Delete(scope));
            }

            /// <summary>
            /// 添付ファイルを追加する。
            /// </summary>
            /// <param name="files">追加するファイル。</param>
            private Task AppendAttachmentFilesAsync(IReadOnlyList<IAttachmentFile> files)
            {
                // The file list is handed to the model as it is. An empty list still queues the
                // model call.
                return Task.Run(() => Model.AppendAttachmentFiles(files));
            }
        }

        /// <summary>
        /// カレンダープロバイダ予定データプロバイダ。
        /// </summary>
        private class CalendarProviderScheduleDataProvider : IDataProvider, IData, ICommands
        {
            /// <summary>
            /// 表示対象のスケジュール。
            /// </summary>
            private readonly ReadableCalendarProviderSchedule _model;

            /// <summary>
            /// 文字列リソース解決。
            /// </summary>
            private readonly IStringResourceResolver _resolver;

            /// <summary>
            /// 編集可能なカレンダー予定。読み取り専用なら Null。
            /// </summary>
            private readonly WritableCalendarProviderSchedule _writable;

            /// <summary>
            /// 予定変更後、カレンダー・アイテムの再取得が必要か。
            /// </summary>
            private readonly bool _refetchItemsOnSave;

            /// <summary>
            /// 読み取り専用かどうかを取得する。
            /// </summary>
            private bool IsReadOnly => _writable == null;

            /// <inheritdoc/>
            public IData Data => this;

            /// <inheritdoc/>
            public ICommands Commands => this;

            /// <inheritdoc/>
            public string Title => _model.Title;

            /// <inheritdoc/>
            public string CalendarName => _model.GetCalendar()?.Name ?? "";

            /// <inheritdoc/>
            public Color CalendarColor => _model.GetColor();

            /// <inheritdoc/>
            public UserDateTime StartsAt => _model.Term.StartsAt;

            /// <inheritdoc/>
            public UserDateTime EndsAt => _model.Term.EndsAt;

            /// <inheritdoc/>
            public bool IsAllday => _model.IsAllday;

            /// <inheritdoc/>
            public GarvivikStamp Stamp => null;

            /// <inheritdoc/>
            public string LabelName => null;

            /// <inheritdoc/>
            public Color? LabelColor => null;

            /// <inheritdoc/>
            public string ReminderDescription
            {
                get
                {
                    if (!_model.Reminders.Any())
                    {
                        return null;
                    }

                    return Garvivik.Client.Logics.Procedures.Reminder.ReminderHelper.ToScheduleDetailString(_model.Reminders, IsAllday);
                }
            }

            /// <inheritdoc/>
            public string RoutineDescription
            {
                get
                {
                    var r = _model.RoutineParameters;
                    return r.IsEnabled ? r.ToDetailString() : null;
                }
            }

            /// <inheritdoc/>
            public string Location => _model.Location;

            /// <inheritdoc/>
            public string Comment => _model.Comment;

            /// <inheritdoc/>
            public IReadOnlyList<AttachmentFileListItem> AttachmentFiles => Array.Empty<AttachmentFileListItem>();

            /// <inheritdoc/>
            public CopyCommand Copy { get; }

            /// <inheritdoc/>
            public EditCommand Edit { get; }

            /// <inheritdoc/>
            public ShareCommand Share { get; }

            /// <inheritdoc/>
            public DeleteCommand Delete { get; }

            /// <inheritdoc/>
            public AttachCommand Attach => AttachCommand.Hidden;

            /// <summary>
            /// <see cref="CalendarProviderScheduleDataProvider"/> のインスタンスを初期化する。
            /// </summary>
            private CalendarProviderScheduleDataProvider(ReadableCalendarProviderSchedule model, IStringResourceResolver resolver, bool refetchItemsOnSave)
            {
                // The model is kept even when it is read-only, because every display property
                // reads from it. Writes go only through _writable.
                _model = model;
                _resolver = resolver;
                // The writable reference is the same object cast down. A model that is not a
                // WritableCalendarProviderSchedule leaves it null, which is exactly what
                // IsReadOnly tests.
                _writable = model as WritableCalendarProviderSchedule;
                _refetchItemsOnSave = refetchItemsOnSave;
                // Share is assigned before the state checks, so it is set in all three command
                // states below. Attach is Hidden for every calendar provider schedule regardless
                // of state.
                Share = new ShareCommand(model);
                // In the read-only state copy, edit and delete are hidden, so together with the
                // always-hidden Attach, Share is the only command the view can offer.
                if (IsReadOnly)
                {
                    Copy = CopyCommand.Hidden;
                    Edit = EditCommand.Hidden;
                    Delete = DeleteCommand.Hidden;
                    // Returning here skips the writable branches, which rely on _writable being
                    // non-null.
                    return;
                }

                // _writable is non-null at this point, so the null-conditional only guards the
                // read. While synchronization is unfinished, the schedule can still be copied,
                // edit is shown but reports that it cannot run, and delete is hidden.
                if (_writable?.IsSyncUnfinished ?? false)
                {
                    Copy = GetCopyCommand();
                    // The null generator means GetEditorParameters would throw
                    // NotSupportedException. Callers must test CanExecute first; here it returns
                    // false, and ErrorStringId holds the resource ID of the message to show
                    // instead.
                    Edit = new EditCommand(null, () => false, 2131755243);
                    Delete = DeleteCommand.Hidden;
                    return;
                }

                // This is the normal writable state, where copy, edit and delete are all enabled.
                Copy = GetCopyCommand();
                // Edit parameters carry the instance identifier together with the refetch flag.
                // The lambda reads _model when the command runs.
                Edit = new EditCommand(() => new ScheduleEditViewModel.EditorParameters.CalendarProviderScheduleEdit(_model.InstanceIdentifier, _refetchItemsOnSave));
                // Routine instances offer Only, After and All as delete scopes. Single instances
                // use NoSelection, whose RequireScopeSelection is false and whose candidate list
                // is empty. The choice is fixed here at construction, and the options lambda just
                // returns it.
                var deleteOption = _model.IsRoutine ? _routineDeleteCommandOptions : DeleteCommand.Options.NoSelection;
                // DeleteAsync is the instance method below, which deletes through _writable and
                // then optionally refetches external items.
                Delete = new DeleteCommand(() => deleteOption, DeleteAsync);

                // A C# local function is in scope throughout its method, so the earlier branches
                // can call it before this declaration. Stamp is always null for calendar provider
                // schedules, so this generator always yields success with
                // CalendarProviderScheduleCopy, the failure branch is not reached, and HasStamp is
                // false.
                CopyCommand GetCopyCommand() =>
                    new CopyCommand(
                        () => Stamp == null || GarvivikApplication.Current.UserContext.StampSets.IsAvailable(Stamp.Id)
                            ? LogicResult.Success<ScheduleEditViewModel.ICreateEditorParameters>(new ScheduleEditViewModel.EditorParameters.CalendarProviderScheduleCopy(_model.InstanceIdentifier))
                            : LogicResult.Failure<ScheduleEditViewModel.ICreateEditorParameters>(_resolver.Resolve(2131755239), null),
                                Stamp != null);
            }

            /// <summary>
            /// <see cref="CalendarProviderScheduleDataProvider"/> のインスタンスを作成する。
            /// </summary>
            /// <param name="id">スケジュールのID</param>
            /// <param name="resolver">文字列リソース解決。</param>
            /// <param name="refetchItemsOnSave">予定変更後、カレンダー・アイテムの再取得が必要か。</param>
            /// <returns>生成したインスタンス。</returns>
            public static IDataProvider Create(CalendarProviderInstanceIdentifier id, IStringResourceResolver resolver, bool refetchItemsOnSave)
            {
                // GetSchedule returns null for an unknown identifier, which becomes
                // ItemNotFoundException. The returned object may also be the writable subtype, and
                // the constructor branches on that.
                var model = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.GetSchedule(id)
                            ?? throw new ItemNotFoundException($"{id} に一致する外部カレンダー予定が見つかりませんでした。");
                return new CalendarProviderScheduleDataProvider(model, resolver, refetchItemsOnSave);
            }

            /// <inheritdoc/>
            public ISerializableData GetSerializableData()
            {
                // The refetch flag is stored together with the identifier, so a restored screen
                // keeps the same refetch behavior after delete and edit.
                return new SerializableData.CalendarProviderSchedule(_model.InstanceIdentifier, _refetchItemsOnSave);
            }

            /// <inheritdoc/>
            public Task DeleteAttachmentAsync(ClientAttachmentFileId id)
            {
                // The method is not async, so the exception is thrown directly when it is called,
                // not through a faulted task. Attach is Hidden and AttachmentFiles is always empty
                // for these schedules.
                throw new NotSupportedException("外部カレンダーの添付ファイルは削除できません。");
            }

            /// <summary>
            /// 繰り返し予定の削除可能オプション。
            /// </summary>
            private static readonly DeleteCommand.Options _routineDeleteCommandOptions =
                new DeleteCommand.Options(RoutineApplicableScope.Only, RoutineApplicableScope.After, RoutineApplicableScope.All);

            /// <summary>
            /// 指定した範囲の予定を削除する。
            /// </summary>
            /// <param name="scope">削除範囲。</param>
            private async Task DeleteAsync(RoutineApplicableScope scope)
            {
                // Delete is only wired to this method when the model is writable. The guard still
                // keeps a null _writable from being dereferenced, and the method then completes
                // without deleting anything.
                if (IsReadOnly)
                {
                    return;
                }

                // The deletion runs on the thread pool and is awaited, so the refetch below starts
                // only after it completes. An exception from Delete skips the refetch and faults
                // the returned task.
                await Task.Run(() => _writable.Delete(scope));
                if (_refetchItemsOnSave)
                {
                    // When the flag is set, all external items of the
                    // CalendarProviderCalendarItemProvider type are re-read after a successful
                    // delete.
                    ExternalCalendarHelper.RefetchAllExternalItems<CalendarProviderCalendarItemProvider>();
                }
            }
        }

        /// <summary>
        /// コマンドを表すクラスの基底。
        /// </summary>
        public abstract class CommandBase
        {
            /// <summary>
            /// コマンドの表示状態を取得する。
            /// </summary>
            public CommandVisibility Visibility { get; }

            /// <summary>
            /// <see cref="CommandBase"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="visibility">コマンドの表示状態。</param>
            protected CommandBase(CommandVisibility visibility)
            {
                // Visibility is fixed at construction. Each command type's public constructors
                // pass Enabled, and only the static Hidden instances are built with Hidden.
                Visibility = visibility;
            }
        }

        /// <summary>
        /// 予定複製のコマンドを表すクラス。
        /// </summary>
        public class CopyCommand : CommandBase
        {
            /// <summary>
            /// 複製用のパラメーターを生成する関数。
            /// </summary>
            private readonly Func<LogicResult<ScheduleEditViewModel.ICreateEditorParameters>> _editorParametersGenerator;

            /// <summary>
            /// 複製予定のスタンプを持っているかどうかの値を取得する。
            /// </summary>
            public bool HasStamp { get; }

            /// <summary>
            /// <see cref="CopyCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="visibility">コマンドの表示状態。</param>
            /// <param name="editorParametersGenerator">予定複製用のパラメーターを作成する関数。</param>
            /// <param name="hasStamp">スタンプを持つ予定かどうか。</param>
            private CopyCommand(CommandVisibility visibility, Func<LogicResult<ScheduleEditViewModel.ICreateEditorParameters>> editorParametersGenerator, bool hasStamp)
                : base(visibility)
            {
                // Only this private constructor accepts a null generator, and it is used with null
                // only for Hidden. HasStamp is stored apart from the generator, so it can be read
                // without running the generator.
                _editorParametersGenerator = editorParametersGenerator;
                HasStamp = hasStamp;
            }

            /// <summary>
            /// <see cref="CopyCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="editorParametersGenerator">予定複製用のパラメーターを作成する関数。</param>
            /// <param name="hasStamp">スタンプを持つ予定かどうか。</param>
            public CopyCommand([NotNull] Func<LogicResult<ScheduleEditViewModel.ICreateEditorParameters>> editorParametersGenerator, bool hasStamp)
                : this(CommandVisibility.Enabled, editorParametersGenerator, hasStamp)
            {
            }

            /// <summary>
            /// 予定複製用のパラメーターを取得する。
            /// </summary>
            /// <returns>予定複製用のパラメーター。</returns>
            /// <exception cref="NotSupportedException">このコマンドが有効でない。</exception>
            public LogicResult<ScheduleEditViewModel.ICreateEditorParameters> GetEditorParameters()
            {
                // The generator is null only for CopyCommand.Hidden, so asking a hidden copy
                // command for parameters fails with NotSupportedException.
                if (_editorParametersGenerator == null)
                {
                    throw new NotSupportedException();
                }

                // The generator runs on every call, so the stamp availability check inside it is
                // repeated each time, and two calls can return different results.
                return _editorParametersGenerator();
            }

            /// <summary>
            /// 非表示を表すインスタンスを取得する。
            /// </summary>
            public static CopyCommand Hidden { get; } = new CopyCommand(CommandVisibility.Hidden, null, false);
        }

        /// <summary>
        /// 予定編集のコマンドを表すクラス。
        /// </summary>
        public class EditCommand : CommandBase
        {
            /// <summary>
            /// 編集用のパラメーターを生成する関数。
            /// </summary>
            private readonly Func<ScheduleEditViewModel.IEditEditorParameters> _editorParametersGenerator;

            /// <summary>
            /// 編集が可能かどうかを判定する関数。
            /// </summary>
            private readonly Func<bool> _canExecute;

            /// <summary>
            /// 編集が不可能な場合のメッセージのリソースIDを取得する。
            /// </summary>
            [AndroidX.Annotations.StringRes]
            public int ErrorStringId { get; }

            /// <summary>
            /// <see cref="EditCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="visibility">コマンドの表示状態。</param>
            /// <param name="editorParametersGenerator">予定編集用のパラメーターを作成する関数。</param>
            private EditCommand(CommandVisibility visibility, Func<ScheduleEditViewModel.IEditEditorParameters> editorParametersGenerator) : base(visibility)
            {
                // On this path ErrorStringId stays 0 and _canExecute stays null, unless the
                // three-argument constructor sets them afterward.
                _editorParametersGenerator = editorParametersGenerator;
            }

            /// <summary>
            /// <see cref="EditCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="editorParametersGenerator">予定編集用のパラメーターを作成する関数。</param>
            public EditCommand([NotNull] Func<ScheduleEditViewModel.IEditEditorParameters> editorParametersGenerator)
                : this(CommandVisibility.Enabled, editorParametersGenerator)
            {
            }

            /// <summary>
            /// <see cref="EditCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="editorParametersGenerator">予定編集用のパラメーターを作成する関数。</param>
            /// <param name="canExecute">編集が可能かどうかを判定する関数。</param>
            /// <param name="resourceId">編集が不可能な場合のメッセージのリソースID。</param>
            public EditCommand(Func<ScheduleEditViewModel.IEditEditorParameters> editorParametersGenerator, [NotNull] Func<bool> canExecute, [AndroidX.Annotations.StringRes] int resourceId)
                : this(CommandVisibility.Enabled, editorParametersGenerator)
            {
                // Unlike the single-argument form, the generator may be null here. The calendar
                // provider's sync-unfinished case uses exactly that, paired with a predicate that
                // returns false.
                _canExecute = canExecute;
                ErrorStringId = resourceId;
            }

            /// <summary>
            /// 予定編集用のパラメーターを取得する。
            /// </summary>
            /// <returns>予定編集用のパラメーター。</returns>
            /// <exception cref="NotSupportedException">このコマンドが有効でない。</exception>
            public ScheduleEditViewModel.IEditEditorParameters GetEditorParameters()
            {
                // The generator is null for Hidden and for commands built with a null generator
                // through the three-argument constructor. Both throw NotSupportedException here.
                if (_editorParametersGenerator == null)
                {
                    throw new NotSupportedException();
                }

                return _editorParametersGenerator();
            }

            /// <summary>
            /// 編集可能かを取得する
            /// </summary>
            /// <returns>編集可能なら true。編集不可能なら false。</returns>
            public bool CanExecute()
            {
                // Without a predicate, editing counts as possible, so Hidden and single-argument
                // commands report true. For example, the sync-unfinished command's predicate
                // returns false, so CanExecute is false and ErrorStringId gives the message to
                // show.
                return _canExecute?.Invoke() ?? true;
            }

            /// <summary>
            /// 非表示を表すインスタンスを取得する。
            /// </summary>
            public static EditCommand Hidden { get; } = new EditCommand(CommandVisibility.Hidden, null);
        }

        /// <summary>
        /// 予定共有のコマンドを表すクラス。
        /// </summary>
        public class ShareCommand : CommandBase
        {
            /// <summary>
            /// 共有対象のデータ。
            /// </summary>
            private readonly ISchedule _data;

            /// <summary>
            /// <see cref="ShareCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="visibility">コマンドの表示状態。</param>
            /// <param name="data">既存の予定の情報</param>
            private ShareCommand(CommandVisibility visibility, ISchedule data) : base(visibility)
            {
                // The schedule is null only for ShareCommand.Hidden.
                _data = data;
            }

            /// <summary>
            /// <see cref="ShareCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="data">既存の予定の情報</param>
            public ShareCommand([NotNull] ISchedule data) : this(CommandVisibility.Enabled, data)
            {
            }

            /// <summary>
            /// シェア用ペイロードを取得する。
            /// </summary>
            /// <returns>シェア用ペイロード。</returns>
            public Task<SharingPayload> GetSharingPayloadAsync()
            {
                // Each call builds a new payload from the stored schedule; nothing is cached
                // between calls.
                return SharingPayload.CreateAsync(_data);
            }

            /// <summary>
            /// 非表示を表すインスタンスを取得する。
            /// </summary>
            public static ShareCommand Hidden { get; } = new ShareCommand(CommandVisibility.Hidden, null);
        }

        /// <summary>
        /// 予定削除のコマンドを表すクラス。
        /// </summary>
        public class DeleteCommand : CommandBase
        {
            /// <summary>
            /// コマンドで削除可能なオプション。
            /// </summary>
            public class Options
            {
                /// <summary>
                /// 削除範囲の選択を必須とするか。
                /// </summary>
                public bool RequireScopeSelection { get; }

                /// <summary>
                /// 削除範囲の候補とする値を取得する。
                /// </summary>
                [NotNull]
                public IReadOnlyList<RoutineApplicableScope> ScopeCandidates { get; }

                /// <summary>
                /// <see cref="Options"/> のインスタンスを生成する、
                /// </summary>
                /// <param name="requireScopeSelection">削除範囲の選択を必須とするか。</param>
                /// <param name="scopeCandidates">削除スコープの選択肢。</param>
                private Options(bool requireScopeSelection, [NotNull] IReadOnlyList<RoutineApplicableScope> scopeCandidates)
                {
                    // RequireScopeSelection separates scope-picking options from NoSelection. The
                    // list is kept by reference, so an array changed by its caller after
                    // construction changes ScopeCandidates as well.
                    RequireScopeSelection = requireScopeSelection;
                    ScopeCandidates = scopeCandidates;
                }

                /// <summary>
                /// <see cref="Options"/> のインスタンスを生成する、
                /// </summary>
                /// <param name="scopeCandidates">削除スコープの選択肢。</param>
                /// <exception cref="ArgumentException"><paramref name="scopeCandidates"/> が Null もしくは空リスト。</exception>
                public Options(params RoutineApplicableScope[] scopeCandidates)
                    : this(true, scopeCandidates)
                {
                    // The this(...) call has already run, so these checks happen after the
                    // properties are set; a failing check still discards the object because the
                    // constructor throws. Calling with no arguments passes an empty params array
                    // and fails the length check, while only an explicitly passed null array
                    // reaches this null check. NoSelection avoids both checks by using the private
                    // constructor.
                    if (scopeCandidates == null)
                    {
                        throw new ArgumentException("選択可能な RoutineApplicableScope がありません。");
                    }

                    if (scopeCandidates.Length == 0)
                    {
                        throw new ArgumentException("選択可能な RoutineApplicableScope がありません。");
                    }
                }

                /// <summary>
                /// 削除範囲を選択しないオプションを表すインスタンスを取得する。
                /// </summary>
                public static Options NoSelection { get; } = new Options(false, Array.Empty<RoutineApplicableScope>());
            }

            /// <summary>
            /// 削除オプションを提供する関数。
            /// </summary>
            [NotNull]
            private readonly Func<Options> _getOptions;

            /// <summary>
            /// 削除を実施する関数。
            /// </summary>
            [NotNull]
            private readonly Func<RoutineApplicableScope, Task> _execution;

            /// <summary>
            /// <see cref="DeleteCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="visibility">コマンドの表示状態。</param>
            /// <param name="getOptions">削除オプションを取得する関数。</param>
            /// <param name="execution">削除を実行する関数。</param>
            private DeleteCommand(CommandVisibility visibility, [NotNull] Func<Options> getOptions, [NotNull] Func<RoutineApplicableScope, Task> execution)
                : base(visibility)
            {
                // Both delegates are required. DeleteCommand does no work of its own beyond
                // forwarding to them.
                _getOptions = getOptions;
                _execution = execution;
            }

            /// <summary>
            /// <see cref="DeleteCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="getOptions">削除オプションを取得する関数。</param>
            /// <param name="execution">削除を実行する関数。</param>
            public DeleteCommand([NotNull] Func<Options> getOptions, [NotNull] Func<RoutineApplicableScope, Task> execution)
                : this(CommandVisibility.Enabled, getOptions, execution)
            {
            }

            /// <summary>
            /// 削除オプションを取得する。
            /// </summary>
            /// <returns>削除オプション。</returns>
            public Options GetOptions()
            {
                // Options are produced on request rather than stored, so each call runs the
                // provider's lambda. For Hidden that lambda throws NotSupportedException.
                return _getOptions();
            }

            /// <summary>
            /// 削除を実行する。
            /// </summary>
            /// <param name="scope">削除スコープ。</param>
            /// <returns>削除完了後に終了するタスク。</returns>
            public Task ExecuteAsync(RoutineApplicableScope scope)
            {
                // The scope is passed through unchanged. ScheduleDataProvider's delegate ignores
                // it, while the routine and anomaly providers hand it to the model. For Hidden the
                // lambda is not async, so it throws at this call instead of returning a faulted
                // task.
                return _execution(scope);
            }

            /// <summary>
            /// 非表示を表すインスタンスを取得する。
            /// </summary>
            public static DeleteCommand Hidden { get; } = new DeleteCommand(CommandVisibility.Hidden, () => throw new NotSupportedException(), _ => throw new NotSupportedException());
        }

        /// <summary>
        /// 予定への添付ファイル追加のコマンドを表すクラス。
        /// </summary>
        public class AttachCommand : CommandBase
        {
            /// <summary>
            /// 添付ファイルを追加する関数。
            /// </summary>
            [NotNull]
            private readonly Func<IReadOnlyList<IAttachmentFile>, Task> _execution;

            /// <summary>
            /// <see cref="AttachCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="visibility">コマンドの表示状態。</param>
            /// <param name="execution">添付ファイルを追加する動作。</param>
            private AttachCommand(CommandVisibility visibility, [NotNull] Func<IReadOnlyList<IAttachmentFile>, Task> execution)
                : base(visibility)
            {
                // Public construction always enables the command. Only Hidden is built with a
                // delegate that throws.
                _execution = execution;
            }

            /// <summary>
            /// <see cref="AttachCommand"/> のインスタンスを初期化する。
            /// </summary>
            /// <param name="execution">添付ファイルを追加する動作。</param>
            public AttachCommand([NotNull] Func<IReadOnlyList<IAttachmentFile>, Task> execution)
                : this(CommandVisibility.Enabled, execution)
            {
            }

            /// <summary>
            /// ファイルを追加する。
            /// </summary>
            /// <param name="files">追加するファイル。</param>
            /// <returns>完了した際に終了するタスク。</returns>
            public Task ExecuteAsync(IReadOnlyList<IAttachmentFile> files)
            {
                // Forwards the list to the provider's method, which runs the model's
                // AppendAttachmentFiles on the thread pool. For Hidden the call throws
                // NotSupportedException immediately.
                return _execution(files);
            }

            /// <summary>
            /// 非表示を表すインスタンスを取得する。
            /// </summary>
            public static AttachCommand Hidden { get; } = new AttachCommand(CommandVisibility.Hidden, _ => throw new NotSupportedException());
        }

        /// <summary>
        /// アプリのカレンダー上の予定データプロバイダの基底クラス。
        /// </summary>
        private abstract partial class GarvivikScheduleDataProviderBase<T> : IDataProvider, IData, ICommands
            where T : IGarvivikSchedule
        {
            /// <summary>
            /// 予定のラベル。必要になった際にのみ初期化する。
            /// </summary>
            private CalendarLabel _label;

            /// <summary>
            /// 表示対象の予定を取得する。
            /// </summary>
            protected T Model { get; }

            /// <summary>
            /// スケジュールの予定情報が関連付けられたカレンダーを取得する。
            /// </summary>
            protected abstract GarvivikCalendarInfo Calendar { get; }

            /// <summary>
            /// 文字列リソース解決。
            /// </summary>
            public IStringResourceResolver Resolver { get; }

            /// <inheritdoc/>
            public IData Data => this;

            /// <inheritdoc/>
            public ICommands Commands => this;

            /// <summary>
            /// 予定のラベルを取得する。
            /// </summary>
            protected CalendarLabel Label => _label ??= Model.GetLabel();

            /// <summary>
            /// 予定の複製が可能か。
            /// </summary>
            protected bool CanCopy => !(Model is IStampSchedule s) || GarvivikApplication.Current.UserContext.StampSets.IsAvailable(s.Stamp.StampId);

            /// <inheritdoc/>
            public string CalendarName => Calendar.Name;

            /// <inheritdoc/>
            public Color CalendarColor => Calendar.Color;

            /// <inheritdoc/>
            public GarvivikStamp Stamp => !(Model is IStampSchedule s) ? (GarvivikStamp)null : new GarvivikStamp(s.Stamp.StampId);

            /// <inheritdoc/>
            public string LabelName => Label.Name;

            /// <inheritdoc/>
            public Color? LabelColor => Label.Color;

            /// <inheritdoc/>
            public IReadOnlyList<AttachmentFileListItem> AttachmentFiles { get; }

            /// <inheritdoc/>
            public abstract string RoutineDescription { get; }

            /// <inheritdoc/>
            public abstract CopyCommand Copy { get; }

            /// <inheritdoc/>
            public abstract EditCommand Edit { get; }

            /// <inheritdoc/>
            public abstract ShareCommand Share { get; }

            /// <inheritdoc/>
            public abstract DeleteCommand Delete { get; }

            /// <inheritdoc/>
            public abstract AttachCommand Attach { get; }

            /// <inheritdoc/>
            public abstract ISerializableData GetSerializableData();

            /// <inheritdoc/>
            public abstract Task DeleteAttachmentAsync(ClientAttachmentFileId id);
        }

        /// <summary>
        /// 読み取り専用ソースの予定プロバイダ。
        /// </summary>
        private class ReadOnlyScheduleDataProvider : IDataProvider, IData
        {
            /// <summary>
            /// 表示対象のスケジュール。
            /// </summary>
            private readonly ReadOnlySchedule _model;

            /// <inheritdoc/>
            public IData Data => this;

            /// <summary>
            /// 書き込み不能のため null を返す。
            /// </summary>
            public ICommands Commands => null;

            /// <summary>
            /// <see cref="ReadOnlyScheduleDataProvider"/> のインスタンスを初期化する。
            /// </summary>
            private ReadOnlyScheduleDataProvider(ReadOnlySchedule model)
            {
                // No resolver is kept, because this provider offers no commands and resolves no
                // messages.
                _model = model;
            }

            /// <inheritdoc/>
            public string Title => _model.Title;

            /// <inheritdoc/>
            public string CalendarName => _model.GetCalendar().Name;

            /// <inheritdoc/>
            public Color CalendarColor => _model.GetCalendar().Color;

            /// <inheritdoc/>
            public UserDateTime StartsAt => _model.Term.StartsAt;

            /// <inheritdoc/>
            public UserDateTime EndsAt => _model.Term.EndsAt;

            /// <inheritdoc/>
            public bool IsAllday => true;

            /// <inheritdoc/>
            public GarvivikStamp Stamp => null;

            /// <inheritdoc/>
            public string LabelName => null;

            /// <inheritdoc/>
            public Color? LabelColor => null;

            /// <inheritdoc/>
            public string ReminderDescription => null;

            /// <inheritdoc/>
            public string RoutineDescription => null;

            /// <inheritdoc/>
            public string Location => null;

            /// <inheritdoc/>
            public string Comment => null;

            /// <inheritdoc/>
            public IReadOnlyList<AttachmentFileListItem> AttachmentFiles => Array.Empty<AttachmentFileListItem>();

            /// <summary>
            /// 読み取り専用ソースの予定プロバイダのインスタンスを作成する。
            /// </summary>
            /// <param name="id">読込専用予定のID。</param>
            /// <returns>生成したインスタンス。</returns>
            /// <exception cref="ItemNotFoundException">指定した予定が見つからなかった。</exception>
            public static ReadOnlyScheduleDataProvider Create(ReadOnlyScheduleId id)
            {
                // GetOrNull returns null for an unknown id, which becomes ItemNotFoundException.
                // For these schedules IsAllday is fixed to true, the optional fields are null, and
                // Commands is null, so the view model's Commands property yields null here just as
                // it does before preparation.
                var readOnlySchedule = ReadOnlySchedule.GetOrNull(id) ?? throw new ItemNotFoundException($"{id} に一致する読込専用予定が見つかりませんでした。");
                return new ReadOnlyScheduleDataProvider(readOnlySchedule);
            }

            /// <inheritdoc/>
            public ISerializableData GetSerializableData()
            {
                // Only the id is stored, so a restore re-reads the schedule through Create.
                return new SerializableData.ReadOnlySchedule(_model.Id);
            }
        }

        /// <summary>
        /// 繰り返し予定データプロバイダ。
        /// </summary>
        private class RoutineScheduleDataProvider : GarvivikScheduleDataProviderBase<RoutineScheduleItem>
        {
            /// <inheritdoc/>
            /// <remarks>
            /// ファクトリメソッドでモデルを初期化して提供するので、ここでは必ず非 Null 参照。
            /// </remarks>
            protected override GarvivikCalendarInfo Calendar => _calendar ??= Model.GetCalendar();

            /// <summary>
            /// 繰り返しのパラメータを取得する。
            /// </summary>
            private RoutineParameters RoutineParameters => _routineParameters ??= Model.GetRoutineParameters();

            /// <summary>
            /// 削除可能オプション。
            /// </summary>
            private static readonly DeleteCommand.Options _deleteCommandOptions =
                new DeleteCommand.Options(RoutineApplicableScope.Only, RoutineApplicableScope.After, RoutineApplicableScope.All);

            /// <summary>
            /// 必要になった際にのみ初期化する。
            /// </summary>
            private GarvivikCalendarInfo _calendar;

            /// <summary>
            /// 必要になった際にのみ初期化する。
            /// </summary>
            private RoutineParameters _routineParameters;

            /// <inheritdoc/>
            public override string RoutineDescription
            {
                get
                {
                    var r = RoutineParameters;
                    // This behaves as in the anomaly provider: a disabled routine yields null,
                    // which the view model shows as an empty string. The parameters are cached in
                    // _routineParameters once they are non-null.
                    return r.IsEnabled ? r.ToDetailString() : null;
                }
            }

            /// <inheritdoc/>
            public override CopyCommand Copy { get; }

            /// <inheritdoc/>
            public override EditCommand Edit { get; }

            /// <inheritdoc/>
            public override ShareCommand Share { get; }

            /// <inheritdoc/>
            public override DeleteCommand Delete { get; }

            /// <inheritdoc/>
            public override AttachCommand Attach { get; }

            /// <summary>
            /// <see cref="RoutineScheduleDataProvider"/> のインスタンスを初期化する。
            /// </summary>
            private RoutineScheduleDataProvider(RoutineScheduleItem model, IStringResourceResolver resolver)
                : base(model, resolver)
            {
                // The routine id plus the repeat order identify this one occurrence for the
                // editor. The lambda reads Model when it executes.
                Edit = new EditCommand(() => new ScheduleEditViewModel.EditorParameters.RoutineScheduleEdit(Model.RoutineId, Model.RepeatOrder));
                // Scope options are the static Only/After/All set, and DeleteAsync forwards the
                // chosen scope to the model.
                Delete = new DeleteCommand(() => _deleteCommandOptions, DeleteAsync);
                Share = new ShareCommand(model);
                Attach = new AttachCommand(AppendAttachmentFilesAsync);

                // This is the same construction-time stamp check as in the other app-calendar
                // providers. Copy parameters here carry both the routine id and the repeat order.
                if (CanCopy)
                {
                    Copy = new CopyCommand(
                        () => Stamp == null || GarvivikApplication.Current.UserContext.StampSets.IsAvailable(Stamp.Id)
                            ? LogicResult.Success<ScheduleEditViewModel.ICreateEditorParameters>(
                                new ScheduleEditViewModel.EditorParameters.RoutineScheduleCopy(Model.RoutineId, Model.RepeatOrder))
                            : LogicResult.Failure<ScheduleEditViewModel.ICreateEditorParameters>(Resolver.Resolve(2131755239), null),
                        Stamp != null);
                }
                else
                {
                    Copy = CopyCommand.Hidden;
                }
            }

            /// <summary>
            /// 繰り返し予定データプロバイダを作成する。
            /// </summary>
            /// <param name="id">読み込むスケジュールのID</param>
            /// <param name="repeatOrder">繰り返し内の順序指定。</param>
            /// <param name="resolver">文字列リソースの解決先。</param>
            /// <returns>生成したインスタンス。</returns>
            /// <exception cref="ItemNotFoundException">指定した予定が見つからなかった。</exception>
            public static IDataProvider Create(ClientRoutineId id, RepeatOrder repeatOrder, IStringResourceResolver resolver)
            {
                // Looks up the occurrence at repeatOrder. Depending on what is stored there, the
                // result is a regular routine item, an AnomalySchedule, or null.
                var m = Garvivik.Client.Logics.Domains.Calendar.Routine.GetItemOrNull(id, repeatOrder);
                if (m is RoutineScheduleItem r)
                {
                    return new RoutineScheduleDataProvider(r, resolver);
                }
                else if (m is AnomalySchedule a)
                {
                    // An AnomalySchedule at this position is served by the anomaly provider
                    // instead. That provider's GetSerializableData yields an AnomalySchedule key,
                    // so a later restore opens the entry by anomaly id, not by routine id and
                    // order. The cast is required because CreateDataProvider is an explicit
                    // interface implementation.
                    IInternalISerializableData s = new SerializableData.AnomalySchedule(a.AnomalyRoutineId);
                    return s.CreateDataProvider(resolver);
                }
                else
                {
                    // Reached for null and for any other item kind.
                    throw new ItemNotFoundException("存在しない繰り返し予定です");
                }
            }

            /// <inheritdoc/>
            public override ISerializableData GetSerializableData()
            {
                // Stores both parts of the occurrence key. A restore with the same pair goes
                // through Create again, which also handles finding an anomaly at that position.
                return new SerializableData.RoutineSchedule(Model.RoutineId, Model.RepeatOrder);
            }

            /// <inheritdoc/>
            public override Task DeleteAttachmentAsync(ClientAttachmentFileId id)
            {
                // The model call runs on the thread pool, and its exceptions surface through the
                // returned task.
                return Task.Run(() => Model.DeleteAttachmentFile(id));
            }

            /// <summary>
            /// 指定した範囲の予定を削除する。
            /// </summary>
            /// <param name="scope">削除範囲。</param>
            /// <returns>削除が完了した際に終了するタスク。</returns>
            private Task DeleteAsync(RoutineApplicableScope scope)
            {
                // The scope the user chose goes to the model unchanged.
                return Task.Run(() => Model.Delete(scope));
            }

            /// <summary>
            /// 添付ファイルを追加する。
            /// </summary>
            /// <param name="files">追加するファイル。</param>
            private Task AppendAttachmentFilesAsync(IReadOnlyList<IAttachmentFile> files)
            {
                // The file list is passed to the model as it is, on the thread pool.
                return Task.Run(() => Model.AppendAttachmentFiles(files));
            }
        }

        /// <summary>
        /// 通常の予定データプロバイダ。
        /// </summary>
        private class ScheduleDataProvider : GarvivikScheduleDataProviderBase<Schedule>
        {
            /// <inheritdoc/>
            /// <remarks>
            /// ファクトリメソッドでモデルを初期化して提供するので、ここでは必ず非 Null 参照。
            /// </remarks>
            protected override GarvivikCalendarInfo Calendar => _calendar ??= Model.GetCalendar();

            /// <inheritdoc/>
            // ↓ ここだけスケジュールモードから呼ばれる可能性があり、またルーティン編集モードでは表示しないので空文字列
            public override string RoutineDescription => "";

            /// <inheritdoc/>
            public override CopyCommand Copy { get; }

            /// <inheritdoc/>
            public override EditCommand Edit { get; }

            /// <inheritdoc/>
            public override ShareCommand Share { get; }

            /// <inheritdoc/>
            public override DeleteCommand Delete { get; }

            /// <inheritdoc/>
            public override AttachCommand Attach { get; }

            /// <summary>
            /// 必要になった際にのみ初期化する。
            /// </summary>
            private GarvivikCalendarInfo _calendar;

            /// <summary>
            /// <see cref="ScheduleDataProvider"/> のインスタンスを初期化する。
            /// </summary>
            private ScheduleDataProvider(Schedule model, IStringResourceResolver resolver)
                : base(model, resolver)
            {
                // Plain schedules are edited by their id alone, and the lambda reads Model when
                // the command runs.
                Edit = new EditCommand(() => new ScheduleEditViewModel.EditorParameters.NormalScheduleEdit(Model.Id));
                // NoSelection means the user gets no scope choice. The scope argument the command
                // receives is discarded, and the parameterless Model.Delete is called.
                Delete = new DeleteCommand(() => DeleteCommand.Options.NoSelection, _ => DeleteAsync());
                Share = new ShareCommand(model);
                Attach = new AttachCommand(AppendAttachmentFilesAsync);

                // This is the same construction-time stamp check as in the routine and anomaly
                // providers. A failure at copy time returns the resolved message as a LogicResult
                // failure.
                if (CanCopy)
                {
                    Copy = new CopyCommand(
                        () => Stamp == null || GarvivikApplication.Current.UserContext.StampSets.IsAvailable(Stamp.Id)
                            ? LogicResult.Success<ScheduleEditViewModel.ICreateEditorParameters>(new ScheduleEditViewModel.EditorParameters.NormalScheduleCopy(Model.Id))
                            : LogicResult.Failure<ScheduleEditViewModel.ICreateEditorParameters>(Resolver.Resolve(2131755239), null),
                        Stamp != null);
                }
                else
                {
                    Copy = CopyCommand.Hidden;
                }
            }

            /// <summary>
            /// 通常の予定データプロバイダのインスタンスを作成する。
            /// </summary>
            /// <param name="id">予定のID。</param>
            /// <param name="resolver">文字列リソースの解決を行うオブジェクト。</param>
            /// <returns>生成したインスタンス。</returns>
            /// <exception cref="ItemNotFoundException">指定した予定が見つからなかった。</exception>
            public static ScheduleDataProvider Create(ClientScheduleId id, IStringResourceResolver resolver)
            {
                // GetOrNull returns null for an unknown id, which becomes ItemNotFoundException.
                // Unlike the routine and anomaly factories, this one returns the concrete provider
                // type.
                var schedule = Schedule.GetOrNull(id) ?? throw new ItemNotFoundException($"{id} に一致する予定が見つかりませんでした。");
                return new ScheduleDataProvider(schedule, resolver);
            }

            /// <inheritdoc/>
            public override ISerializableData GetSerializableData()
            {
                // Only the schedule id is stored, so a restore re-reads the schedule through
                // Create.
                return new SerializableData.Schedule(Model.Id);
            }

            /// <inheritdoc/>
            public override Task DeleteAttachmentAsync(ClientAttachmentFileId id)
            {
                // The model call runs on the thread pool, and its exceptions surface when the task
                // is awaited.
                return Task.Run(() => Model.DeleteAttachmentFile(id));
            }

            /// <summary>
            /// 予定を削除する。
            /// </summary>
            private Task DeleteAsync()
            {
                // There is no scope to pass, because plain schedules use NoSelection.
                return Task.Run(() => Model.Delete());
            }

            /// <summary>
            /// 添付ファイルを追加する。
            /// </summary>
            /// <param name="files">追加するファイル。</param>
            private Task AppendAttachmentFilesAsync(IReadOnlyList<IAttachmentFile> files)
            {
                // The file list is handed to the model unchanged, on the thread pool.
                return Task.Run(() => Model.AppendAttachmentFiles(files));
            }
        }

        /// <summary>
        /// ビュー状態の保存と復元に使用するデータのシリアライザブル部分を表すクラス。
        /// </summary>
        public static class SerializableData
        {
            /// <summary>
            /// 通常の予定のシリアライザブルデータ。Id のみ持ち、デシリアライズで元データにアクセスして値を得る。
            /// </summary>
            [MessagePackObject]
            public class Schedule : IInternalISerializableData
            {
                /// <summary>
                /// 予定のIDを取得・設定する。
                /// </summary>
                [Key(0)]
                public ClientScheduleId Id { get; set; }

                /// <summary>
                /// <see cref="Schedule"/> のインスタンスを初期化する。（シリアライザ用）
                /// </summary>
                [Obsolete("シリアライザー専用です。", true)]
                public Schedule()
                {
                }

                /// <summary>
                /// <see cref="Schedule"/> のインスタンスを初期化する。
                /// </summary>
                public Schedule(ClientScheduleId id)
                {
                    // The parameterless constructor above is marked Obsolete as an error, so code
                    // cannot call it at compile time and only the serializer uses it. This
                    // constructor is the one for code that creates keys.
                    Id = id;
                }

                /// <summary>
                /// This is an explicit implementation of the private interface, reached from the
                /// view model's PrepareCoreAsync after its type test. The lookup happens here, so a
                /// restored key whose schedule no longer exists throws at this point.
                /// </summary>
                ScheduleDetailViewModel.IDataProvider IInternalISerializableData.CreateDataProvider(IStringResourceResolver resolver)
                {
                    return ScheduleDataProvider.Create(Id, resolver);
                }

                /// <inheritdoc/>
                public bool GetIsGarvivikCalendar() => true;
            }

            /// <summary>
            /// 繰り返し予定のシリアライザブルデータ。Id と 繰り返し内順序 のみ持ち、デシリアライズで元データにアクセスして値を得る。
            /// </summary>
            [MessagePackObject]
            public class RoutineSchedule : IInternalISerializableData
            {
                /// <summary>
                /// 予定の繰り返しIDを取得・設定する。
                /// </summary>
                [Key(0)]
                public ClientRoutineId Id { get; set; }

                /// <summary>
                /// 予定の繰り返し内順序を取得・設定する。
                /// </summary>
                [Key(1)]
                public RepeatOrder RepeatOrder { get; set; }

                /// <summary>
                /// <see cref="RoutineSchedule"/> のインスタンスを初期化する。（シリアライザ用）
                /// </summary>
                [Obsolete("シリアライザー専用です。", true)]
                public RoutineSchedule()
                {
                }

                /// <summary>
                /// <see cref="RoutineSchedule"/> のインスタンスを初期化する。
                /// </summary>
                public RoutineSchedule(ClientRoutineId id, RepeatOrder repeatOrder)
                {
                    // Key(0) and Key(1) fix the positions of Id and RepeatOrder in the MessagePack
                    // array. Renumbering them would make previously saved states decode into the
                    // wrong fields.
                    Id = id;
                    RepeatOrder = repeatOrder;
                }

                /// <summary>
                /// RoutineScheduleDataProvider.Create may return an anomaly provider when the
                /// occurrence at RepeatOrder is an AnomalySchedule.
                /// </summary>
                ScheduleDetailViewModel.IDataProvider IInternalISerializableData.CreateDataProvider(IStringResourceResolver resolver)
                {
                    return RoutineScheduleDataProvider.Create(Id, RepeatOrder, resolver);
                }

                /// <inheritdoc/>
                public bool GetIsGarvivikCalendar() => true;
            }

            /// <summary>
            /// 繰り返しによって生じた例外予定のシリアライザブルデータ。Id のみ持ち、デシリアライズで元データにアクセスして値を得る。
            /// </summary>
            [MessagePackObject]
            public class AnomalySchedule : IInternalISerializableData
            {
                /// <summary>
                /// 例外予定の繰り返し用IDを取得・設定する。
                /// </summary>
                [Key(0)]
                public ClientAnomalyRoutineId Id { get; set; }

                /// <summary>
                /// <see cref="AnomalySchedule"/> のインスタンスを初期化する。（シリアライザ用）
                /// </summary>
                [Obsolete("シリアライザー専用です。", true)]
                public AnomalySchedule()
                {
                }

                /// <summary>
                /// <see cref="AnomalySchedule"/> のインスタンスを初期化する。
                /// </summary>
                public AnomalySchedule(ClientAnomalyRoutineId id)
                {
                    // The anomaly id alone is enough for AnomalyScheduleDataProvider.Create to
                    // locate the schedule again.
                    Id = id;
                }

                /// <summary>
                /// Reached both from PrepareCoreAsync and from RoutineScheduleDataProvider.Create,
                /// which builds this key to serve an anomaly found at a routine position.
                /// </summary>
                ScheduleDetailViewModel.IDataProvider IInternalISerializableData.CreateDataProvider(IStringResourceResolver resolver)
                {
                    return AnomalyScheduleDataProvider.Create(Id, resolver);
                }

                /// <inheritdoc/>
                public bool GetIsGarvivikCalendar() => true;
            }

            /// <summary>
            /// 読み取り専用ソースの予定プロバイダのシリアライザブルデータ。
            /// </summary>
            [MessagePackObject]
            public class ReadOnlySchedule : IInternalISerializableData
            {
                /// <summary>
                /// 予定のIDを取得・設定する。
                /// </summary>
                [Key(0)]
                public Shared.ReadOnlyScheduleId Id { get; set; }

                /// <summary>
                /// <see cref="ReadOnlySchedule"/> のインスタンスを初期化する。（シリアライザ用）
                /// </summary>
                [Obsolete("シリアライザー専用です。", true)]
                public ReadOnlySchedule()
                {
                }

                /// <summary>
                /// <see cref="ReadOnlySchedule"/> のインスタンスを初期化する。
                /// </summary>
                public ReadOnlySchedule(Shared.ReadOnlyScheduleId id)
                {
                    // The id alone is enough to read the schedule again through
                    // ReadOnlySchedule.GetOrNull.
                    Id = id;
                }

                /// <summary>
                /// The resolver is not passed on, because the read-only provider never resolves
                /// strings.
                /// </summary>
                ScheduleDetailViewModel.IDataProvider IInternalISerializableData.CreateDataProvider(IStringResourceResolver resolver)
                {
                    return ReadOnlyScheduleDataProvider.Create(Id);
                }

                /// <inheritdoc/>
                public bool GetIsGarvivikCalendar() => true;
            }

            /// <summary>
            /// カレンダープロバイダ予定のシリアライザブルデータ。Id のみ持ち、デシリアライズで元データにアクセスして値を得る。
            /// </summary>
            [MessagePackObject]
            public class CalendarProviderSchedule : IInternalISerializableData
            {
                /// <summary>
                /// カレンダープロバイダインスタンスのIDを取得・設定する。
                /// </summary>
                [Key(0)]
                public CalendarProviderInstanceIdentifier Id { get; set; }

                /// <summary>
                /// 予定変更後、カレンダー・アイテムの再取得が必要か。
                /// </summary>
                [Key(1)]
                public bool RefetchItemsOnSave { get; set; }

                /// <summary>
                /// <see cref="CalendarProviderSchedule"/> のインスタンスを初期化する。（シリアライザ用）
                /// </summary>
                [Obsolete("シリアライザー専用です。", true)]
                public CalendarProviderSchedule()
                {
                }

                /// <summary>
                /// <see cref="CalendarProviderSchedule"/> のインスタンスを初期化する。
                /// </summary>
                public CalendarProviderSchedule(CalendarProviderInstanceIdentifier id, bool refetchItemsOnSave)
                {
                    // The refetch flag travels with the identifier, so a restored screen keeps the
                    // same refetch behavior.
                    Id = id;
                    RefetchItemsOnSave = refetchItemsOnSave;
                }

                ScheduleDetailViewModel.IDataProvider IInternalISerializableData.CreateDataProvider(IStringResourceResolver resolver)
                {
                    // A restore rebuilds the provider from the schedule's current state. It
                    // therefore lands again in the read-only, sync-unfinished or normal command
                    // set according to how the schedule is now, not how it was when the state was
                    // saved.
                    return CalendarProviderScheduleDataProvider.Create(Id, resolver, RefetchItemsOnSave);
                }

                /// <inheritdoc/>
                public bool GetIsGarvivikCalendar() => false;
            }
        }

        #pragma warning disable CA1034 // ネストされた型を含む型を可視にする
        /// <summary>
        /// コマンドの表示状態。
        /// </summary>
        public enum CommandVisibility
        {
            /// <summary>
            /// 表示している、操作が可能。
            /// </summary>
            Enabled,

            /// <summary>
            /// 非表示にしている。
            /// </summary>
            Hidden
        }
        #pragma warning restore CA1034

        /// <summary>
        /// ユーザーが操作可能なコマンド。
        /// </summary>
        public interface ICommands
        {
            /// <summary>
            /// スケジュールを複製するコマンドを取得する。
            /// </summary>
            [NotNull]
            CopyCommand Copy { get; }

            /// <summary>
            /// スケジュールを編集するコマンドを取得する。
            /// </summary>
            [NotNull]
            EditCommand Edit { get; }

            /// <summary>
            /// スケジュールを共有するコマンドを取得する。
            /// </summary>
            [NotNull]
            ShareCommand Share { get; }

            /// <summary>
            /// スケジュールを削除するコマンドを取得する。
            /// </summary>
            [NotNull]
            DeleteCommand Delete { get; }

            /// <summary>
            /// スケジュールの添付ファイル追加コマンドを取得する。
            /// </summary>
            [NotNull]
            AttachCommand Attach { get; }

            /// <summary>
            /// 添付ファイルを削除する。
            /// </summary>
            /// <param name="id">対象ファイルのID。</param>
            /// <returns>削除完了後に終了するタスク。</returns>
            Task DeleteAttachmentAsync(ClientAttachmentFileId id);
        }

        /// <summary>
        /// 表示するデータを取得する。
        /// </summary>
        private interface IData
        {
            /// <summary>
            /// 予定のタイトルを取得する。
            /// </summary>
            [NotNull]
            string Title { get; }

            /// <summary>
            /// 予定のカレンダー名を取得する。
            /// </summary>
            [NotNull]
            string CalendarName { get; }

            /// <summary>
            /// 予定のカレンダーの色を取得する。
            /// </summary>
            Color CalendarColor { get; }

            /// <summary>
            /// 予定の開始日時を取得する。
            /// </summary>
            UserDateTime StartsAt { get; }

            /// <summary>
            /// 予定の終了日時を取得する。
            /// </summary>
            UserDateTime EndsAt { get; }

            /// <summary>
            /// 終日かどうかの値を取得する。
            /// </summary>
            bool IsAllday { get; }

            /// <summary>
            /// 予定のスタンプを取得する。スタンプがない場合は Null。
            /// </summary>
            GarvivikStamp Stamp { get; }

            /// <summary>
            /// ラベル名を取得する。
            /// </summary>
            string LabelName { get; }

            /// <summary>
            /// ラベルの表示色を取得する。
            /// </summary>
            Color? LabelColor { get; }

            /// <summary>
            /// 通知の概要を取得する。
            /// </summary>
            string ReminderDescription { get; }

            /// <summary>
            /// 反復の概要を取得する。
            /// </summary>
            string RoutineDescription { get; }

            /// <summary>
            /// 場所を取得する。
            /// </summary>
            string Location { get; }

            /// <summary>
            /// ユーザーのコメントを取得する。
            /// </summary>
            string Comment { get; }

            /// <summary>
            /// 予定に添付されているファイル一覧を取得する。
            /// </summary>
            [NotNull]
            IReadOnlyList<AttachmentFileListItem> AttachmentFiles { get; }
        }

        /// <summary>
        /// データプロバイダ。
        /// </summary>
        private interface IDataProvider
        {
            /// <summary>
            /// 表示するデータを取得する。
            /// </summary>
            [NotNull]
            IData Data { get; }

            /// <summary>
            /// ユーザーに対して公開するコマンドを取得する。
            /// </summary>
            ICommands Commands { get; }

            /// <summary>
            /// ビュー状態を保存するために必要なデータを取得する。
            /// </summary>
            /// <returns>保存対象データ。</returns>
            [NotNull]
            ISerializableData GetSerializableData();
        }

        /// <summary>
        /// データプロバイダを作成可能なシリアライザブルデータ。
        /// </summary>
        private interface IInternalISerializableData : ISerializableData
        {
            /// <summary>
            /// データプロバイダを生成する。
            /// </summary>
            /// <param name="resolver">文字列リソース解決。</param>
            /// <returns>生成したデータプロバイダ。</returns>
            IDataProvider CreateDataProvider(IStringResourceResolver resolver);
        }

        /// <summary>
        /// 状態の保存と復元に使用するデータのシリアライザブル部分を表すインターフェイス。
        /// </summary>
        /// <remarks>
        /// <para>
        /// キーに相当するIDの種類の違いで型を変えて対応する。直列化はユニオン型で直列化する。
        /// </para>
        /// </remarks>
        #pragma warning disable CA1040
        [MessagePack.Union(0, typeof(SerializableData.Schedule))]
        [MessagePack.Union(1, typeof(SerializableData.RoutineSchedule))]
        [MessagePack.Union(2, typeof(SerializableData.AnomalySchedule))]
        [MessagePack.Union(3, typeof(SerializableData.ReadOnlySchedule))]
        [MessagePack.Union(4, typeof(SerializableData.CalendarProviderSchedule))]
        public interface ISerializableData
        {
            /// <summary>
            /// データがアプリ独自のカレンダー上のデータなら true を返す。
            /// </summary>
            /// <returns>データがアプリ独自のカレンダー上のデータなら true、それ以外は false。</returns>
            bool GetIsGarvivikCalendar();
        }
        #pragma warning restore CA1040
    }
}
