/*
 * Returns a user record in reply to account info registration.
 */
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Shared.Responses
{
    public class RegisterAccountInfoResponse
    {
        public UserResponse User { get; set; }
    }
}
