/*
 * Lists unfinished projects and calendar label definitions, and brings the disposal and
 * transaction members of IDbRepository.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;

namespace Garvivik.Client.Repositories
{
    public interface IColorSelectionRepository : IDbRepository
    {
        IReadOnlyList<ProjectData> GetUnfinishedProjects();

        IReadOnlyList<CalendarLabelDefinitionData> GetCalendarLabels();
    }
}
