/*
 * Reads and writes calendar-related records: calendars, label definitions, external calendars,
 * projects, calendar-set items and their positions, stamp histories, read-only calendar
 * preferences and schedule-template children. Most reads call an inherited Enumerate helper with
 * ascending order and copy the result with ToArray, so callers get a fixed list, not a lazy query.
 * Membership in a calendar set is looked up one item at a time by set id, item type and a
 * CalendarSetItemId that wraps the item's own id. Writes pass straight to inherited InsertData,
 * UpdateData and Delete helpers.
 */
using Garvivik.Client.Data;
using Garvivik.Shared;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    using CalendarSetItemId = AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>;

    internal class DefaultCalendarRepository : DefaultAttachmentFileRepository, ICalendarRepository
    {
        public DefaultCalendarRepository(DefaultDbRepositoryConstructionArgs args) : base(args) { }

        /// <summary>
        /// Covers labels from every calendar, taken in ascending calendar order.
        /// </summary>
        public IReadOnlyList<CalendarLabelDataBundle> GetCalendarLabelDefinitions(ClientCalendarSetId calendarSetId)
            => GetCalendarLabelDefinitions(EnumerateCalendarData(orderMode: OrderMode.Ascending), calendarSetId);

        /// <summary>
        /// Label definitions of each calendar are flattened in calendar order, then by label order.
        /// Each label gets two lookups against the set, one for item data (null when the label is
        /// not in the set) and one for position. For example, 3 calendars with 2 labels each give 6
        /// bundles and 12 lookups.
        /// </summary>
        public IReadOnlyList<CalendarLabelDataBundle> GetCalendarLabelDefinitions(IEnumerable<CalendarData> calendars, ClientCalendarSetId calendarSetId)
            => calendars
                .SelectMany(x => EnumerateCalendarLabelDefinitionDataByCalendarId(x.CalendarId, orderMode: OrderMode.Ascending))
                .Select(x => new CalendarLabelDataBundle(x,
                    GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull(calendarSetId, CalendarSetItemType.CalendarLabel, new CalendarSetItemId(x.CalendarLabelDefinitionId)),
                    GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemId(calendarSetId, CalendarSetItemType.CalendarLabel, new CalendarSetItemId(x.CalendarLabelDefinitionId))))
                .ToArray();

        /// <summary>
        /// Only external calendars of the given type are listed; the second tuple element is null
        /// for those not in the set.
        /// </summary>
        public IReadOnlyList<(ExternalCalendarData Data, CalendarSetItemData ItemData)> GetExternalCalendars(ClientCalendarSetId calendarSetId, ExternalCalendarType externalCalendarType)
            => EnumerateExternalCalendarDataByCalendarType(externalCalendarType, orderMode: OrderMode.Ascending)
                .Select(x => (x, GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull(calendarSetId, CalendarSetItemType.ExternalCalendar, new CalendarSetItemId(x.ExternalCalendarId))))
                .ToArray();

        /// <summary>
        /// Every project is listed, paired with its set item, or null if the project is not in the
        /// set.
        /// </summary>
        public IReadOnlyList<(ProjectData Data, CalendarSetItemData ItemData)> GetProjects(ClientCalendarSetId calendarSetId)
            => EnumerateProjectData(orderMode: OrderMode.Ascending)
                .Select(x => (x, GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull(calendarSetId, CalendarSetItemType.Project, new CalendarSetItemId(x.ProjectId))))
                .ToArray();

        public CalendarSetItemData? GetCalendarSetItem(ClientCalendarSetId calendarSetId, CalendarSetItemType itemType, CalendarSetItemId itemId)
            => GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull(calendarSetId, itemType, itemId);

        public CalendarSetItemPositionData? GetCalendarSetItemPosition(ClientCalendarSetId calendarSetId, CalendarSetItemType itemType, CalendarSetItemId itemId)
            => GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemId(calendarSetId, itemType, itemId);

        public IReadOnlyList<CalendarSetItemPositionData> GetCalendarSetItemPositions(ClientCalendarSetId calendarSetId, CalendarSetItemType itemType)
        {
            // The raw value is needed because the filter compares against the stored column, not
            // the typed id.
            var rawId = ClientCalendarSetId.UnsafeGetValue(calendarSetId);
            return EnumerateCalendarSetItemPositionData(
                    x => x.CalendarSetId == rawId
                    && x.ItemType == (int)itemType,
                    orderMode: OrderMode.Ascending)
                .ToArray();
        }

        /// <summary>
        /// Only items of type ReadOnlyCalendar in the given set are returned; other item types are
        /// filtered out.
        /// </summary>
        public IReadOnlyList<CalendarSetItemData> GetCalendarSetItemsForReadOnlyCalendar(ClientCalendarSetId calendarSetId)
        {
            var rawCalendarSetId = ClientCalendarSetId.UnsafeGetValue(calendarSetId);
            return EnumerateCalendarSetItemData(
                    x => x.CalendarSetId == rawCalendarSetId
                    && x.ItemType == (int)CalendarSetItemType.ReadOnlyCalendar,
                    orderMode: OrderMode.Ascending)
                .ToArray();
        }

        public IReadOnlyList<CalendarData> GetCalendars() => EnumerateCalendarData(orderMode: OrderMode.Ascending).ToArray();

        public ProjectLabelDataBundle GetProjectLabels() => new ProjectLabelDataBundle(EnumerateProjectGlobalLabelDefinitionData(orderMode: OrderMode.Ascending).ToArray());

        /// <summary>
        /// Sorted by LastUsedAt descending, so the most recently used stamp comes first.
        /// </summary>
        public IReadOnlyList<UserStampHistoryData> GetStampHistories()
            => EnumerateUserStampHistoryData(orderBy: x => x.LastUsedAt, orderMode: OrderMode.Descending).ToArray();

        public UserStampHistoryData? GetStampHistoryDataOrNull(StampId stampId) => GetUserStampHistoryDataByStampIdOrNull(stampId);

        public UserReadOnlyCalendarPreferenceData? GetReadOnlyCalendarPreferenceById(ReadOnlyCalendarId id) => GetUserReadOnlyCalendarPreferenceDataByReadOnlyCalendarIdOrNull(id);

        /// <summary>
        /// Only active label links count, and no de-duplication is done, so a template id appears
        /// once per matching active row.
        /// </summary>
        public IReadOnlyList<ClientScheduleTemplateId> GetScheduleTemplateIdsByLabelDefinitionId(ClientCalendarLabelDefinitionId id)
        {
            var rawId = ClientCalendarLabelDefinitionId.UnsafeGetValue(id);
            return EnumerateScheduleTemplateLabelData(x => x.CalendarLabelDefinitionId == rawId && x.IsActive, orderMode: OrderMode.Ascending)
                .Select(x => x.ScheduleTemplateId)
                .ToArray();
        }

        /// <summary>
        /// Unlike the label-definition query, this has no IsActive filter, so inactive label rows
        /// are included.
        /// </summary>
        public IReadOnlyList<ClientScheduleTemplateLabelId> GetScheduleTemplateLabelIds(ClientScheduleTemplateId id)
        {
            var rawId = ClientScheduleTemplateId.UnsafeGetValue(id);
            return EnumerateScheduleTemplateLabelData(x => x.ScheduleTemplateId == rawId, orderMode: OrderMode.Ascending)
                .Select(x => x.ScheduleTemplateLabelId)
                .ToArray();
        }

        public IReadOnlyList<ClientScheduleTemplateReminderId> GetScheduleTemplateReminderIds(ClientScheduleTemplateId id)
        {
            var rawId = ClientScheduleTemplateId.UnsafeGetValue(id);
            return EnumerateScheduleTemplateReminderData(x => x.ScheduleTemplateId == rawId, orderMode: OrderMode.Ascending)
                .Select(x => x.ScheduleTemplateReminderId)
                .ToArray();
        }

        /// <summary>
        /// Each overload differs only by record type and hands the record unchanged to InsertData.
        /// </summary>
        public void Insert(StandaloneStampData data) => InsertData(data);
        public void Insert(UserStampHistoryData data) => InsertData(data);
        public void Insert(CalendarSetItemData data) => InsertData(data);
        public void Insert(UserReadOnlyCalendarPreferenceData data) => InsertData(data);

        /// <summary>
        /// Updates likewise pass the whole record to UpdateData.
        /// </summary>
        public void Update(UserStampHistoryData data) => UpdateData(data);
        public void Update(CalendarSetItemData data) => UpdateData(data);
        public void Update(CalendarSetItemPositionData data) => UpdateData(data);
        public void Update(UserReadOnlyCalendarPreferenceData data) => UpdateData(data);

        /// <summary>
        /// Each delete passes the caller's current time through to its helper. DeletePosition
        /// targets the template's position rather than the template itself.
        /// </summary>
        public void Delete(ClientScheduleTemplateId id, JstClientDateTime now) => DeleteScheduleTemplate(id, now);
        public void DeletePosition(ClientScheduleTemplateId id, JstClientDateTime now) => DeleteScheduleTemplatePosition(id, now);
        public void Delete(ClientScheduleTemplateLabelId id, JstClientDateTime now) => DeleteScheduleTemplateLabel(id, now);
        public void Delete(ClientScheduleTemplateReminderId id, JstClientDateTime now) => DeleteScheduleTemplateReminder(id, now);
    }
}
