/*
 * Writes user, user client and user-client preference objects in their V1 storage form and reads
 * back the client and preference objects by user-client id. Outbound sync behaviour comes from the
 * inherited interface.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IUserRepository : IOutboundSyncRepositoryImpl, IDbRepository, IDisposable
    {
        void Insert([NotNull] UserRealmObjectV1 obj);

        void Insert([NotNull] UserClientRealmObjectV1 obj);

        void Insert([NotNull] UserClientPreferenceRealmObjectV1 obj);

        /// <summary>
        /// Unlike the context repository's data types, this returns the V1 storage object and never
        /// null.
        /// </summary>
        [NotNull]
        UserClientRealmObjectV1 GetUserClient(UserClientId userClientId);

        [NotNull]
        UserClientPreferenceRealmObjectV1 GetUserClientPreference(UserClientId userClientId);
    }
}
