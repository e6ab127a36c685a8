/*
 * Stores the position of each stamp set. It can read all positions, one position that may be
 * missing, and insert or update a single position record.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IStampSetPositionRepository : IDbRepository, IDisposable
    {
        /// <summary>
        /// The result is keyed by StampSetId, so it holds at most one position per stamp set.
        /// </summary>
        [NotNull]
        IReadOnlyDictionary<StampSetId, UserStampSetPositionData> GetPositions();

        [CanBeNull]
        UserStampSetPositionData GetPositionOrNull(StampSetId id);

        void Insert([NotNull] UserStampSetPositionData data);

        void Update([NotNull] UserStampSetPositionData data);
    }
}
