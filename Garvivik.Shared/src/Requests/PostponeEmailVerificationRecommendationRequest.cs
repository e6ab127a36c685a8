using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// メールアドレス検証推奨についての判断を延期するリクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class PostponeEmailVerificationRecommendationRequest
{
}
