/*
 * Builds the selectable label lists for calendars and projects, each item carrying a selected
 * flag. Calendar labels come from the given calendar together with the user's default calendar
 * set, and are ordered by their position in that set. Project labels are the user's project-global
 * definitions, ordered by name.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Procedures.Common
{
    public class LabelSelection : ProcedureBase
    {
        public IReadOnlyList<CalendarLabelSelectionItem> GetByCalendarId(ClientCalendarId calendarId, ClientCalendarLabelDefinitionId? selectedLabelDefinitionId)
        {
            var defaultCalendarSetId = GarvivikApplication.Current.UserContext.SpecialObjectIds.DefaultCalendarSetId;
            using var repo = Repositories.DbRepositories.LabelSelection();
            // Ordering by set position first, then by name, then by id gives a fully deterministic
            // order even when positions and names repeat.
            return repo.GetCalendarLabelDefinitions(calendarId, defaultCalendarSetId)
               .OrderBy(x => x.CalendarSetItemPosition.Position)
               .ThenBy(x => x.Data.Name)
               .ThenBy(x => x.Data.CalendarLabelDefinitionId)
               .Select(x => new CalendarLabelSelectionItem(x, x.Data.CalendarLabelDefinitionId == selectedLabelDefinitionId))
               .ToArray();
        }

        /// <summary>
        /// The list is not filtered by project. It returns every project-global definition for
        /// UserId and only uses the ids to set the selected flags.
        /// </summary>
        public IReadOnlyList<ProjectLabelSelectionItem> GetByProjectId(IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId> selectedLabelDefinitionIds)
        {
            using var repo = Repositories.DbRepositories.LabelSelection();
            return repo.GetProjectLabelDefinitions(UserId)
                .OrderBy(x => x.Data.Name)
                .Select(x => new ProjectLabelSelectionItem(x, selectedLabelDefinitionIds.Contains(x.Data.ProjectGlobalLabelDefinitionId)))
                .ToArray();
        }
    }

    public class CalendarLabelSelectionItem : SelectionItem<CalendarLabelDefinitionData>
    {
        /// <summary>
        /// Only bundle.Data is kept. The set position in the bundle is used just for ordering in
        /// GetByCalendarId.
        /// </summary>
        public CalendarLabelSelectionItem(CalendarLabelSelectionBundle bundle, bool isSelected) : base(bundle.Data, isSelected)
        {
        }

        public Color GetColor()
        {
            return Data.Color;
        }
    }

    public class ProjectLabelSelectionItem : SelectionItem<ProjectGlobalLabelDefinitionData>
    {
        public ProjectLabelSelectionItem(ProjectLabelSelectionBundle bundle, bool isSelected) : base(bundle.Data, isSelected)
        {
        }

        public Color GetColor()
        {
            return Data.Color;
        }
    }
}
