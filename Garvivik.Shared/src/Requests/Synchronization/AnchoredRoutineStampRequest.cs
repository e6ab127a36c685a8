using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Synchronization;

/// <summary>
/// 指定位置（アンカー位置）で押すルーティンのスタンプ追加リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class AnchoredRoutineStampRequest
    : SynchronizationRequestBase, IIdentifiable<RoutineId>
{
    /// <summary>
    /// ルーティンID
    /// </summary>
    public RoutineId RoutineId { get; set; }

    /// <summary>
    /// アンカー位置に指定スタンプが有効かどうか
    /// </summary>
    public RequestProperty<bool> IsActive { get; set; }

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
    /// Exposes RoutineId as the object identity only when the request is viewed as
    /// IIdentifiable&lt;RoutineId&gt;. Keeps the public surface to RoutineId alone, while every
    /// other field stays wrapped in RequestProperty and is set or left out one field at a time.
    /// </summary>
    RoutineId IIdentifiable<RoutineId>.ObjectId => RoutineId;
}
