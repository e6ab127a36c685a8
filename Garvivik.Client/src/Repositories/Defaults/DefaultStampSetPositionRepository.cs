namespace Garvivik.Client.Repositories.Defaults {
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Garvivik.Shared;
    using Realms;

    /// <summary>
    /// Reactive data repository for stamp set position data.
    /// </summary>
    internal class DefaultStampSetPositionRepository : DefaultDbRepositoryBase, IStampSetPositionRepository {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultStampSetPositionRepository"/> class.
        /// </summary>
        /// <param name="args">
        /// Construction arguments for the repository.
        /// </param>
        public DefaultStampSetPositionRepository(DefaultDbRepositoryConstructionArgs args) : base(args) {
        }

        /// <inheritdoc />
        public IReadOnlyDictionary<StampSetId, UserStampSetPositionData> GetPositions() {
            // ToDictionary throws if two stored rows share a StampSetId, so each set is expected
            // to have at most one position record. An empty store yields an empty dictionary.
            return this.EnumerateUserStampSetPositionData(null, null, OrderMode.Ascending)
                .ToDictionary(x => x.StampSetId);
        }

        /// <inheritdoc />
        public UserStampSetPositionData? GetPositionOrNull(StampSetId id) {
            // The filter is compared against the raw value because the query expression works on
            // the stored field's primitive type rather than on StampSetId.
            var rawId = StampSetId.UnsafeGetValue(id);
            // FirstOrDefault returns null when no record matches, and only the first row is used
            // if several match.
            return this.EnumerateUserStampSetPositionData(
                x => x.StampSetId == rawId,
                null,
                OrderMode.Ascending).FirstOrDefault();
        }

        /// <inheritdoc />
        public void Insert(UserStampSetPositionData data) {
            this.InsertData(data);
        }

        /// <inheritdoc />
        public void Update(UserStampSetPositionData data) {
            this.UpdateData(data);
        }
    }
}
