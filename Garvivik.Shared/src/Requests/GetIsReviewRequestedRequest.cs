using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
///     ストア審査の要求有無取得リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class GetIsReviewRequestedRequest
{
}
