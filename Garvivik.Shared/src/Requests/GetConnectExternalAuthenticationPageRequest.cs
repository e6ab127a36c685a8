using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
///     外部サービスとの連携認証ページ取得リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class GetConnectExternalAuthenticationPageRequest
{
}
