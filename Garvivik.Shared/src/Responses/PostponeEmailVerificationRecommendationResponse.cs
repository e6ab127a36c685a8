/*
 * Empty response payload type, with no members to fill or read.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class PostponeEmailVerificationRecommendationResponse
{
}
