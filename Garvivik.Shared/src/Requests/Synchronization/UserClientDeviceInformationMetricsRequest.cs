/*
 * Carries one device information metric of a user client as a synchronization request: the plain
 * ID property identifies the record, while the client ID, information kind and value are each
 * wrapped in RequestProperty.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Synchronization;

/// <summary>
/// ユーザークライアントデバイス情報統計リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class UserClientDeviceInformationMetricsRequest
    : SynchronizationRequestBase, IIdentifiable<UserClientDeviceInformationMetricsId>
{
    /// <summary>
    /// ユーザークライアントデバイス情報統計ID
    /// </summary>
    public UserClientDeviceInformationMetricsId UserClientDeviceInformationMetricsId { get; set; }

    /// <summary>
    /// ユーザークライアント情報
    /// </summary>
    public RequestProperty<UserClientId> UserClientId { get; set; }

    /// <summary>
    /// デバイス情報分類
    /// </summary>
    public RequestProperty<DeviceInformationKind> DeviceInformationKind { get; set; }

    /// <summary>
    /// デバイス情報値
    /// </summary>
    public RequestProperty<string> Value { get; set; }

    /// <summary>
    /// Implemented explicitly, so ObjectId is reachable only through an
    /// IIdentifiable&lt;UserClientDeviceInformationMetricsId&gt; reference, where it returns the
    /// public ID property.
    /// </summary>
    UserClientDeviceInformationMetricsId IIdentifiable<UserClientDeviceInformationMetricsId>.ObjectId => UserClientDeviceInformationMetricsId;
}
