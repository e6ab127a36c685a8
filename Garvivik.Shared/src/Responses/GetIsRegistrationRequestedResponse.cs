/*
 * Response payload pairing a requested flag with an expiry count in minutes.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class GetIsRegistrationRequestedResponse
{
    public bool IsRequested { get; set; }
    public int ExpiryMinutes { get; set; }
}
