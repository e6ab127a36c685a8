using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// メールアドレス検証の推奨判定を取得するリクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class GetIsEmailVerificationRecommendedRequest
{
}
