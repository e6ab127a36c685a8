using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Synchronization;

/// <summary>
/// 指定位置（アンカー位置）で押す単独スタンプ追加リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class AnchoredStandaloneStampRequest
    : SynchronizationRequestBase, IIdentifiable<StandaloneStampId>
{
    /// <summary>
    /// 単独スタンプID
    /// </summary>
    public StandaloneStampId StandaloneStampId { get; set; }

    /// <summary>
    /// アンカー位置に指定スタンプが有効かどうか
    /// </summary>
    public RequestProperty<bool> IsActive { get; set; }

    /// <summary>
    /// 対象日付
    /// </summary>
    public RequestProperty<UserDate> OriginDate { get; set; }

    /// <summary>
    /// スタンプID
    /// </summary>
    public RequestProperty<StampId> StampId { get; set; }

    /// <summary>
    /// X座標の基準位置
    /// </summary>
    public RequestProperty<StampHorizontalAnchor> AnchorX { get; set; }

    /// <summary>
    /// X座標の補正値
    /// </summary>
    public RequestProperty<float> OffsetX { get; set; }

    /// <summary>
    /// Y座標の基準位置
    /// </summary>
    public RequestProperty<StampVerticalAnchor> AnchorY { get; set; }

    /// <summary>
    /// Y座標の補正値
    /// </summary>
    public RequestProperty<float> OffsetY { get; set; }

    /// <summary>
    /// スタンプ設置日時
    /// </summary>
    public RequestProperty<JstClientDateTime> PlacedAt { get; set; }

    /// <summary>
    /// Identity is the standalone stamp ID, not OriginDate. The date is an ordinary
    /// RequestProperty, so moving a stamp to another day keeps it the same object. The explicit
    /// interface member keeps ObjectId hidden unless the request is used through IIdentifiable.
    /// </summary>
    StandaloneStampId IIdentifiable<StandaloneStampId>.ObjectId => StandaloneStampId;
}
