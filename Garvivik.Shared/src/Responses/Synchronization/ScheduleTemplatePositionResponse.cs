/*
 * Gives the Position of one schedule template, keyed by the same ScheduleTemplateId as the
 * template record.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class ScheduleTemplatePositionResponse: SynchronizationResponseBase, IIdentifiable<ScheduleTemplateId>
    {
        public ScheduleTemplateId ScheduleTemplateId { get; set; }
        public int Position { get; set; }

        ScheduleTemplateId IIdentifiable<ScheduleTemplateId>.ObjectId => ScheduleTemplateId;
    }
}
