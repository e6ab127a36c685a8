/*
 * Adds no members of its own; the constructor only forwards its arguments to
 * DefaultDbRepositoryBase.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultRescueFullSynchronizedUserRepository : DefaultDbRepositoryBase, IRescueFullSynchronizedUserRepository
    {
        public DefaultRescueFullSynchronizedUserRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }
    }
}
