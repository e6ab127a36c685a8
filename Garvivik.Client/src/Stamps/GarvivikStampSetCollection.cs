/*
 * Builds the ordered list of stamp sets the user can place, from local position rows, server
 * statuses and master data. Refresh first inserts a position row for each activated set that has
 * none, then rebuilds the list, keeping only sets present in both the statuses and the master
 * contents that are available and not hidden, sorted by SortComparers.Stamp. Stamp objects come
 * from a cache that Refresh never clears, so the same id yields the same GarvivikStamp across sets
 * and refreshes.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Shared.Responses;
using static Garvivik.Client.Repositories.DbRepositories;

namespace Garvivik.Client.Stamps
{
    /// <summary>
    /// Holds the user's visible stamp sets in sort order and shares one GarvivikStamp per id across
    /// sets.
    /// </summary>
    public class GarvivikStampSetCollection
    {
        private readonly List<GarvivikStampSet> _stampSets;
        private readonly Dictionary<StampId, GarvivikStamp> _stampsCache;

        public UserId UserId { get; }

        public GarvivikStampSetCollection(UserId userId)
        {
            _stampSets = new List<GarvivikStampSet>();
            _stampsCache = new Dictionary<StampId, GarvivikStamp>();
            UserId = userId;
        }

        /// <summary>
        /// Returns a copy, so callers can keep iterating while a later Refresh clears and refills
        /// the list.
        /// </summary>
        public IReadOnlyList<GarvivikStampSet> GetStampSets()
            => _stampSets.ToArray();

        public Task TryDownloadAssets(StampSetId id)
        {
            var stampSet = _stampSets.FirstOrDefault(x => x.Id == id);
            // An id not in the current list, including any id before the first Refresh, yields an
            // already completed task.
            if (stampSet == null) { return Task.CompletedTask; }
            return stampSet.EnsureDownloadAsync();
        }

        public void Refresh()
            => Refresh(GarvivikApplication.Current.UserContext.StampSetStatus.Statuses);

        public GarvivikStampSetCollection Refresh(IReadOnlyDictionary<StampSetId, UserStampSetStatus.StatusEntry> statuses)
        {
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            Dictionary<StampSetId, UserStampSetPositionData> positions;
            using (var repository = StampSetPosition())
            {
                positions = repository.GetPositions().ToDictionary(x => x.Key, x => x.Value);

                // Activated sets with no local position row get one here, at position 0, not
                // hidden, with every timestamp set to the same now.
                var unassignedStatuses = statuses.Values
                    .Where(x => x.Status == StampSetStatus.Activated && !positions.ContainsKey(x.StampSetId))
                    .ToArray();
                if (unassignedStatuses.Any())
                {
                    // The transaction is opened only when there is something to insert; otherwise
                    // the repository is used just for GetPositions.
                    repository.EnableTransaction();
                    foreach (var status in unassignedStatuses)
                    {
                        var data = new UserStampSetPositionData
                        {
                            UserId = UserId,
                            StampSetId = status.StampSetId,
                            Position = 0,
                            Hidden = false,
                            DownloadedAt = now,
                            ClientCreatedAt = now,
                            ClientUpdatedAt = now,
                            ClientDeletedAt = null,
                        };
                        repository.Insert(data);
                        // Adding the new rows to the map lets them appear in the list built below
                        // without reading the repository again.
                        positions[data.StampSetId] = data;
                    }

                    repository.CompleteTransaction();
                }
            }

            _stampSets.Clear();
            var contents = GarvivikApplication.Current.Repositories.Master.StampSetContentsByStampSetId.Value;
            var stampSets = GarvivikApplication.Current.Repositories.Master.StampSetByStampSetId.Value;
            // A row whose set lacks a status or master contents is dropped, and a set missing from
            // the stamp set master defaults to asset version 1.
            _stampSets.AddRange(
                positions.Values.Where(x => statuses.ContainsKey(x.StampSetId) && contents.ContainsKey(x.StampSetId))
                    .Select(x => new GarvivikStampSet(
                        data: x,
                        status: statuses[x.StampSetId],
                        stamps: contents[x.StampSetId].Select(y => GetStamp(y)),
                        stampSetAssetVersion: stampSets.TryGetValue(x.StampSetId, out var master) ? master.AssetVersion : 1
                    ))
                    .Where(x => x.IsAvailable && x.CanShowInStampPlacement)
                    .OrderBy(x => x, SortComparers.Stamp)
            );

            return this;
        }

        public bool IsAvailable(StampId id)
        {
            foreach (var stampSet in GetStampSets())
            {
                // Checks the snapshot from the last Refresh, so a stamp in a set that has become
                // available since then is not found.
                if (stampSet.IsAvailable && stampSet.Stamps.TryGetValue(id, out _)) { return true; }
            }

            return false;
        }

        private GarvivikStamp GetStamp(StampId id)
            => _stampsCache.GetOrAdd(id, x => new GarvivikStamp(x));
    }
}
