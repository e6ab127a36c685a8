/*
 * Describes one synchronized statistics record: its identifier plus the client, month, kind and
 * value. Each of those four is wrapped in RequestProperty, while the identifier is a plain
 * property.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Synchronization;

[Preserve(AllMembers = true)]
public class UserClientStatisticsRequest : SynchronizationRequestBase, IIdentifiable<UserClientStatisticsId>
{
    /// <summary>
    /// SyncControlJson上のUID
    /// </summary>
    public UserClientStatisticsId UserClientStatisticsId { get; set; }

    public RequestProperty<UserClientId> UserClientId { get; set; }

    /// <summary>
    /// 集計月
    /// </summary>
    public RequestProperty<UserDate> Month { get; set; }

    /// <summary>
    /// 集計項目
    /// </summary>
    public RequestProperty<UserClientStatisticsKind> Kind { get; set; }

    /// <summary>
    /// 集計値
    /// </summary>
    public RequestProperty<int> Value { get; set; }

    /// <summary>
    /// Implemented explicitly, so ObjectId can be reached only through IIdentifiable. It returns
    /// the same value as UserClientStatisticsId.
    /// </summary>
    UserClientStatisticsId IIdentifiable<UserClientStatisticsId>.ObjectId => UserClientStatisticsId;
}
