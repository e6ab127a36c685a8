/*
 * Provides the issuance repository with no members of its own; all behaviour comes from the shared
 * base.
 */
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultIssuanceRepository : DefaultDbRepositoryBase, IIssuanceRepository
    {
        public DefaultIssuanceRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        { }
    }
}
