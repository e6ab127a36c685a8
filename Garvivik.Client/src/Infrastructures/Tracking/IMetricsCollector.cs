/*
 * Declares a single hook for collecting metrics before an inbound sync.
 */
#nullable enable


namespace Garvivik.Client.Infrastructures.Tracking
{
    public interface IMetricsCollector
    {
        void CollectBeforeInboundSync();
    }
}
#nullable restore
