/*
 * Returns a user client record in reply to a client renewal.
 */
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Shared.Responses
{
    public class RenewClientResponse
    {
        public UserClientResponse UserClient { get; set; }
    }
}
