/*
 * Keeps widget count metrics per user client and widget kind. Callers look up a record, which may
 * be missing, then insert or update it.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IUserClientWidgetCountMetricsRepository : IDbRepository, IDisposable
    {
        /// <summary>
        /// A null result tells the caller to insert a new record rather than update one.
        /// </summary>
        [CanBeNull]
        UserClientWidgetCountMetricsData GetByUserClientIdAndWidgetKindOrNull(
            UserClientId userClientId, WidgetKind widgetKind);

        void Insert([NotNull] UserClientWidgetCountMetricsData data);

        void Update([NotNull] UserClientWidgetCountMetricsData data);
    }
}
