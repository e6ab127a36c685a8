/*
 * Response payload with a single IsValid flag for the email address state.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class GetEmailAddressStateResponse
{
    public bool IsValid { get; set; }
}
