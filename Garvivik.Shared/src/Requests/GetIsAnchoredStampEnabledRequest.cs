using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// 指定位置（アンカー位置）で押すスタンプ機能が利用できるかどうか取得するリクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class GetIsAnchoredStampEnabledRequest
{
}
