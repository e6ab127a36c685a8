/*
 * Counts widgets of one WidgetKind for a user client as an integer Count under its own metrics id.
 * ToString prints the singular label UserClientWidgetCountMetric.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class UserClientWidgetCountMetricsData : UserDataObjectBase
    {
        [NotNull] public ClientUserClientWidgetCountMetricsId UserClientWidgetCountMetricsId { get; set; }
        [NotNull] public UserClientId UserClientId { get; set; }
        [NotNull] public WidgetKind WidgetKind { get; set; }
        [NotNull] public int Count { get; set; }

        public override string ToString() => $"UserClientWidgetCountMetric({string.Join(", ", UserClientWidgetCountMetricsId)})";
    }
}
