/*
 * Renames the starred task list, stamped with the caller's time.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IStarredListEditRepository : IDbRepository, IDisposable
    {
        void UpdateStarredTaskListName([NotNull] string name, JstClientDateTime now);
    }
}
