/*
 * Bundles a MasterRepository built here from a MasterCacheOperator with a repository factory
 * passed in from outside.
 */
using System;
using Garvivik.Client.Repositories.Defaults;

namespace Garvivik.Client.Repositories
{
    public class StaticRepositories : IDisposable
    {
        public MasterRepository Master { get; }
        public DefaultDbRepositoryFactory RepositoryFactory { get; }

        public StaticRepositories(MasterCacheOperator masterCacheOperator, DefaultDbRepositoryFactory repositoryFactory)
        {
            Master = new MasterRepository(masterCacheOperator);
            RepositoryFactory = repositoryFactory;
        }

        /// <summary>
        /// Disposes only Master; RepositoryFactory is not disposed here, so its lifetime stays with
        /// the code that supplied it.
        /// </summary>
        public void Dispose()
        {
            Master.Dispose();
        }
    }
}
