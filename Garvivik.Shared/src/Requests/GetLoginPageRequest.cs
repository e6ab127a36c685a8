using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
///     ログイン後ページ取得リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class GetLoginPageRequest
{
}
