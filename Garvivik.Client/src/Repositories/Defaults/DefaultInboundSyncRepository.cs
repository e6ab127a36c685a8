namespace Garvivik.Client.Repositories.Defaults {
    using System.Linq.Expressions;
    using Garvivik.Shared;
    using Realms;

    /// <summary>
    /// Reactive data repository for inbound sync data.
    /// </summary>
    internal class DefaultInboundSyncRepository : DefaultDbRepositoryBase, IInboundSyncRepository, IInboundSyncRepositoryImpl {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultInboundSyncRepository"/> class.
        /// </summary>
        /// <param name="args">
        /// Construction arguments for the repository.
        /// </param>
        public DefaultInboundSyncRepository(DefaultDbRepositoryConstructionArgs args) : base(args) {
        }

        /// <inheritdoc />
        TRealmObject IInboundSyncRepository.FindRealmObjectOrNull<TRealmObject>(long primaryId) {
            // The explicit interface member forwards to the base lookup, so callers reach it only
            // through IInboundSyncRepository. It returns null when no record of that type has the
            // given primary key.
            return this.FindRealmObjectOrNull<TRealmObject>(primaryId);
        }
    }
}
