/*
 * Response payload wrapping an optional UserResponse from the synchronization responses namespace.
 */
using Garvivik.Shared.Annotations;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class RegisterAccountInfoWithVerifyEmailResponse
{
    public UserResponse? User { get; set; }
}
