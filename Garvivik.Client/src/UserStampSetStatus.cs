/*
 * Keeps a per-user map from stamp set id to its status, read from the local user database, and
 * refreshes that database from the server. Refresh replaces the map with the stored rows.
 * FetchAsync asks the server for purchased and built-in stamp set statuses and rewrites the stored
 * rows through UpdateWith inside one transaction. The static UpdateWith does the
 * delete-then-insert work against a repository it is given. The instance overloads add the user
 * id, and the outermost one also opens and completes the transaction.
 */
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Commerce;
using Garvivik.Shared.Responses.Commerce;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Garvivik.Client
{
    public class UserStampSetStatus
    {
        /// <summary>
        /// Keyed by stamp set id and filled only by Refresh.
        /// </summary>
        private readonly Dictionary<StampSetId, StatusEntry> _statuses;
        public IReadOnlyDictionary<StampSetId, StatusEntry> Statuses => _statuses;

        public UserId UserId { get; }

        public UserStampSetStatus(UserId userId)
        {
            _statuses = new Dictionary<StampSetId, StatusEntry>();
            UserId = userId;
        }

        /// <summary>
        /// The rows are read and the repository disposed before Clear, so a failing read throws
        /// with the previous map intact; when two rows share a stamp set id the later one wins.
        /// </summary>
        public UserStampSetStatus Refresh()
        {
            IReadOnlyList<UserStampSetStatusData> list;
            using (var repo = DbRepositories.UserContext())
            {
                list = repo.GetUserStampSetStatuses(UserId);
            }
            _statuses.Clear();
            foreach (var r in list)
            {
                _statuses[r.StampSetId] = new StatusEntry(r.StampSetId, r.Name, r.Reason, r.StampSetCommodityId, r.StampSetCommoditySKUId, r.ActivatedAt, r.UsableUntil, r.Status);
            }
            return this;
        }

        /// <summary>
        /// Returns true once the server response has been written to the database; that path leaves
        /// Statuses as it was until Refresh runs. On any exception it logs, reloads the map from
        /// the database and returns false.
        /// </summary>
        public async Task<bool> FetchAsync()
        {
            try
            {
                var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext);
                var response = await api.Commerce.GetStampSetStatusesAsync(new GetStampSetStatusesRequest());
                UpdateWith(response.Statuses, response.BuiltinStampSetStatuses);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // If this reload throws, that exception leaves FetchAsync instead of the false
                // result.
                Refresh();
                return false;
            }
        }

        /// <summary>
        /// Replaces the user's stored stamp set rows. A null built-in list deletes only the
        /// non-built-in rows and keeps stored built-in ones, while a non-null list deletes all rows
        /// and inserts both lists. E.g. 2 purchased and null built-in: purchased rows replaced by
        /// 2, built-in rows kept; 2 purchased and 3 built-in: every row deleted, 5 inserted.
        /// </summary>
        internal static void UpdateWith(IPurchaseStatusesUpdateRepository repo, [NotNull] IReadOnlyList<StampSetStatusResponse> stampSetResponses, IReadOnlyList<BuiltinStampSetStatusResponse>? builtinStampSetResponses, UserId userId)
        {
            // One timestamp serves the whole batch, so every inserted row has equal created and
            // updated times.
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            if (builtinStampSetResponses == null)
            {
                repo.RemoveNonBuiltinUserStampSetStatuses();
            }
            else
            {
                repo.RemoveAllUserStampSetStatuses();
            }

            var toInsert = stampSetResponses.Select((x, i) => new UserStampSetStatusData
            {
                UserStampSetStatusId = new ClientUserStampSetStatusId(StampSetId.UnsafeGetValue(x.StampSetId)),    //暫定的にStampSetIdそのものにした
                UserId = userId,
                StampSetId = x.StampSetId,
                Name = x.Name,
                Reason = x.Reason,
                StampSetCommodityId = x.StampSetCommodityId,
                StampSetCommoditySKUId = x.StampSetCommoditySKUId,
                ActivatedAt = x.ActivatedAt,
                Status = x.Status,
                UsableUntil = x.UsableUntil,

                ClientCreatedAt = now,
                ClientUpdatedAt = now,
                ClientDeletedAt = null,
            });

            // Built-in rows always take Reason Builtin and have no commodity, SKU or end date.
            if (builtinStampSetResponses != null)
            {
                toInsert = toInsert.Concat(builtinStampSetResponses.Select((x, i) => new UserStampSetStatusData
                {
                    UserStampSetStatusId = new ClientUserStampSetStatusId(StampSetId.UnsafeGetValue(x.StampSetId)),    //暫定的にStampSetIdそのものにした
                    UserId = userId,
                    StampSetId = x.StampSetId,
                    Name = x.Name,
                    Reason = StampSetAssignmentReason.Builtin,
                    StampSetCommodityId = null,
                    StampSetCommoditySKUId = null,
                    ActivatedAt = x.ActivatedAt,
                    Status = x.Status,
                    UsableUntil = null,

                    ClientCreatedAt = now,
                    ClientUpdatedAt = now,
                    ClientDeletedAt = null,
                }));
            }

            // toInsert is a lazy query, so the rows are built here, one at a time, as they are
            // inserted.
            foreach (var x in toInsert)
            {
                repo.Insert(x);
            }
        }

        public void UpdateWith(IPurchaseStatusesUpdateRepository repo, IReadOnlyList<StampSetStatusResponse> stampSetResponses, IReadOnlyList<BuiltinStampSetStatusResponse>? builtinStampSetResponses)
        {
            UpdateWith(repo, stampSetResponses, builtinStampSetResponses, UserId);
        }

        public void UpdateWith(IReadOnlyList<StampSetStatusResponse> stampSetResponses, IReadOnlyList<BuiltinStampSetStatusResponse>? builtinStampSetResponses)
        {
            using (var repo = DbRepositories.UserContextWithTransaction())
            {
                UpdateWith(repo, stampSetResponses, builtinStampSetResponses);
                // Reached only when every delete and insert returned without throwing.
                repo.CompleteTransaction();
            }
        }

        /// <summary>
        /// Snapshot of one stored status row; AssignedAt receives the row's ActivatedAt, and the
        /// reason is kept only in a private field.
        /// </summary>
        public class StatusEntry
        {
            public StampSetId StampSetId { get; }
            public string Name { get; }
            private readonly StampSetAssignmentReason Reason;
            public StampSetCommodityId? StampSetCommodityId { get; }
            public StampSetCommoditySKUId? StampSetCommoditySKUId { get; }
            public JstServerDateTime AssignedAt { get; }
            public JstServerDateTime? UsableUntil { get; }
            public StampSetStatus Status { get; }

            public StatusEntry(StampSetId stampSetId, string name, StampSetAssignmentReason reason, StampSetCommodityId? stampSetCommodityId, StampSetCommoditySKUId? stampSetCommoditySKUId, JstServerDateTime assignedAt, JstServerDateTime? usableUntil, StampSetStatus status)
            {
                StampSetId = stampSetId;
                Name = name;
                this.Reason = reason;
                StampSetCommodityId = stampSetCommodityId;
                StampSetCommoditySKUId = stampSetCommoditySKUId;
                AssignedAt = assignedAt;
                UsableUntil = usableUntil;
                Status = status;
            }
        }
    }
}
