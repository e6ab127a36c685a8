/*
 * Gives project pickers the open projects, meaning those with a null FinishedAt. They are returned
 * in ascending order as an array, so a caller can hold the list without re-querying.
 */
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultProjectSelectionRepository: DefaultDbRepositoryBase, IProjectSelectionRepository
    {
        public DefaultProjectSelectionRepository(DefaultDbRepositoryConstructionArgs args): base(args)
        {
        }
        
        public IReadOnlyList<ProjectData> GetUnfinishedProjects()
            => EnumerateProjectData(x => x.FinishedAt == null, orderMode: OrderMode.Ascending).ToArray();
    }
}
