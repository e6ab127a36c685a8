/*
 * Gives color selection two read-only lists, both copied into arrays: projects whose FinishedAt
 * still equals its type's default value, and every calendar label definition.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultColorSelectionRepository : DefaultDbRepositoryBase, IColorSelectionRepository
    {
        public DefaultColorSelectionRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public IReadOnlyList<ProjectData> GetUnfinishedProjects()
        {
            return EnumerateProjectData(x => x.FinishedAt == default, null, OrderMode.Ascending).ToArray();
        }

        public IReadOnlyList<CalendarLabelDefinitionData> GetCalendarLabels()
        {
            return EnumerateCalendarLabelDefinitionData(null, null, OrderMode.Ascending).ToArray();
        }
    }
}
