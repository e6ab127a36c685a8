/*
 * Builds the list of projects a user can pick from and decides whether a new project may be
 * created. The list is read from a short-lived repository, sorted with the shared project
 * comparer, and marked with one preselected entry. Creation is gated by the current plan's
 * features and a fixed project limit.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Logics.Procedures.ToDo
{
    public class ProjectSelection : ProcedureBase
    {
        /// <summary>
        /// With a selectedProjectId, only the project whose id matches is marked selected. Without
        /// one, every Inbox-flagged project is marked instead. ToArray runs the query before the
        /// using declaration disposes the repository at the end of the method.
        /// </summary>
        public IReadOnlyList<SelectionItem<ProjectData>> GetAll(ClientProjectId? selectedProjectId)
        {
            using var repository = DbRepositories.ProjectSelection();

            // Restricted projects are never offered, since the client must not change them
            // (they cannot be picked as a destination).
            return repository.GetUnfinishedProjects()
                .Where(x => !x.Attributes.HasFlag(ProjectAttributes.Restricted))
                .OrderBy(x => x, SortComparers.Project)
                .Select(x => new SelectionItem<ProjectData>(x, selectedProjectId.HasValue ? x.ProjectId == selectedProjectId : x.Attributes.HasFlag(ProjectAttributes.Inbox)))
                .ToArray();
        }

        /// <summary>
        /// If the current plan enables the NumberOfProjects feature, creation is always allowed and
        /// the count is ignored. Otherwise the count must be strictly below MaxProjectCount, so a
        /// count equal to the limit returns false.
        /// </summary>
        public bool CanCreateNew(int currentNormalProjectCount)
        {
            if (GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.NumberOfProjects))
            {
                return true;
            }

            return currentNormalProjectCount < UserLimitations.MaxProjectCount;
        }
    }
}
