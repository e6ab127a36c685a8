/*
 * Bundles the user id, client id and client token that identify a signed-in client.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Infrastructures
{
    public class UserAuthentication
    {
        public UserId                 UserId        { get; }
        public UserClientId           UserClientId  { get; }
        public PlainAuthenticationToken ClientToken  { get; }

        public UserAuthentication(UserId userId, UserClientId userClientId, PlainAuthenticationToken clientToken)
        {
            UserId        = userId;
            UserClientId  = userClientId;
            ClientToken   = clientToken;
        }

        /// <summary>
        /// None is a single shared instance holding default values for all three fields. With no
        /// Equals override, it compares equal only to itself.
        /// </summary>
        public static UserAuthentication None { get; } = new UserAuthentication(default, default, default);
    }
}
