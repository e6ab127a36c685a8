/*
 * Loads and saves schedule templates for editing. A template is spread over a main record, an
 * optional position record, and label and reminder rows keyed by the template id. The getter
 * gathers these into one bundle, while the inserts, updates and the delete pass each part to the
 * base helpers as explicit interface implementations. Only the main insert returns an id, and the
 * other parts are keyed by that id.
 */
using System.Linq;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultScheduleTemplateEditRepository : DefaultDbRepositoryBase, IScheduleTemplateEditRepository
    {
        public DefaultScheduleTemplateEditRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        ScheduleTemplateDataBundle IScheduleTemplateEditRepository.GetTemplateFromId(ClientScheduleTemplateId id)
        {
            // The raw value is needed because the label and reminder queries compare it with each
            // stored row's ScheduleTemplateId.
            var rawId = ClientScheduleTemplateId.UnsafeGetValue(id);

            var templateData = GetScheduleTemplateData(id, true);
            // A template may have no position row; the bundle then carries null for it.
            var positionData = GetScheduleTemplatePositionDataOrNull(id, true);
            var labelData = EnumerateScheduleTemplateLabelData(x => x.ScheduleTemplateId == rawId, null, OrderMode.Ascending)
                .ToArray();
            var reminderData = EnumerateScheduleTemplateReminderData(x => x.ScheduleTemplateId == rawId, null, OrderMode.Ascending)
                .ToArray();

            return new ScheduleTemplateDataBundle(
                        templateData, positionData, labelData, reminderData);
        }

        int? IScheduleTemplateEditRepository.GetMaxPosition()
        {
            // Positions are sorted descending and the first is taken, so positions 0, 3 and 7 give
            // 7, and no rows give null.
            return EnumerateScheduleTemplatePositionData(null, x => x.Position, OrderMode.Descending)
                   .FirstOrDefault()?.Position;
        }

        ClientScheduleTemplateId IScheduleTemplateEditRepository.Insert(ScheduleTemplateData data)
        {
            // Returns the new template's id, which keys the position, label and reminder rows
            // inserted after it.
            return InsertData(data);
        }

        void IScheduleTemplateEditRepository.Insert(ScheduleTemplatePositionData data)
        {
            InsertData(data);
        }

        void IScheduleTemplateEditRepository.Insert(ScheduleTemplateLabelData data)
        {
            InsertData(data);
        }

        void IScheduleTemplateEditRepository.Insert(ScheduleTemplateReminderData data)
        {
            InsertData(data);
        }

        void IScheduleTemplateEditRepository.Update(ScheduleTemplateData data)
        {
            UpdateData(data, false);
        }

        void IScheduleTemplateEditRepository.Update(ScheduleTemplateLabelData data)
        {
            UpdateData(data, false);
        }

        void IScheduleTemplateEditRepository.Update(ScheduleTemplateReminderData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Reminders are the only part with a delete member here; it goes through a helper that
        /// takes now instead of through Update.
        /// </summary>
        void IScheduleTemplateEditRepository.Delete(ClientScheduleTemplateReminderId id, JstClientDateTime now)
        {
            DeleteScheduleTemplateReminder(id, now);
        }
    }
}
