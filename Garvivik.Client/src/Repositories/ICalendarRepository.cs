/*
 * Declares the calendar store's reads and writes. These cover label definitions, external
 * calendars and projects as seen through a calendar set, plus the set's item records and their
 * positions. They also cover stamp histories, read-only calendar preferences and schedule
 * templates. Set queries are keyed by a ClientCalendarSetId, and the item queries also take a
 * CalendarSetItemType. Schedule templates are handled through ids: lookup methods return template,
 * label and reminder ids, and the Delete overloads take those ids with the current time.
 */
using System;
using System.Collections.Generic;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Realms;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface ICalendarRepository : IAttachmentFileRepository, IDbRepository, System.IDisposable
    {
        IReadOnlyList<CalendarLabelDataBundle> GetCalendarLabelDefinitions(ClientCalendarSetId calendarSetId);
        /// <summary>
        /// Unlike the one-argument overload, this one takes the calendars from the caller alongside
        /// the set id.
        /// </summary>
        IReadOnlyList<CalendarLabelDataBundle> GetCalendarLabelDefinitions(IEnumerable<CalendarData> calendars, ClientCalendarSetId calendarSetId);
        /// <summary>
        /// Each result is a tuple that pairs the calendar or project with its item record in the
        /// given set.
        /// </summary>
        IReadOnlyList<(ExternalCalendarData Data, CalendarSetItemData ItemData)> GetExternalCalendars(ClientCalendarSetId calendarSetId, ExternalCalendarType externalCalendarType);
        IReadOnlyList<(ProjectData Data, CalendarSetItemData ItemData)> GetProjects(ClientCalendarSetId calendarSetId);
        /// <summary>
        /// The item id is one of four id kinds and must match itemType.
        /// </summary>
        CalendarSetItemData GetCalendarSetItem(ClientCalendarSetId calendarSetId, CalendarSetItemType itemType, AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> itemId);
        /// <summary>
        /// Never null, unlike GetCalendarSetItem.
        /// </summary>
        [NotNull] CalendarSetItemPositionData GetCalendarSetItemPosition(ClientCalendarSetId calendarSetId, CalendarSetItemType itemType, AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> itemId);
        /// <summary>
        /// Returns every position of one item type in the set, whereas GetCalendarSetItemPosition
        /// returns a single one.
        /// </summary>
        IReadOnlyList<CalendarSetItemPositionData> GetCalendarSetItemPositions(ClientCalendarSetId calendarSetId, CalendarSetItemType itemType);
        IReadOnlyList<CalendarSetItemData> GetCalendarSetItemsForReadOnlyCalendar(ClientCalendarSetId calendarSetId);
        IReadOnlyList<CalendarData> GetCalendars();
        ProjectLabelDataBundle GetProjectLabels();
        IReadOnlyList<UserStampHistoryData> GetStampHistories();
        /// <summary>
        /// StampId is one of the int-valued ids in the shared ObjectId registry.
        /// </summary>
        UserStampHistoryData GetStampHistoryDataOrNull(StampId stampId);
        UserReadOnlyCalendarPreferenceData GetReadOnlyCalendarPreferenceById(ReadOnlyCalendarId id);
        IReadOnlyList<ClientScheduleTemplateId> GetScheduleTemplateIdsByLabelDefinitionId(ClientCalendarLabelDefinitionId id);
        IReadOnlyList<ClientScheduleTemplateLabelId> GetScheduleTemplateLabelIds(ClientScheduleTemplateId id);
        IReadOnlyList<ClientScheduleTemplateReminderId> GetScheduleTemplateReminderIds(ClientScheduleTemplateId id);

        void Insert(StandaloneStampData data);
        void Insert(UserStampHistoryData data);
        void Insert(CalendarSetItemData data);
        void Insert(UserReadOnlyCalendarPreferenceData data);
        void Update(UserStampHistoryData data);
        void Update(CalendarSetItemData data);
        void Update(CalendarSetItemPositionData data);
        void Update(UserReadOnlyCalendarPreferenceData data);
        void Delete(ClientScheduleTemplateId id, JstClientDateTime now);
        /// <summary>
        /// Removes only the template's position, while Delete removes the template.
        /// </summary>
        void DeletePosition(ClientScheduleTemplateId id, JstClientDateTime now);
        void Delete(ClientScheduleTemplateLabelId id, JstClientDateTime now);
        void Delete(ClientScheduleTemplateReminderId id, JstClientDateTime now);
    }
}
