/*
 * Lists label definitions for pickers. For calendars, it returns one calendar's label definitions,
 * each paired with its position in a given calendar set. For projects, it returns the project-wide
 * label definitions belonging to a user.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client;
using Garvivik.Shared;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultLabelSelectionRepository : DefaultDbRepositoryBase, ILabelSelectionRepository
    {
        public DefaultLabelSelectionRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public IReadOnlyList<CalendarLabelSelectionBundle> GetCalendarLabelDefinitions(ClientCalendarId calendarId, ClientCalendarSetId calendarSetId)
        {
            // Every definition triggers its own position lookup. The lookup is keyed by the
            // calendar set id, the CalendarLabel item type, and the definition id wrapped in the
            // four-way AnyOfObjectId expected by the position query.
            return EnumerateCalendarLabelDefinitionDataByCalendarId(calendarId, null, null).Select(data => new CalendarLabelSelectionBundle(data, GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemId(calendarSetId, CalendarSetItemType.CalendarLabel, new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(data.CalendarLabelDefinitionId), true))).ToArray();
        }

        public IReadOnlyList<ProjectLabelSelectionBundle> GetProjectLabelDefinitions(UserId userId)
        {
            // Each of the user's project-wide definitions is wrapped in a selection bundle, with
            // no positions attached.
            return EnumerateProjectGlobalLabelDefinitionDataByUserId(userId, null, null).Select(data => new ProjectLabelSelectionBundle(data)).ToArray();
        }
    }
}
