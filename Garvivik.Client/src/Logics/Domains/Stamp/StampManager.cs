/*
 * Manages the user's owned stamp sets as two lists keyed by StampState: InUse, sorted for display,
 * and Hidden. RefreshAll fetches stamp set statuses from the server, joins them with locally
 * stored positions and splits the result by each position's hidden flag. MoveTo and RemoveAll
 * change the in-memory lists first and then write the affected positions to the local database in
 * one transaction. Both then refresh the user's stamp sets so other views pick up the change. The
 * thumbnail file helper is shared with StampManagerItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Mio;

namespace Garvivik.Client.Logics.Domains.Stamp
{
    public partial class StampManager
    {
        private readonly Lazy<DirectoryPath> _baseDirectory =
            new Lazy<DirectoryPath>(() => GarvivikApplication.Current.Directories.Temp
                .ChildDirectory("StampManager").EnsureCreated());

        private readonly ReactiveProperty<StampManagerState> _state =
            new ReactiveProperty<StampManagerState>(StampManagerState.Initial);

        public StampManager()
        {
            Items = new IndexedLookupWithEmptyKey<StampState, StampManagerItem>();
        }

        private UserId UserId => GarvivikApplication.Current.UserContext.UserId;

        public IReadOnlyReactiveProperty<StampManagerState> State => _state;

        public IndexedLookupWithEmptyKey<StampState, StampManagerItem> Items { get; }

        public void RefreshAll()
        {
            InternalRefreshAllAsync().Forget();
        }

        private async Task InternalRefreshAllAsync()
        {
            // Loading is set before the fetch. The status and stamp set refreshes below run even
            // when the fetch fails.
            _state.Value = StampManagerState.Loading;

            var userContext = GarvivikApplication.Current.UserContext;
            var stampSetStatus = userContext.StampSetStatus;

            var ok = await stampSetStatus.FetchAsync();
            stampSetStatus.Refresh();
            userContext.StampSets.Refresh();

            // Both lists are cleared before ok is checked, so an offline result shows empty lists
            // rather than the previous ones.
            Items.Clear();

            if (!ok)
            {
                _state.Value = StampManagerState.Offline;
            }
            else
            {
                Dictionary<StampSetId, UserStampSetPositionData> repoDict;

                using (var repo = DbRepositories.StampSetPosition())
                {
                    repoDict = repo.GetPositions().ToDictionary();
                }

                // Keeps only positions whose stamp set still appears in the server statuses and
                // groups them by the local hidden flag; ToLookup returns an empty group for a
                // missing key.
                var lookup = repoDict.Values
                    .Where(x => stampSetStatus.Statuses.ContainsKey(x.StampSetId))
                    .Select(x => new StampManagerItem(stampSetStatus.Statuses[x.StampSetId], x, _baseDirectory.Value))
                    .ToLookup(x => x.IsDeleted);

                // Visible sets stay InUse even when not activated; only the order from
                // SortComparers.Stamp is applied.
                Items.AddRange(StampState.InUse, lookup[false]
                    .OrderBy(x => x, SortComparers.Stamp));

                // Hidden sets that are no longer activated are left out entirely. RemoveAll
                // applies the same rule.
                Items.AddRange(StampState.Hidden, lookup[true]
                    .Where(x => !x.IsDisabled));

                _state.Value = StampManagerState.Loaded;

                userContext.StampSets.Refresh();
            }
        }

        /// <summary>
        /// Any out-of-range index, or equal indexes, ends the call silently with nothing changed or
        /// written.
        /// </summary>
        public void MoveTo(int srcIndex, int dstIndex)
        {
            if (srcIndex == dstIndex)
            {
                return;
            }

            if (srcIndex < 0)
            {
                return;
            }

            if (srcIndex >= Items[StampState.InUse].Count)
            {
                return;
            }

            if (dstIndex < 0)
            {
                return;
            }

            if (dstIndex >= Items[StampState.InUse].Count)
            {
                return;
            }

            Items.MoveAt(StampState.InUse, srcIndex, dstIndex);

            using (var repo = DbRepositories.StampSetPositionWithTransaction())
            {
                var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

                // Positions are renumbered from 1 in list order. For example, if A, B, C become B,
                // C, A, all three get new positions and are written. An item whose index did not
                // change already holds its position, so UpdatePosition skips it.
                for (var i = 0; i < Items[StampState.InUse].Count; i++)
                {
                    var item = Items[StampState.InUse][i];

                    if (item.IsDeleted) continue;

                    var position = i + 1;

                    item.UpdatePosition(position, UserId, repo, now);
                }

                // The position updates are committed together only here, after every item has been
                // processed.
                repo.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.StampSets.Refresh();
        }

        public void RemoveAll(ImmutableHashSet<StampSetId> ids)
        {
            // ToArray takes a snapshot, so removing from the list below cannot disturb the
            // enumeration. Ids not found among InUse items are ignored.
            var removing = Items[StampState.InUse].Where(x => ids.Contains(x.Id)).ToArray();

            foreach (var item in removing)
            {
                Items.Remove(StampState.InUse, item);
            }

            using (var repo = DbRepositories.StampSetPositionWithTransaction())
            {
                var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

                foreach (var item in removing)
                {
                    item.Remove(UserId, repo, now);
                }

                repo.CompleteTransaction();
            }

            // Moved to Hidden only if still activated, which matches how RefreshAll builds the
            // Hidden list.
            foreach (var item in removing)
            {
                if (item.IsDisabled) continue;

                Items.Add(StampState.Hidden, item);
            }

            GarvivikApplication.Current.UserContext.StampSets.Refresh();
        }

        /// <summary>
        /// A new GUID on every call means each thumbnail download writes to its own file.
        /// </summary>
        internal static FilePath GetThumbnailFile(StampSetId id, DirectoryPath baseDirectory)
        {
            return baseDirectory.ChildFile($"Item_{StampSetId.UnsafeGetValue(id)}_{Guid.NewGuid():N}.png");
        }
    }
}
