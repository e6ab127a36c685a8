/*
 * Assembles schedule templates into bundles, each holding the template, its optional position row,
 * its label rows and its reminder rows. Bundles are built either for one id or for every template.
 * Label and reminder rows are matched on the raw template id. GetMaxPosition reports the highest
 * stored template position, or null when none exists.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultScheduleTemplateRepository : DefaultDbRepositoryBase, IScheduleTemplateRepository
    {
        public DefaultScheduleTemplateRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public ScheduleTemplateDataBundle GetTemplate(ClientScheduleTemplateId id)
        {
            var rawId = ClientScheduleTemplateId.UnsafeGetValue(id);
            var scheduleTemplateData = GetScheduleTemplateData(id, true);
            // The OrNull lookup lets a template without a position row still produce a bundle,
            // carrying a null position.
            var scheduleTemplatePositionData = GetScheduleTemplatePositionDataOrNull(id, true);
            // Labels and reminders are filtered on the raw id, because the predicates compare
            // stored values.
            var scheduleTemplateLabelDatas = EnumerateScheduleTemplateLabelData(y => y.ScheduleTemplateId == rawId, null, OrderMode.Ascending).ToArray();
            var scheduleTemplateReminderDatas = EnumerateScheduleTemplateReminderData(y => y.ScheduleTemplateId == rawId, null, OrderMode.Ascending).ToArray();
            return new ScheduleTemplateDataBundle(scheduleTemplateData, scheduleTemplatePositionData, scheduleTemplateLabelDatas, scheduleTemplateReminderDatas);
        }

        public IReadOnlyList<ScheduleTemplateDataBundle> GetTemplates()
        {
            var scheduleTemplateDatas = this.EnumerateScheduleTemplateData(null, null, OrderMode.Ascending);
            // Each template runs its own position, label and reminder queries while the result
            // array is built. This repeats the steps of GetTemplate, reusing the row already
            // fetched.
            return scheduleTemplateDatas.Select(x =>
            {
                var scheduleTemplateId = x.ScheduleTemplateId;
                var rawId = ClientScheduleTemplateId.UnsafeGetValue(scheduleTemplateId);
                var scheduleTemplatePositionData = GetScheduleTemplatePositionDataOrNull(scheduleTemplateId, true);
                var scheduleTemplateLabelDatas = EnumerateScheduleTemplateLabelData(y => y.ScheduleTemplateId == rawId, null, OrderMode.Ascending).ToArray();
                var scheduleTemplateReminderDatas = EnumerateScheduleTemplateReminderData(y => y.ScheduleTemplateId == rawId, null, OrderMode.Ascending).ToArray();
                return new ScheduleTemplateDataBundle(x, scheduleTemplatePositionData, scheduleTemplateLabelDatas, scheduleTemplateReminderDatas);
            }).ToArray();
        }

        public int? GetMaxPosition()
        {
            // Rows are sorted by Position descending, so the first row carries the maximum. For
            // example, positions 0, 3 and 1 give 3. With no rows, FirstOrDefault gives null and ?.
            // turns that into a null int?.
            return EnumerateScheduleTemplatePositionData(null, x => x.Position, OrderMode.Descending).FirstOrDefault()?.Position;
        }
    }
}
