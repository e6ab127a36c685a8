namespace Garvivik.Shared;

/// <summary>
/// 固定スタンプの配置位置
/// </summary>
public readonly record struct AnchoredStampPosition(StampHorizontalAnchor AnchorX, float OffsetX, StampVerticalAnchor AnchorY, float OffsetY);
