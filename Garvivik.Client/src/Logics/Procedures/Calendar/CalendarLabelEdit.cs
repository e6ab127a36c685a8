/*
 * Edits one calendar label: it loads or prepares its name and color, saves them as a new or
 * existing label definition, and deletes a label together with what depends on it. The constructor
 * only records the ids and wires the save check against InitialName and InitialColor, so
 * Initialize must run before the initial values are meaningful. Save validates the name, writes in
 * a transaction and reloads the application's calendar set items. Delete activates the inbox label
 * on affected schedules and removes the label in one transaction, then repoints default settings,
 * removes schedule templates and reloads, each in later steps.
 */
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Garvivik.Client.Logics.Procedures.Calendar
{
    /// <summary>
    /// カレンダーラベル編集のビジネスロジック。
    /// </summary>
    public class CalendarLabelEdit : ProcedureBase
    {
        /// <summary>
        /// 編集するカレンダーのID
        /// </summary>
        private readonly ClientCalendarId _calendarId;
        /// <summary>保存可能かどうか</summary>
        private readonly IReadOnlyReactiveProperty<bool> _canSave;
        /// <summary>ID</summary>
        public ClientCalendarLabelDefinitionId? Id { get; }
        /// <summary>名前の初期値</summary>
        public string InitialName { get; private set; } = "";
        /// <summary>色の初期値</summary>
        public Color InitialColor { get; private set; }
        /// <summary>名前が編集可能かどうか</summary>
        private bool CanEditName { set; get; }
        /// <summary>削除可能かどうか</summary>
        public bool CanDelete { get; private set; }
        /// <summary>標準スタンプかどうか</summary>
        private bool IsStamp { set; get; }
        /// <summary>名前</summary>
        public IReactiveProperty<string> CurrentName { get; } = new ReactiveProperty<string>();
        /// <summary>色</summary>
        public IReactiveProperty<Color> CurrentColor { get; } = new ReactiveProperty<Color>();

        /// <summary>
        /// Passed to GeneralValidator.ValidateText as the field name when CreateOrUpdate validates
        /// the label name.
        /// </summary>
        private string _currentNameDisplayName = "ラベル名";
        /// <summary>
        /// 表示に用いる名前
        /// </summary>
        public string CurrentNameDisplayName => _currentNameDisplayName;

        /// <summary>
        /// デフォルトカレンダーのカレンダーラベルの編集ビジネスロジックを生成します。
        /// </summary>
        /// <param name="labelId"></param>
        public CalendarLabelEdit(ClientCalendarLabelDefinitionId? labelId)
            : this(GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxCalendarId, labelId)
        { }

        /// <summary>
        /// カレンダー項目ラベル編集のビジネスロジックを生成する。
        /// </summary>
        /// <param name="calendarId"></param>
        /// <param name="labelId"></param>
        public CalendarLabelEdit(ClientCalendarId calendarId, ClientCalendarLabelDefinitionId? labelId)
        {
            // True only when the name is non-empty and either the name or the color differs from
            // its initial value; the lambda reads InitialName and InitialColor each time it runs,
            // so it follows the values Initialize sets later.
            var isValid = CurrentName
                .CombineLatest(
                    CurrentColor,
                    (name, color) => !string.IsNullOrEmpty(name) && (name != InitialName || color != InitialColor)
                );
            _calendarId = calendarId;
            Id = labelId;
            _canSave = new ReadOnlyReactiveProperty<bool>(isValid);
        }

        /// <summary>
        /// 初期設定を行う。
        /// </summary>
        public void Initialize()
        {
            // ラベルの編集情報をロードする
            if (Id is ClientCalendarLabelDefinitionId labelId)
            {
                using (var repo = DbRepositories.LabelEdit())
                {
                    var labelEditBundle = repo.GetById(labelId);
                    var item = new LabelEditItem(labelEditBundle);
                    // Edit and delete permissions come from LabelEditItem, built from the stored
                    // bundle.
                    CanEditName = item.CanEditName;
                    CanDelete = item.CanDelete;
                    // InitialName is assigned before CurrentName.Value, so when the name change
                    // reaches the save check it already compares against the loaded name.
                    CurrentName.Value = InitialName = item.Name;
                    CurrentColor.Value = InitialColor = item.Color;
                    // IsStamp is taken from the Stamp attribute flag of the stored definition.
                    IsStamp = labelEditBundle.Data.Attributes.HasFlag(CalendarLabelDefinitionAttributes.Stamp);
                }
            }
            else
            {
                Color color;
                IReadOnlyList<Color> colors;
                using (var repo = DbRepositories.LabelEdit())
                {
                    // Colors already used by labels of this calendar, so a new label can be given
                    // a different one.
                    colors = repo.GetAllCalendarLabels(_calendarId)
                        .ConvertAll(item => new LabelEditItem(item).Color);
                }
                // A new label always has an editable name, cannot be deleted and is not a stamp.
                CanEditName = true;
                CanDelete = false;
                CurrentName.Value = InitialName = "";
                // Takes the first standard color not in colors after Shuffle; the cast to Color?
                // makes FirstOrDefault return null when every standard color is taken, and then
                // KnownColors.StandardColors.RandomOne() supplies the color.
                CurrentColor.Value = InitialColor =
                    color = KnownColors.StandardColors
                        .Except(colors)
                        .Shuffle()
                        .Cast<Color?>()
                        .FirstOrDefault() ?? KnownColors.StandardColors.RandomOne();
                IsStamp = false;
            }
        }

        /// <summary>
        /// 使われているラベルの色の一覧を取得する。
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Color> GetUsedCalendarLabelColors()
        {
            using (var repo = DbRepositories.ColorSelection())
            {
                // When editing, this label's own row is excluded so its current color does not
                // count as taken. Distinct applies only to label colors; read-only calendar colors
                // from CalendarSetItems are appended afterwards without deduplication.
                return repo.GetCalendarLabels()
                    .Where(x => Id == null || x.CalendarLabelDefinitionId != Id)
                    .Select(x => x.Color)
                    .Distinct()
                    .Concat(GarvivikApplication.Current.Calendar.CalendarSetItems.GetSources<ReadOnlyCalendarId, GarvivikReadOnlyCalendarInfo>().Values.Select(x => x.Color));
            }
        }

        /// <summary>
        /// カレンダー項目ラベルを保存する。
        /// </summary>
        /// <returns></returns>
        public LogicResult<ClientCalendarLabelDefinitionId> Save()
        {
            // Uses the values bound to the edit fields; validation, writing and reload all happen
            // in CreateOrUpdate.
            return CreateOrUpdate(_calendarId, Id, CurrentName.Value, CurrentColor.Value);
        }

        /// <summary>
        /// カレンダー項目ラベルを削除する。
        /// </summary>
        public void Delete()
        {
            // A label that was never saved has nothing to delete.
            if (Id == null) return;

            JstClientDateTime now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            using (var repo = DbRepositories.LabelEditWithTransaction())
            {
                // The inbox label of the edited calendar is activated on every schedule that
                // currently has the deleted label active.
                ClientCalendarLabelDefinitionId inboxLabelDefinitionId = repo.GetInboxCalendarLabelDefinition(_calendarId).CalendarLabelDefinitionId;

                // 削除予定のカレンダーラベルに紐づくスケジュールにInboxのラベルの活性化する
                foreach (var item in repo.GetActiveScheduleLabelsByDefinitionId(Id.Value))
                {
                    // An existing inbox label row for that schedule, active or not, is reused and
                    // set active rather than inserted again.
                    ScheduleFamilyLabelData scheduleLabel = repo.GetScheduleLabel(item.ScheduleFamilyType, item.ScheduleFamilyId, inboxLabelDefinitionId);

                    if (scheduleLabel == null)
                    {
                        repo.Insert(new ScheduleFamilyLabelData
                        {
                            ScheduleFamilyType = item.ScheduleFamilyType,
                            ScheduleFamilyId = item.ScheduleFamilyId,
                            CalendarLabelDefinitionId = inboxLabelDefinitionId,
                            IsActive = true,
                            ClientCreatedAt = now,
                            ClientUpdatedAt = now,
                        });
                    }
                    else
                    {
                        scheduleLabel.IsActive = true;
                        scheduleLabel.ClientUpdatedAt = now;
                        repo.Update(scheduleLabel);
                    }
                }

                // The definition and its schedule labels are removed only after the loop, in the
                // same transaction, so the inbox activations and the deletion commit together.
                repo.Delete(Id.Value, now);
                repo.DeleteScheduleLabels(Id.Value, now);
                repo.CompleteTransaction();
            }

            // These follow-ups open their own repositories after the commit above, so they are not
            // part of that transaction; Reload runs last so it sees all the changes.
            CareDefaultSettings();
            DeleteRelatedScheduleTemplates();
            GarvivikApplication.Current.Calendar.CalendarSetItems.Reload();
        }

        /// <summary>
        /// 削除されるラベルがデフォルト設定に使われている場合、
        /// その設定をInboxのラベルに置き換える。
        /// </summary>
        private void CareDefaultSettings()
        {
            if (Id == null) return;

            UserPreference up = GarvivikApplication.Current.UserContext.UserPreference;
            DefaultCalendarLabelDefinitionPreference dclp = GarvivikApplication.Current.UserContext.DefaultCalendarLabelDefinitionPreference;

            // The schedule default matters only when the default calendar type is Garvivik; the
            // stamp default is checked regardless.
            bool isSchedule = up.DefaultCalendarType.Value == CalendarType.Garvivik && dclp.Schedule == Id.Value;
            bool isStamp = dclp.StampSchedule == Id.Value;

            if (!isSchedule && !isStamp) return;

            ClientCalendarLabelDefinitionId inboxId;
            using (var repo = DbRepositories.Calendar())
            {
                // The replacement is the inbox label of the default calendar set, found by its
                // Inbox attribute; First throws if that set has none.
                inboxId = repo.GetCalendarLabelDefinitions(GarvivikApplication.Current.UserContext.SpecialObjectIds.DefaultCalendarSetId)
                    .Select(x => x.LabelDefinition)
                    .First(x => x.Attributes.HasFlag(CalendarLabelDefinitionAttributes.Inbox))
                    .CalendarLabelDefinitionId;
            }

            // Only the defaults that pointed at the deleted label are rewritten.
            var model = new CalendarItemCreationDefaults();
            if (isSchedule)
            {
                model.UpdateDefaultScheduleCalendar(inboxId);
            }
            if (isStamp)
            {
                model.UpdateDefaultStampCalendar(inboxId);
            }
        }

        /// <summary>
        /// このラベルに紐づくスケジュールテンプレートとその関連情報を削除する。
        /// </summary>
        private void DeleteRelatedScheduleTemplates()
        {
            JstClientDateTime now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            if (Id == null) return;
            using (var repo = DbRepositories.CalendarWithTransaction())
            {
                // Each template is removed together with its position entry, its labels and its
                // reminders; all deletions share one transaction committed after the loop.
                foreach (var item in repo.GetScheduleTemplateIdsByLabelDefinitionId(Id.Value))
                {
                    repo.Delete(item, now);
                    repo.DeletePosition(item, now);

                    foreach (var labelId in repo.GetScheduleTemplateLabelIds(item))
                    {
                        repo.Delete(labelId, now);
                    }

                    foreach (var reminderId in repo.GetScheduleTemplateReminderIds(item))
                    {
                        repo.Delete(reminderId, now);
                    }
                }
                repo.CompleteTransaction();
            }
        }

        /// <summary>
        /// 既存/新規のカレンダー項目ラベルを作成もしくは更新する。
        /// </summary>
        /// <param name="calendarId"></param>
        /// <param name="labelDefinitionId"></param>
        /// <param name="name"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        private LogicResult<ClientCalendarLabelDefinitionId> CreateOrUpdate(
            ClientCalendarId calendarId,
            ClientCalendarLabelDefinitionId? labelDefinitionId,
            string name,
            Color color)
        {
            {
                // On a validation failure the error is returned with a default id and nothing is
                // written.
                var result = GeneralValidator.ValidateText(name, CurrentNameDisplayName, TextValidationType.Text);
                if (!result.IsSucceeded)
                    return result.OfType<ClientCalendarLabelDefinitionId>(default(ClientCalendarLabelDefinitionId));
            }

            JstClientDateTime now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            // An existing id updates name, color and timestamp in place; attributes and position
            // rows are left as they are.
            if (labelDefinitionId is ClientCalendarLabelDefinitionId id)
            {
                using (ILabelEditRepository repo = DbRepositories.LabelEditWithTransaction())
                {
                    CalendarLabelDefinitionData data = repo.GetById(id).Data;
                    data.Name = name;
                    data.Color = color;
                    data.ClientUpdatedAt = now;
                    repo.Update(data);
                    repo.CompleteTransaction();
                }
            }
            else
            {
                using (ILabelEditRepository repo = DbRepositories.LabelEditWithTransaction())
                {
                    // Insert returns the new id, which the position rows and the result use.
                    labelDefinitionId = repo.Insert(new CalendarLabelDefinitionData
                    {
                        CalendarId = calendarId,
                        Name = name,
                        Color = color,
                        Attributes = CalendarLabelDefinitionAttributes.None,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                    });

                    // 紐づくカレンダー順序情報を追加
                    foreach (var calendarSetId in repo.GetAllCalendarSets().Select(x => x.CalendarSetId))
                    {
                        // One position row is added to every calendar set, placed after that set's
                        // current last item.
                        var lastPosition = repo.GetLastCalendarSetItemPosition(calendarSetId);
                        // A null result means the set has no position rows yet; ?? -1 treats that
                        // case as a last position of -1.
                        int position = (lastPosition?.Position ?? -1) + 1;

                        repo.Insert(new CalendarSetItemPositionData
                        {
                            CalendarSetId = calendarSetId,
                            ItemType = CalendarSetItemType.CalendarLabel,
                            ItemId = new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(labelDefinitionId.Value),
                            Position = position + 1,
                            ClientCreatedAt = now,
                            ClientUpdatedAt = now,
                        });
                    }

                    repo.CompleteTransaction();
                }
            }

            // Reload runs for both paths after the commit; labelDefinitionId is non-null here
            // because the insert path assigns it.
            GarvivikApplication.Current.Calendar.CalendarSetItems.Reload();
            return LogicResult.Success<ClientCalendarLabelDefinitionId>(labelDefinitionId.Value);
        }
    }
}
