using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Synchronization;

/// <summary>
/// 指定位置（アンカー位置）で押すスケジュールのスタンプ追加リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class AnchoredScheduleStampRequest
    : SynchronizationRequestBase, IIdentifiable<ScheduleId>
{
    /// <summary>
    /// スケジュールID
    /// </summary>
    public ScheduleId ScheduleId { get; set; }

    /// <summary>
    /// アンカー位置に指定スタンプが有効かどうか
    /// </summary>
    public RequestProperty<bool> IsActive { get; set; }

    /// <summary>
    /// カレンダーID
    /// </summary>
    public RequestProperty<CalendarId> CalendarId { get; set; }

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
    /// Identity is ScheduleId alone. CalendarId is a RequestProperty rather than part of the key,
    /// so the same schedule stays one object even if its calendar changes. The explicit interface
    /// member keeps ObjectId off the public shape of this class.
    /// </summary>
    ScheduleId IIdentifiable<ScheduleId>.ObjectId => ScheduleId;
}
