/*
 * Passes one metrics call on to a set of collectors, so that a failure in one collector does not
 * stop the others.
 */
using System;
using System.Collections.Generic;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;

namespace Garvivik.Client.Infrastructures.Tracking
{
    public class AggregateMetricsCollector : IMetricsCollector
    {
        private readonly IEnumerable<IMetricsCollector> _collectors;

        public AggregateMetricsCollector(IEnumerable<IMetricsCollector> collectors)
        {
            _collectors = collectors;
        }

        public void CollectBeforeInboundSync()
        {
            foreach (var c in _collectors)
                try {
                    c.CollectBeforeInboundSync();
                } catch (Exception e) {
                    ProblemReport.Send(ProblemReportCategory.Metrics, "メトリクス収集中に例外が発生しました。", e: e);
                }
        }
    }
}
