using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.iOSWidget;

/// <summary>
/// iOSウィジェットのフォアグラウンド更新有効確認リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class GetIsForegroundUpdateEnabledRequest
{
}
