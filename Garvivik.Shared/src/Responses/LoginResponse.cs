/*
 * Returns the logged-in user record and its user client record.
 */
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Shared.Responses
{
    public class LoginResponse
    {
        public UserResponse User { get; set; }
        public UserClientResponse UserClient { get; set; }
    }
}
