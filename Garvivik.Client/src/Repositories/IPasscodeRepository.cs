/*
 * Reads and writes one user-client preference record, looked up by the user client's id, through a
 * disposable database repository.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IPasscodeRepository : IDbRepository, IDisposable
    {
        [NotNull]
        UserClientPreferenceData GetById(UserClientId userClientId);

        void Update([NotNull] UserClientPreferenceData data);
    }
}
