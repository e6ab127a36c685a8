/*
 * Brings the per-widget-kind counts in a local metrics table up to date. A subclass supplies the
 * current counts. The base class then walks every WidgetKind value inside one repository
 * transaction and inserts, updates or leaves each stored row before committing.
 */
using System;
using System.Collections.Generic;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Infrastructures.Tracking
{
    public abstract class UserClientWidgetCountMetricsCollectorBase : IMetricsCollector
    {
        protected abstract IReadOnlyDictionary<WidgetKind, int> CollectWidgetCount();

        public void CollectBeforeInboundSync()
        {
            var widgetCount = CollectWidgetCount();

            var app = GarvivikApplication.Current;
            var userClientId = app.UserContext.UserClientId;
            var now = new JstClientDateTime(DateTimeOffset.Now);

            // All reads and writes share one transaction, and it is completed only after the loop
            // finishes. An exception raised earlier leaves CompleteTransaction uncalled.
            using var repo = DbRepositories.UserClientWidgetCountMetricsWithTransaction();
            foreach (WidgetKind kindValue in Enum.GetValues(typeof(WidgetKind))) {
                var existingData = repo.GetByUserClientIdAndWidgetKindOrNull(userClientId, kindValue);

                // Any kind that is missing from the subclass dictionary counts as 0.
                var count = widgetCount.GetValueOrDefault(kindValue);

                // No row is created for a zero count. An existing row is rewritten only when its
                // count has changed: for example, a stored 2 and a current 0 sets Count to 0 and
                // refreshes ClientUpdatedAt.
                if (existingData == null && count != 0) {
                    repo.Insert(new UserClientWidgetCountMetricsData {
                        UserClientId = userClientId,
                        WidgetKind = kindValue,
                        Count = count,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = null,
                    });
                } else if (existingData != null && existingData.Count != count) {
                    existingData.Count = count;
                    existingData.ClientUpdatedAt = now;
                    repo.Update(existingData);
                }
            }

            repo.CompleteTransaction();
        }
    }
}
