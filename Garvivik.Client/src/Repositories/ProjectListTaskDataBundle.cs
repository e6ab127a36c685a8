/*
 * Read-only bundle of one task with its project-wide label id set and its task preference; only
 * the label set is annotated NotNull, so the task and the preference may be null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Repositories
{
    public class ProjectListTaskDataBundle
    {
        public ProjectListTaskDataBundle(TaskData task, [NotNull] HashSet<ClientProjectGlobalLabelDefinitionId> labelIds, UserTaskPreferenceData preference)
        {
            Task = task;
            LabelIds = labelIds;
            Preference = preference;
        }

        public TaskData Task { get; }

        [NotNull]
        public HashSet<ClientProjectGlobalLabelDefinitionId> LabelIds { get; }

        public UserTaskPreferenceData Preference { get; }
    }
}
