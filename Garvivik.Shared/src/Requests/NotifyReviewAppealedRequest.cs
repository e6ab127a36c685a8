using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
///     ストア審査申し立て通知リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class NotifyReviewAppealedRequest
{
}
