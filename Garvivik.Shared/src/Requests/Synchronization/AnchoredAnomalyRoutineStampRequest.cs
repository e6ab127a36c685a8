using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Synchronization;

/// <summary>
/// 指定位置（アンカー位置）で押すイレギュラールーティンの追加リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class AnchoredAnomalyRoutineStampRequest
    : SynchronizationRequestBase, IIdentifiable<AnomalyRoutineId>
{
    /// <summary>
    /// イレギュラールーティンID
    /// </summary>
    public AnomalyRoutineId AnomalyRoutineId { get; set; }

    /// <summary>
    /// 同じイレギュラールーティンに紐づく、イレギュラールーティンのスタンプが有効かどうか
    /// </summary>
    public RequestProperty<bool> IsAnomalyRoutineStampActive { get; set; }

    /// <summary>
    /// アンカー位置に指定スタンプが有効かどうか
    /// </summary>
    public RequestProperty<bool> IsAnchoredStampActive { get; set; }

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
    /// Explicit implementation, so the ID is reachable as ObjectId only through IIdentifiable and
    /// never appears as a second public property on the request. This request carries two separate
    /// active flags: one for the anomaly routine's own stamp and one for the anchored stamp, and
    /// the explicit ObjectId returns the anomaly routine ID for both.
    /// </summary>
    AnomalyRoutineId IIdentifiable<AnomalyRoutineId>.ObjectId => AnomalyRoutineId;
}
