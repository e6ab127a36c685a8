/*
 * Carries nine values for one routine task update, each wrapped in SelectiveUpdateValue, through
 * get-only properties that the constructor assigns once and nothing afterwards changes.
 */
using Garvivik.Shared;
using System.Collections.Generic;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    class RoutineTaskUpdateParameters
    {
        public SelectiveUpdateValue<string> Title { get; }
        public SelectiveUpdateValue<bool> IsStarred { get; }
        public SelectiveUpdateValue<ClientProjectId> ProjectId { get; }
        public SelectiveUpdateValue<IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId>> LabelIds { get; }
        public SelectiveUpdateValue<string> Location { get; }
        public SelectiveUpdateValue<string> Comment { get; }
        public SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>> StartReminders { get; }
        public SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>> EndReminders { get; }
        /// <summary>
        /// The wrapped type is nullable, so a null attachment set id is a value this property can
        /// hold inside the wrapper.
        /// </summary>
        public SelectiveUpdateValue<ClientAttachmentFileSetId?> AttachmentFileSetId { get; }

        /// <summary>
        /// Stores each argument as given, with no checks; title, location and comment share one
        /// type, as do the two reminder lists, so swapping positional arguments still compiles, and
        /// named arguments guard against that.
        /// </summary>
        public RoutineTaskUpdateParameters(SelectiveUpdateValue<string> title,
            SelectiveUpdateValue<bool> isStarred,
            SelectiveUpdateValue<ClientProjectId> projectId,
            SelectiveUpdateValue<IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId>> labelIds,
            SelectiveUpdateValue<string> location,
            SelectiveUpdateValue<string> comment,
            SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>> startReminders,
            SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>> endReminders,
            SelectiveUpdateValue<ClientAttachmentFileSetId?> attachmentFileSetId)
        {
            Title = title;
            IsStarred = isStarred;
            ProjectId = projectId;
            LabelIds = labelIds;
            Location = location;
            Comment = comment;
            StartReminders = startReminders;
            EndReminders = endReminders;
            AttachmentFileSetId = attachmentFileSetId;
        }
    }
}
