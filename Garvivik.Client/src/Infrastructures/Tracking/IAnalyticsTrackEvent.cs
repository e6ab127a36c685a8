/*
 * Describes one analytics event as a string key plus a read-only metadata map, the form that
 * IAnalyticsTracker.TrackEvent accepts.
 */
#nullable enable

using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    public interface IAnalyticsTrackEvent
    {
        /// <summary>
        /// イベントキーを取得します。
        /// </summary>
        string Key { get; }

        /// <summary>
        /// メタデータを取得します。
        /// </summary>
        IReadOnlyDictionary<string, object> Metadata { get; }
    }
}
#nullable restore
