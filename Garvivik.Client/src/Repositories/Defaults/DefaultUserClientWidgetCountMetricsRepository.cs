/*
 * Reads, inserts and updates the widget count metrics row of one user client for one widget kind.
 * The lookup can return null when no row matches the client and kind, and because Insert and
 * Update are separate, the caller picks which one applies.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultUserClientWidgetCountMetricsRepository : DefaultDbRepositoryBase, IUserClientWidgetCountMetricsRepository
    {
        public DefaultUserClientWidgetCountMetricsRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public UserClientWidgetCountMetricsData GetByUserClientIdAndWidgetKindOrNull(UserClientId userClientId, WidgetKind widgetKind)
        {
            return GetUserClientWidgetCountMetricsDataByUserClientIdAndWidgetKindOrNull(userClientId, widgetKind, true);
        }

        public void Insert(UserClientWidgetCountMetricsData data)
        {
            InsertData(data);
        }

        public void Update(UserClientWidgetCountMetricsData data)
        {
            UpdateData(data, false);
        }
    }
}
