/*
 * Response payload carrying one server-side JST timestamp, EmailAddressVerifiedAt.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class ChangeEmailAddressWithVerifyResponse
{
    public JstServerDateTime EmailAddressVerifiedAt { get; set; }
}
