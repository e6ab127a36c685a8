/*
 * Gives label-editing screens access to several kinds of data: calendar label definitions,
 * project-wide label definitions, the links between labels and schedules or tasks, and calendar
 * set positions. Reads either wrap rows in edit bundles or filter on raw ids taken with
 * UnsafeGetValue, because query predicates compare stored values rather than typed ids. Inserts,
 * updates and deletes go to base helpers, and every delete carries an updatedAt timestamp.
 * Removing a definition's active schedule or task links is done by DeleteScheduleLabels and
 * DeleteTaskLabels, separately from deleting the definition itself.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client;
using Garvivik.Shared;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultLabelEditRepository : DefaultDbRepositoryBase, ILabelEditRepository
    {
        public DefaultLabelEditRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public CalendarLabelEditBundle GetById(ClientCalendarLabelDefinitionId id)
        {
            var calendarLabelDefinitionData = GetCalendarLabelDefinitionData(id, true);
            return new CalendarLabelEditBundle(calendarLabelDefinitionData);
        }

        public ProjectLabelEditBundle GetById(ClientProjectGlobalLabelDefinitionId id)
        {
            var projectGlobalLabelDefinitionData = GetProjectGlobalLabelDefinitionData(id, true);
            return new ProjectLabelEditBundle(projectGlobalLabelDefinitionData);
        }

        public CalendarLabelDefinitionData GetInboxCalendarLabelDefinition(ClientCalendarId calendarId)
        {
            // The inbox label is the first of the calendar's definitions whose Attributes, cast to
            // the flags enum, include Inbox. The result is null when no definition has that flag.
            return EnumerateCalendarLabelDefinitionDataByCalendarId(calendarId, null, null, OrderMode.Ascending).FirstOrDefault(x => ((CalendarLabelDefinitionAttributes)x.Attributes).HasFlag(CalendarLabelDefinitionAttributes.Inbox));
        }

        public ScheduleFamilyLabelData GetScheduleLabel(ScheduleFamilyType scheduleFamilyType, AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> scheduleFamilyId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId)
        {
            var rawScheduleFamilyId = AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(scheduleFamilyId);
            var rawCalendarLabelDefinitionId = ClientCalendarLabelDefinitionId.UnsafeGetValue(calendarLabelDefinitionId);
            // All three keys must match, with the family type compared as an int. The result is
            // null when this schedule family member has no link to the label definition.
            return EnumerateScheduleFamilyLabelData(x => x.ScheduleFamilyType == (int)scheduleFamilyType && x.ScheduleFamilyId == rawScheduleFamilyId && x.CalendarLabelDefinitionId == rawCalendarLabelDefinitionId, null, OrderMode.Ascending).FirstOrDefault();
        }

        public IReadOnlyList<CalendarSetData> GetAllCalendarSets()
        {
            return EnumerateCalendarSetData(null, null, OrderMode.Ascending).ToArray();
        }

        public IReadOnlyList<CalendarLabelEditBundle> GetAllCalendarLabels(ClientCalendarId calendarId)
        {
            // Every definition of the calendar is wrapped in an edit bundle, with no filtering.
            return EnumerateCalendarLabelDefinitionDataByCalendarId(calendarId, null, null).Select(x => new CalendarLabelEditBundle(x)).ToArray();
        }

        public IReadOnlyList<ScheduleFamilyLabelData> GetActiveScheduleLabelsByDefinitionId(ClientCalendarLabelDefinitionId id)
        {
            var rawId = ClientCalendarLabelDefinitionId.UnsafeGetValue(id);
            // Only links with IsActive set are returned; inactive links for the same definition
            // are left out.
            return EnumerateScheduleFamilyLabelData(x => x.CalendarLabelDefinitionId == rawId && x.IsActive, null, OrderMode.Ascending).ToArray();
        }

        public IReadOnlyList<ProjectLabelEditBundle> GetAllProjectLabels()
        {
            // Each project-wide definition is wrapped in its own edit bundle.
            return EnumerateProjectGlobalLabelDefinitionData(null, null, OrderMode.Ascending, true).Select(x => new ProjectLabelEditBundle(x)).ToArray();
        }

        public CalendarSetItemPositionData GetLastCalendarSetItemPosition(ClientCalendarSetId calendarSetId)
        {
            var rawId = ClientCalendarSetId.UnsafeGetValue(calendarSetId);
            // Rows are sorted by Position descending, so the first row holds the highest position.
            // For example, positions 1, 4 and 2 return the row with 4. The result is null when the
            // set has no items.
            return EnumerateCalendarSetItemPositionData(x => x.CalendarSetId == rawId, x => x.Position, OrderMode.Descending, true).FirstOrDefault();
        }

        public ClientCalendarLabelDefinitionId Insert(CalendarLabelDefinitionData data)
        {
            // Returns the id that InsertData assigns to the new calendar label definition.
            return InsertData(data);
        }

        public void Insert(ScheduleFamilyLabelData data)
        {
            // Link and position rows are inserted without returning an id to the caller.
            InsertData(data);
        }

        public void Insert(CalendarSetItemPositionData data)
        {
            InsertData(data);
        }

        public ClientProjectGlobalLabelDefinitionId Insert(ProjectGlobalLabelDefinitionData data)
        {
            // Returns the id assigned to the new project-wide definition.
            return InsertData(data);
        }

        public void Update(CalendarLabelDefinitionData data)
        {
            UpdateData(data, false);
        }

        public void Update(ProjectGlobalLabelDefinitionData data)
        {
            UpdateData(data, false);
        }

        public void Update(ScheduleFamilyLabelData data)
        {
            UpdateData(data, false);
        }

        public void Delete(ClientCalendarLabelDefinitionId id, JstClientDateTime updatedAt)
        {
            // Only the definition is deleted here. Its schedule links are removed by
            // DeleteScheduleLabels.
            DeleteCalendarLabelDefinition(id, updatedAt);
        }

        public void Delete(ClientProjectGlobalLabelDefinitionId id, JstClientDateTime updatedAt)
        {
            DeleteProjectGlobalLabelDefinition(id, updatedAt);
        }

        public void DeleteScheduleLabels(ClientCalendarLabelDefinitionId id, JstClientDateTime updatedAt)
        {
            var rawId = ClientCalendarLabelDefinitionId.UnsafeGetValue(id);
            // Same filter as GetActiveScheduleLabelsByDefinitionId. Each active link is deleted by
            // its own id with the shared updatedAt, and inactive links are not touched.
            foreach (var label in EnumerateScheduleFamilyLabelData(x => x.CalendarLabelDefinitionId == rawId && x.IsActive, null, OrderMode.Ascending))
            {
                DeleteScheduleFamilyLabel(label.ScheduleFamilyLabelId, updatedAt);
            }
        }

        public void DeleteTaskLabels(ClientProjectGlobalLabelDefinitionId id, JstClientDateTime updatedAt)
        {
            var rawId = ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(id);
            // Task links are matched on ProjectLabelDefinitionId and IsActive. Each match is
            // deleted individually with the same updatedAt.
            foreach (var label in EnumerateTaskFamilyLabelData(x => x.ProjectLabelDefinitionId == rawId && x.IsActive, null, OrderMode.Ascending))
            {
                DeleteTaskFamilyLabel(label.TaskFamilyLabelId, updatedAt);
            }
        }
    }
}
