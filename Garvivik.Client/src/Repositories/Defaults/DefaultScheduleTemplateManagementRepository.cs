/*
 * Manages schedule templates. A template is returned as a bundle of its template record, its
 * position record when present, and the labels and reminders matched by raw template id. Positions
 * are read, inserted, updated and deleted apart from templates, and labels and reminders are
 * deleted one at a time by their own id types.
 */
using Garvivik.Shared;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultScheduleTemplateManagementRepository : DefaultDbRepositoryBase, IScheduleTemplateManagementRepository
    {
        public DefaultScheduleTemplateManagementRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public ScheduleTemplateDataBundle GetTemplateById(ClientScheduleTemplateId id)
        {
            var rawId = ClientScheduleTemplateId.UnsafeGetValue(id);
            var template = this.GetScheduleTemplateData(id, throwIfDeleted: true);
            // The position may be null. This read passes nullIfDeleted: true, while
            // ForceGetPositionOrNull passes false.
            var position = this.GetScheduleTemplatePositionDataOrNull(id, nullIfDeleted: true);
            var labels = this.EnumerateScheduleTemplateLabelData(x => x.ScheduleTemplateId == rawId).ToArray();
            var reminders = this.EnumerateScheduleTemplateReminderData(x => x.ScheduleTemplateId == rawId).ToArray();
            return new ScheduleTemplateDataBundle(template, position, labels, reminders);
        }

        public IReadOnlyList<ScheduleTemplateDataBundle> GetTemplates()
        {
            // Each template triggers its own position lookup and two enumerations, so cost grows
            // with the number of templates. The inner lambdas use y because x already names the
            // template.
            return this.EnumerateScheduleTemplateData(null)
                .Select(x =>
                {
                    var id = x.ScheduleTemplateId;
                    var rawId = ClientScheduleTemplateId.UnsafeGetValue(id);
                    var position = this.GetScheduleTemplatePositionDataOrNull(
                        id, nullIfDeleted: true);
                    var labels = this.EnumerateScheduleTemplateLabelData(y => y.ScheduleTemplateId == rawId).ToArray();
                    var reminders = this.EnumerateScheduleTemplateReminderData(y => y.ScheduleTemplateId == rawId).ToArray();
                    return new ScheduleTemplateDataBundle(x, position, labels, reminders);
                })
                .ToArray();
        }

        public ScheduleTemplatePositionData? ForceGetPositionOrNull(ClientScheduleTemplateId id)
        {
            // Passes nullIfDeleted: false, the only position read in this class that does not pass
            // true.
            return this.GetScheduleTemplatePositionDataOrNull(id, nullIfDeleted: false);
        }

        public int? GetMaxPosition()
        {
            // Orders positions by Position descending and takes the first. For example, positions
            // 1, 4 and 2 give 4. With no positions, FirstOrDefault yields null, and the
            // null-conditional turns that into a null result.
            return this.EnumerateScheduleTemplatePositionData(null, x => x.Position,
                DefaultDbRepositoryBase.OrderMode.Descending)
                .FirstOrDefault()
                ?.Position;
        }

        public void Insert(ScheduleTemplatePositionData data)
        {
            this.InsertData(data);
        }

        public void Update(ScheduleTemplatePositionData data)
        {
            this.UpdateData(data);
        }

        public void Delete(ClientScheduleTemplateId id, JstClientDateTime now)
        {
            this.DeleteScheduleTemplate(id, now);
        }

        public void DeletePosition(ClientScheduleTemplateId id, JstClientDateTime now)
        {
            this.DeleteScheduleTemplatePosition(id, now);
        }

        public void Delete(ClientScheduleTemplateLabelId id, JstClientDateTime now)
        {
            this.DeleteScheduleTemplateLabel(id, now);
        }

        public void Delete(ClientScheduleTemplateReminderId id, JstClientDateTime now)
        {
            this.DeleteScheduleTemplateReminder(id, now);
        }
    }
}
