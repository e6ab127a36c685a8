/*
 * Supplies a fixed user identity. The user id, client id and plain token given to the constructor
 * are wrapped in a new UserAuthentication on every GetUserAuthentication call, with no lookup or
 * refresh.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Infrastructures
{
    public class AdHocUserAuthenticationProvider : IUserAuthenticationProvider
    {
        private readonly UserId _userId;
        private readonly UserClientId _userClientId;
        private readonly PlainAuthenticationToken _clientToken;

        public AdHocUserAuthenticationProvider(UserId userId, UserClientId userClientId, PlainAuthenticationToken clientToken)
        {
            this._userId = userId;
            this._userClientId = userClientId;
            this._clientToken = clientToken;
        }

        public UserAuthentication GetUserAuthentication()
            => new UserAuthentication(this._userId, this._userClientId, this._clientToken);
    }
}
