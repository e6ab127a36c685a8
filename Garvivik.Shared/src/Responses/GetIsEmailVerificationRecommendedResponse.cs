/*
 * Response payload carrying one boolean, IsRecommended, and no other data.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class GetIsEmailVerificationRecommendedResponse
{
    public bool IsRecommended { get; set; }
}
