/*
 * Public editor facade for one item. It owns the ScheduleEditStatus that every provider shares,
 * exposes its fields as reactive properties, and forwards every change, check and save to the
 * current provider. Providers are installed through WithProvider, which also follows each swap a
 * provider requests and signals ProviderChanged. RequestSave validates through the provider and
 * returns a save object that either offers the provider's scopes or saves with All. The static
 * Edit methods load the stored item and pick the provider by its kind.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reactive;
using System.Reactive.Subjects;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using System.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public partial class ScheduleEditor : ICalendarItemEditor
    {
        #region Messages
        /// <summary>
        /// User-facing texts that the providers attach to failed or warning LogicResults.
        /// </summary>
        public static class Messages
        {
            public static string RoutineDifferentDateAttention =>
                "日付をまたぐ行動を繰り返すことはできません。";

            public static string CannotChangeOnSameTimeAttention =>
                "同時に編集できない条件となっています。編集項目を減らしてお試しください。";

            public static string IndependentCannotChangeRoutineAttention =>
                "繰り返しの変更は、過去に編集したことのない繰り返し行動から編集できます。";

            public static string InvisibleScheduleAttention =>
                "予定を表示したい場合は設定からカレンダー(色)を表示状態にしてください。";
        }
        #endregion

        #region Class
        public class SaveResult
        {
            /// <summary>
            /// Set from the save outcome by the Garvivik providers, while the external providers
            /// pass on their editor's data.
            /// </summary>
            public bool RequireClose { get; }

            public SaveResult(bool requireClose) => RequireClose = requireClose;
        }
        #endregion

        #region IParameters
        /// <summary>
        /// Editing parameters add a factory that turns attachment list items into attachment files.
        /// </summary>
        public interface IEditingParameters : IParameters
        {
            Func<AttachmentFileListItem, IAttachmentFile> AttachmentFileFactory { get; }
        }
        /// <summary>
        /// Keyed by external calendar type. An empty dictionary keeps Garvivik creation on Garvivik
        /// calendars.
        /// </summary>
        public interface ICreationContext
        {
            IReadOnlyDictionary<ExternalCalendarType, IExternalScheduleCreator> ExternalScheduleEditors { get; }
        }
        public interface IParameters
        {
            [NotNull]
            ScheduleDisplayTexts DisplayTexts { get; }
        }
        /// <summary>
        /// Parameters for creating a new item.
        /// </summary>
        public interface ICreationParameters : IParameters, ICreationContext
        {
        }
        /// <summary>
        /// Parameters for copying an existing item into a new one.
        /// </summary>
        public interface ICopyingParameters : ICreationParameters, IEditingParameters
        {
        }
        #endregion

        #region Condition
        /// <summary>
        /// These read the current provider, so their values can change after a swap.
        /// </summary>
        public bool IsDirty => _provider.IsDirty;
        public bool IsEdit => _provider.IsEdit;
        public ScheduleEditProperties AvailableProperties => _provider.AvailableProperties;
        /// <summary>
        /// Signals every provider registration, including the first one.
        /// </summary>
        public IObservable<Unit> ProviderChanged => _providerChanged;
        #endregion

        #region Propety
        /// <summary>
        /// Pushed by InvokeIdChanged with the save outcome and the family id a save produced.
        /// </summary>
        readonly Subject<(bool isSavingAndSucceeded, ScheduleFamilyId id)> _idChanged
            = new Subject<(bool, ScheduleFamilyId)>();

        /// <summary>
        /// Shared with every provider through ProviderBase.Status.
        /// </summary>
        readonly ScheduleEditStatus _status;
        /// <summary>
        /// Set to true by templates, history and some factory paths, and copied by CopyFrom.
        /// </summary>
        readonly ReactiveProperty<bool> _showDetail = new ReactiveProperty<bool>();
        /// <summary>
        /// Passed to GeneralValidator by the Garvivik providers.
        /// </summary>
        readonly ScheduleDisplayTexts _displayTexts;  // 親との共有で問題ないはず

        /// <summary>
        /// スケジュール編集のプロバイダを取得します．
        /// Observable プロパティではないため，
        /// プロバイダの変更によるパネルの変更を行うには，
        /// <see cref="ProviderChanged"/> を購読してしてください．
        /// </summary>
        ProviderBase _provider;

        /// <summary>
        /// <see cref="ProviderChanged"/> の実体です．
        /// </summary>
        readonly Subject<Unit> _providerChanged = new Subject<Unit>();

        [NotNull]
        public IReactiveProperty<bool> ShowDetail => _showDetail;

        [NotNull]
        public IReactiveProperty<string> Title => _status.Title;
        [NotNull]
        public IReadOnlyReactiveProperty<bool> CanSave => _status.CanSave;

        [NotNull]
        public IReadOnlyReactiveProperty<IWritableCalendar> Calendar => _status.Calendar;
        [NotNull]
        public IReadOnlyReactiveProperty<bool> IsAllday => _status.IsAllday;
        [NotNull]
        public IReadOnlyReactiveProperty<EditorScheduleTerm> DateTimes => _status.DateTimes;

        [NotNull]
        public IReadOnlyReactiveProperty<Stamp> Stamp => _status.Stamp;
        [NotNull]
        public IReadOnlyReactiveProperty<CalendarLabel> Label => _status.Label;
        [NotNull]
        public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> Reminders => _status.Reminders;

        [NotNull]
        public IReadOnlyReactiveProperty<RoutineParameters> Routine => _status.Routine;

        [NotNull]
        public IReactiveProperty<string> Location => _status.Location;
        [NotNull]
        public IReactiveProperty<string> Comment => _status.Comment;

        [NotNull]
        public IList<IAttachmentFile> AttachmentFiles => _status.AttachmentFiles;
        /// <summary>
        /// These explicit members let CopyFrom read another editor's status and detail flag.
        /// </summary>
        ICalendarItemCreationStatus ICalendarItemEditor.Status => _status;
        bool ICalendarItemEditor.ShowDetail => _showDetail.Value;
        #endregion

        #region Ctor
        ScheduleEditor(ScheduleEditStatus status, [NotNull] IParameters parameters)
        {
            // A null status, as in the external Edit, starts from a default instance.
            _status = status ?? new ScheduleEditStatus();
            _displayTexts = parameters.DisplayTexts;
        }
        #endregion

        #region Method
        /// <summary>
        /// Each call reads _provider at the moment it runs, so it reaches whichever provider is
        /// current.
        /// </summary>
        public LogicResult ChangeIsAllday(bool isAllday) => _provider.ChangeIsAllday(isAllday);
        public LogicResult ChangeDateTimes(bool isAllday, EditorScheduleTerm dateTimes) => _provider.ChangeDateTimes(isAllday, dateTimes);

        public LogicResult GetCanChangeCalendar() => _provider.GetCanChangeCalendar();

        /// <summary>
        /// <paramref name="type"/> が <see cref="CalendarType.Garvivik"/> のとき，<paramref name="id"/> は<see cref="ClientCalendarId"/>である必要があります．
        /// <paramref name="type"/> が <see cref="CalendarType.External"/> のとき，<paramref name="id"/> は<see cref="ClientExternalCalendarId"/>である必要があります．
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public LogicResult ChangeCalendar(CalendarType type, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> id)
            => _provider.ChangeCalendar(type, id);

        /// <summary>
        /// On success the data is the Garvivik calendar id whose labels may be chosen. External and
        /// non-Garvivik calendars always fail here.
        /// </summary>
        public LogicResult<ClientCalendarId> GetCanChangeLabel() => _provider.GetCanChangeLabel();
        public LogicResult ChangeLabel(ClientCalendarLabelDefinitionId id) => _provider.ChangeLabel(id);
        public void ChangeReminders(ImmutableSortedSet<ReminderSelection> reminders) => _provider.ChangeReminders(reminders);

        public LogicResult GetCanChangeRoutine() => _provider.GetCanChangeRoutine();
        public LogicResult ChangeRoutine(RoutineParameters parameters) => _provider.ChangeRoutine(parameters);

        /// <summary>テンプレートを適用させます．</summary>
        /// <param name="template"></param>
        /// <returns>
        /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
        /// このエディターはサポートしていない本体テンプレートです．
        /// </returns>
        public LogicResult ApplyTemplate(ScheduleTemplateItem template)
        {
            // Details are shown even when applying fails.
            _showDetail.Value = true;
            return _provider.ApplyTemplate(template);
        }

        /// <summary>履歴を適用させます．</summary>
        /// <param name="history"></param>
        /// <returns>
        /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
        /// このエディターはサポートしていない履歴です．
        /// </returns>
        public LogicResult ApplyHistory(ScheduleHistoryItemBase history)
        {
            // Details are shown even when applying fails.
            _showDetail.Value = true;
            return _provider.ApplyHistory(history);
        }

        /// <summary>保存の要求をします．</summary>
        /// <returns>
        /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
        /// 入力に誤りがあります．
        /// </returns>
        [NotNull]
        public LogicResult<IScheduleSave> RequestSave()
        {
            var result = _provider.Validate();
            // A validation failure returns no save object.
            if (!result.IsSucceeded) return result.OfType<IScheduleSave>(default);
            // Read after validation, from the provider current at this moment.
            var selectableScopes = _provider.SelectableScopes;
            // Each selection calls Save on _provider only when invoked, so a provider swapped in
            // after this call performs the save with the chosen scope.
            IScheduleSave save = selectableScopes.RequireSelection
                ? (IScheduleSave)new SelectableScheduleSave(selectableScopes.SelectableScopes
                    .Select(x => new SelectableScheduleSave.Selection(x, () => _provider.Save(x))))
                : new SimpleScheduleSave(() => _provider.Save(RoutineApplicableScope.All));

            return LogicResult.Success(save);
        }
        #endregion

        #region Copy
        /// <summary>
        /// この editor に指定された editor の中身をコピーします。
        /// 作成直後にのみ呼ぶことを想定しています。
        /// </summary>
        /// <param name="editor"></param>
        internal void CopyFrom(ICalendarItemEditor editor)
        {
            var status = editor.Status;
            // The order depends on whether the routine can change now. If it can, the routine goes
            // first, which may swap providers, and the dates then reach the new provider. If not,
            // for instance because the current term spans days, the dates go first, so a one-day
            // term can make the routine change possible afterwards. On Garvivik providers the
            // check itself may disable repetition.
            if (_provider.GetCanChangeRoutine().IsSucceeded)
            {
                _provider.ChangeRoutine(status.Routine);
                _provider.ChangeDateTimes(status.IsAllday, new EditorScheduleTerm(status.StartsAt, status.EndsAt));
            }
            else
            {
                _provider.ChangeDateTimes(status.IsAllday, new EditorScheduleTerm(status.StartsAt, status.EndsAt));
                _provider.ChangeRoutine(status.Routine);
            }
            // Text fields, reminders and attachments follow after the term and routine.
            _provider.Refer(status);
            // The detail flag is copied from the source editor.
            _showDetail.Value = editor.ShowDetail;
        }
        #endregion

        /// <summary>
        /// Called by the Garvivik edit and conversion providers after saving.
        /// </summary>
        private void InvokeIdChanged(bool isSavingAndSucceeded, ScheduleFamilyId id)
            => _idChanged.OnNext((isSavingAndSucceeded, id));

        /// <summary>
        /// プロバイダをセットします．
        /// </summary>
        /// <param name="providerSelector"></param>
        /// <returns></returns>
        ScheduleEditor WithProvider([NotNull]Func<ScheduleEditor, ProviderBase> providerSelector)
        {
            // The selector receives this editor because providers need it in their constructors.
            RegisterProvider(providerSelector(this));
            return this;

            // 繰り返しロジックは ProviderChangeRequested 中でプロバイダを差し替えるため，
            // 差し替わったプロバイダもこのロジックを通して登録されなければならない
            // そのため，メソッドを使って循環させざるを得ない
            void RegisterProvider(ProviderBase provider)
            {
                // Replaced before the handler is attached, so the field always names the provider
                // whose events are followed.
                _provider = provider;
                _provider.ProviderChangeRequested += Handler;
                // The Subject does not replay, so only subscribers present at that moment are
                // notified.
                _providerChanged.OnNext(Unit.Default);
            }
            void Handler(ProviderBase provider)
            {
                // The old provider is unsubscribed first, so only the current provider can request
                // swaps.
                _provider.ProviderChangeRequested -= Handler;
                RegisterProvider(provider);
            }
        }


        /// <summary>
        /// Garvivik の予定を編集します．
        /// </summary>
        /// <param name="id"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static ScheduleEditor Edit(ClientScheduleId id, IEditingParameters parameters)
        {
            var data = Schedule.GetOrNull(id);
            // A missing schedule throws InvalidOperationException instead of returning an editor.
            if (data == null) throw new InvalidOperationException($"Schedule ID '{id}' の予定が見つかりませんでした。");
            return new ScheduleEditor(new ScheduleEditStatus(data, parameters.AttachmentFileFactory), parameters)
                .WithProvider(x => new ScheduleEditProvider(x, data));
        }

        /// <summary>
        /// Garvivik の繰り返し行動もしくは本日だけの変更を編集します．
        /// </summary>
        /// <param name="id"></param>
        /// <param name="repeatOrder"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static ScheduleEditor Edit(ClientRoutineId id, RepeatOrder repeatOrder, IEditingParameters parameters)
        {
            // Fully qualified because the editor's own Routine property would otherwise be found
            // first.
            var routine = Garvivik.Client.Logics.Domains.Calendar.Routine.GetItemOrNull(id, repeatOrder);

            // A plain occurrence gets the routine edit provider, and a changed occurrence gets the
            // anomaly provider.
            if (routine is RoutineScheduleItem plane)
            {
                // 通常の繰り返し予定の編集
                return new ScheduleEditor(new ScheduleEditStatus(plane, parameters.AttachmentFileFactory), parameters)
                    .WithProvider(x => new RoutineScheduleEditProvider(x, plane));
            }
            if (routine is AnomalySchedule anomaly)
            {
                // 本日は予定が違うのでそれに関しての変更
                return new ScheduleEditor(new ScheduleEditStatus(anomaly, parameters.AttachmentFileFactory), parameters)
                    .WithProvider(x => new AnomalyScheduleEditProvider(x, anomaly));
            }
            // Any other result, including null, throws.
            throw new InvalidOperationException($"Schedule ID '{id}' の繰り返し予定が見つかりませんでした。");
        }

        /// <summary>
        /// Garvivik の繰り返し例外行動の変更を編集します．
        /// </summary>
        /// <param name="id"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static ScheduleEditor Edit(ClientAnomalyRoutineId id, IEditingParameters parameters)
        {
            var routine = Garvivik.Client.Logics.Domains.Calendar.Routine.GetItemOrNull(id);
            // Only an anomaly is accepted for an anomaly id.
            if (!(routine is AnomalySchedule anomaly)) throw new InvalidOperationException($"Schedule ID '{id}' の繰り返し例外予定が見つかりませんでした。");
            return new ScheduleEditor(new ScheduleEditStatus(anomaly, parameters.AttachmentFileFactory), parameters)
                .WithProvider(x => new AnomalyScheduleEditProvider(x, anomaly));
        }


        /// <summary>
        /// 外部カレンダーの予定を編集します．
        /// </summary>
        /// <param name="externalEditor"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static ScheduleEditor Edit(IExternalScheduleEditor externalEditor, IEditingParameters parameters)
            => new ScheduleEditor(null, parameters)
                .WithProvider(x => new ExternalScheduleEditProvider(x, externalEditor));
    }
}
