/*
 * Response payload whose only content is an expiry count in minutes.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class NotifyReviewAppealedResponse
{
    public int ExpiryMinutes { get; set; }
}
