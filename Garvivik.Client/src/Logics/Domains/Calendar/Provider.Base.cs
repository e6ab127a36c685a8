/*
 * Abstract base of every provider. Public methods wrap the Core methods, and the change methods
 * hand their GetCan check and the Core call to EditorHelper.IfSucceeded. All providers of one
 * editor read and write the editor's single ScheduleEditStatus, so a provider can be swapped
 * mid-edit without copying anything. A swap is requested by raising ProviderChangeRequested, which
 * ScheduleEditor handles by subscribing to whichever provider is current. Save wraps SaveCore and
 * sends an analytics event on success.
 */
using System;
using System.Collections.Immutable;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using System.Linq;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Shared.Collections.Generic;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        /// <summary>
        /// Holds no edit data itself, only the editor. Derived providers add the loaded item or an
        /// external editor.
        /// </summary>
        abstract class ProviderBase
        {
            /// <summary>そのプロバイダで編集可能なプロパティの情報を取得します．</summary>
            public abstract ScheduleEditProperties AvailableProperties { get; }

            /// <summary>
            /// 任意のスケジュールをバラバラにした繰り返し予定などの
            /// まとめて編集できるものがあった場合，
            /// どこまでの同期を要求するかを取得します．
            /// </summary>
            public abstract RoutineApplicableScopeOptions SelectableScopes { get; }

            /// <summary>保存されていない変更があるか取得します．</summary>
            public bool IsDirty => IsScheduleDirty || IsAttachmentDirty;

            #region Abstract Property
            /// <summary>既存の予定の編集か取得します．</summary>
            public abstract bool IsEdit { get; }

            /// <summary>編集するカレンダーの種類を取得します．</summary>
            protected abstract CalendarType CalendarType { get; }

            /// <summary>
            /// スケジュールが変更されているか取得します．
            /// </summary>
            protected abstract bool IsScheduleDirty { get; }

            /// <summary>
            /// 添付が変更されているか取得します．
            /// </summary>
            protected abstract bool IsAttachmentDirty { get; }
            #endregion

            #region abstract Method
            /// <summary>開始・終了日時の変更を要求します．</summary>
            /// <returns>
            /// 要求が処理されました．
            /// </returns>
            protected abstract LogicResult ChangeDateTimesCore(bool isAllday, EditorScheduleTerm dateTimes);

            /// <summary>カレンダー変更の可否を問い合わせます．</summary>
            protected abstract LogicResult GetCanChangeCalendarCore();
            /// <summary>カレンダーの変更を要求します．</summary>
            protected abstract LogicResult ChangeCalendarCore(CalendarType type, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> id);

            /// <summary>ラベル変更の可否を問い合わせます．</summary>
            protected abstract LogicResult<ClientCalendarId> GetCanChangeLabelCore();
            /// <summary>ラベルの変更を要求します．</summary>
            protected abstract LogicResult ChangeLabelCore(ClientCalendarLabelDefinitionId id);

            /// <summary>繰り返しに関する変更の可否を問い合わせます．</summary>
            protected abstract LogicResult GetCanChangeRoutineCore();
            /// <summary>繰り返しの変更を要求します．</summary>
            protected abstract LogicResult ChangeRoutineCore(RoutineParameters parameters);

            /// <summary>テンプレートの適用を要求します．</summary>
            protected abstract LogicResult ApplyTemplateCore(ScheduleTemplateItem template);

            /// <summary>履歴の適用を要求します．</summary>
            protected abstract LogicResult ApplyHistoryCore(ScheduleHistoryItemBase history);

            /// <summary>保存時の検査を要求します．</summary>
            /// <returns>
            /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
            /// 入力に誤りがあります．
            /// </returns>
            protected abstract LogicResult ValidateCore();

            /// <summary>
            /// Writes the edit with the given scope. RequestSave passes RoutineApplicableScope.All
            /// when the provider needs no selection.
            /// </summary>
            protected abstract LogicResult<SaveResult> SaveCore(RoutineApplicableScope scope);
            #endregion

            #region Event
            /// <summary>
            /// プロバイダを変更することを要求するときに発生します．
            /// </summary>
            public event Action<ProviderBase> ProviderChangeRequested;
            #endregion

            #region Propety
            /// <summary>
            /// Used to reach Status, raise id changes and re-enter the editor after a swap.
            /// </summary>
            [NotNull]
            protected ScheduleEditor Editor { get; }

            /// <summary>
            /// Read from the editor on each access, so the new provider after a swap sees the same
            /// instance.
            /// </summary>
            [NotNull]
            internal ScheduleEditStatus Status => Editor._status;
            #endregion

            #region Ctor
            protected ProviderBase([NotNull]ScheduleEditor editor)
            {
                Editor = editor;
            }
            #endregion

            #region Public Method

            #region ChangeDateTimes
            /// <summary>作成の開始・終了日時を変更します．</summary>
            /// <returns>
            /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
            /// プロパティの変更に失敗しました．
            /// </returns>
            public LogicResult ChangeIsAllday(bool isAllday) => ChangeDateTimes(isAllday, Status.DateTimes.Value);
            /// <summary>
            /// ChangeIsAllday reuses the current term, so switching the flag still passes through
            /// the provider's term rules.
            /// </summary>
            public LogicResult ChangeDateTimes(bool isAllday, EditorScheduleTerm dateTimes) => ChangeDateTimesCore(isAllday, dateTimes);
            #endregion

            #region ChangeCalendar
            /// <summary>カレンダーの変更可否を問い合わせます．</summary>
            /// <returns>
            /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
            /// カレンダーを変更できません．
            /// </returns>
            public LogicResult GetCanChangeCalendar() => GetCanChangeCalendarCore();
            /// <summary>
            /// GetCanChangeCalendar is evaluated before EditorHelper.IfSucceeded receives it, while
            /// ChangeCalendarCore is deferred in a lambda.
            /// </summary>
            public LogicResult ChangeCalendar(CalendarType type, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> id)
                => EditorHelper.IfSucceeded(GetCanChangeCalendar(), () => ChangeCalendarCore(type, id));
            #endregion

            #region ChangeLabel
            /// <summary>ラベルの変更可否を問い合わせます．</summary>
            /// <returns>
            /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
            /// ラベルを変更できません．
            /// </returns>
            public LogicResult<ClientCalendarId> GetCanChangeLabel() => GetCanChangeLabelCore();
            /// <summary>
            /// The label check also yields the calendar id, which the ChangeLabelCore
            /// implementations ask for again.
            /// </summary>
            public LogicResult ChangeLabel(ClientCalendarLabelDefinitionId id)
                => EditorHelper.IfSucceeded(GetCanChangeLabel(), () => ChangeLabelCore(id));
            #endregion

            #region ChangeRoutine
            /// <summary>繰り返しの変更可否を問い合わせます．</summary>
            /// <returns>
            /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
            /// 繰り返しを変更できません．
            /// </returns>
            public LogicResult GetCanChangeRoutine() => GetCanChangeRoutineCore();

            /// <summary>繰り返しの変更を要求します．</summary>
            /// <returns>
            /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
            /// 繰り返しを変更できません．
            /// </returns>
            public LogicResult ChangeRoutine(RoutineParameters parameters)
                => EditorHelper.IfSucceeded(GetCanChangeRoutine(), () => ChangeRoutineCore(parameters));
            #endregion

            #region ChangeReminder
            /// <summary>リマインダーの変更を要求します．</summary>
            public void ChangeReminders(ImmutableSortedSet<ReminderSelection> reminders) => Status.UpdateReminders(reminders);
            #endregion

            #region Template
            /// <summary>テンプレートを適用させます．</summary>
            /// <param name="template"></param>
            /// <returns>
            /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
            /// このエディターはサポートしていない本体テンプレートです．
            /// </returns>
            public LogicResult ApplyTemplate(ScheduleTemplateItem template) => ApplyTemplateCore(template);
            #endregion

            #region History
            /// <summary>履歴を適用させます．</summary>
            /// <param name="history"></param>
            /// <returns>
            /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
            /// このエディターはサポートしていない履歴です．
            /// </returns>
            public LogicResult ApplyHistory(ScheduleHistoryItemBase history) => ApplyHistoryCore(history);
            #endregion

            #region Save
            /// <summary>保存前の検査を要求します．</summary>
            /// <returns>
            /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
            /// 入力に誤りがあります．
            /// </returns>
            public LogicResult Validate() => ValidateCore();

            /// <summary>保存を要求します．</summary>
            /// <returns>
            /// <see cref="LogicResult.IsSucceeded"/> が false のとき，
            /// 変更の保存に失敗しました．
            /// </returns>
            public LogicResult<SaveResult> Save(RoutineApplicableScope scope)
            {
                // There is no validation here. RequestSave validates before handing out the save
                // object, and several SaveCore implementations validate again.
                var result = SaveCore(scope);

                // Failed saves send no event.
                if (result.IsSucceeded)
                {
                    // Creation events describe Status as it stands after SaveCore, while edits
                    // send a ScheduleUpdated with no details.
                    var trackEvent = !IsEdit
                        ? new ScheduleCreated(
                            Status.Calendar.Value.CalendarType == CalendarType.Garvivik,
                            Status.Title.Value.Length,
                            Status.IsAllday.Value,
                            !string.IsNullOrEmpty(Status.Location.Value),
                            Status.Comment.Value.Length,
                            Status.Routine.Value.IsEnabled,
                            Status.AttachmentFiles.Count)
                        : (IAnalyticsTrackEvent)new ScheduleUpdated();

                    GarvivikApplication.Current.AnalyticsTracker.TrackEvent(trackEvent);
                }

                return result;
            }
            #endregion

            #region Refer
            /// <summary>
            /// 参考情報を設定します．
            /// </summary>
            /// <param name="status"></param>
            public void Refer(ICalendarItemCreationStatus status)
            {
                // The reminder lists for timed and all-day items are handed to Status before the
                // text fields.
                Status.Refer(status.ScheduleReminders, status.AlldayReminders);

                // Text fields are overwritten unconditionally, including with null.
                Status.Title.Value = status.Title;
                Status.Location.Value = status.Location;
                Status.Comment.Value = status.Comment;

                // Attachments are replaced, not merged.
                Status.AttachmentFiles.Clear();
                Status.AttachmentFiles.AddRange(status.AttachmentFiles);
            }
            #endregion
            #endregion

            #region Method
            /// <summary>
            /// <see cref="ProviderChangeRequested"/> を発生させます．
            /// </summary>
            /// <param name="provider"></param>
            protected void RaiseProviderChanged([NotNull]ProviderBase provider)
                => ProviderChangeRequested?.Invoke(provider);
            #endregion
        }
    }
}
