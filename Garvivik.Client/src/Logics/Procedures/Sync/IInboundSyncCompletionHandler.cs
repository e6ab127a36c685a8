/*
 * Marks a local sync record as synchronized when an inbound sync round completes, unless the
 * record is gone, was edited after the request, or its server ID was rejected.
 * InboundSyncCompletionParameters carries the rejected-ID set and the repository to each handler's
 * OnCompleted. A subclass of the base decides which rejected IDs apply to its type and which
 * server ID its record holds. ClientId and OriginalUpdatedAt are fixed at construction and checked
 * later at completion. A shared no-op handler and a stub change set that reports every property as
 * changed are also defined here.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using System;
using System.Collections.Generic;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    // 一旦、IDataChangeSet を定義しているので同じ様に定義だけはしておこうかと。
    public class StubDataChangeSet<TData> : IDataChangeSet<TData> where TData : UserDataObjectBase
    {
        private StubDataChangeSet() { }

        /// <summary>
        /// One shared instance per TData; the private constructor keeps it the only one.
        /// </summary>
        public static IDataChangeSet<TData> Instance { get; } = new StubDataChangeSet<TData>();

        /// <summary>
        /// Answers true for any property name, so anything reading this set treats every field as
        /// modified.
        /// </summary>
        public bool HasChanged([NotNull] string propertyName) => true;
    }

    public class InboundSyncCompletionParameters
    {
        [NotNull]
        public UserDataObjectIdSet RejectedIds { get; }
        [NotNull]
        public IInboundSyncRepository Repository { get; }

        public InboundSyncCompletionParameters([NotNull] UserDataObjectIdSet rejectedIds, [NotNull] IInboundSyncRepository repository)
        {
            RejectedIds = rejectedIds;
            Repository = repository;
        }
    }

    public static class InboundSyncCompletionHandler
    {
        /// <summary>
        /// A single do-nothing handler, reused by every caller that needs a handler but has no
        /// completion work.
        /// </summary>
        public static IInboundSyncCompletionHandler Empty { get; } = new EmptyHandler();

        private class EmptyHandler : IInboundSyncCompletionHandler
        {
            public void OnCompleted(InboundSyncCompletionParameters parameters) { }
        }
    }

    public abstract class SyncRequestCompletionHandlerBase<TRealmObject, TServerId> : IInboundSyncCompletionHandler
        where TRealmObject : Realms.RealmObject, ISyncRealmObject, IUserDataRealmObject
        where TServerId : struct, IObjectId
    {
        /// <summary>
        /// Null means this type has no entries in the rejected set, and OnCompleted then skips the
        /// rejection check.
        /// </summary>
        [CanBeNull]
        protected abstract HashSet<TServerId> SelectRejectedIds(UserDataObjectIdSet rejectedIds);
        /// <summary>
        /// Null means the record has no server ID yet; OnCompleted logs this and leaves the state
        /// unchanged.
        /// </summary>
        [CanBeNull]
        protected abstract TServerId? SelectServerId(TRealmObject data);

        protected long ClientId { get; }
        /// <summary>
        /// The record's ClientUpdatedAt as it was when the request was built; any later local edit
        /// changes it and blocks completion.
        /// </summary>
        protected DateTimeOffset OriginalUpdatedAt { get; }

        protected SyncRequestCompletionHandlerBase(long clientId, DateTimeOffset originalUpdatedAt)
        {
            ClientId = clientId;
            OriginalUpdatedAt = originalUpdatedAt;
        }

        /// <summary>
        /// Checks run in order: the record exists, its timestamp is unchanged, and it is not
        /// rejected. Only when all of them pass is the state set to Synchronized, and each early
        /// return leaves it as it was.
        /// </summary>
        public virtual void OnCompleted(InboundSyncCompletionParameters parameters)
        {
            var target = GetRealmObjectOrNull(ClientId, parameters.Repository);
            if (target == null)
            {
                Logger.Warn(
                    $"Ignore update '{typeof(TRealmObject).Name}.SynchronizationState'" +
                    $" because {typeof(TRealmObject).Name} match to primary key '{ClientId}' is missing.");
                return;
            }

            // Any mismatch stops here. For example, a snapshot of 10:00 against a stored 10:05
            // returns without marking the record.
            if (OriginalUpdatedAt != target.ClientUpdatedAt)
            {
                // NOTE: サーバーからの変更通知が割り込まれ、スケジュールの取得で同期済になって居た場合など。
                // NOTE: この場合 SynchronizationState を完了にはしない。
                return;
            }

            var rejectedIds = SelectRejectedIds(parameters.RejectedIds);
            if (rejectedIds != null)
            {
                var id = SelectServerId(target);

                // A record without a server ID can't be matched against the rejected set, so it is
                // left unsynchronized rather than assumed accepted.
                if (id == null)
                {
                    Logger.Warn($"Ignore update '{typeof(TRealmObject).Name}.SynchronizationState' because {typeof(TServerId).Name} is not assigned.");
                    return;
                }

                if (rejectedIds.Contains(id.Value))
                {
                    Logger.Info($"Ignore update '{typeof(TRealmObject).Name}.SynchronizationState' because {typeof(TServerId).Name}({id.Value}) is rejected.");
                    return;
                }
            }

            target.SynchronizationState = (int)SynchronizationState.Synchronized;
        }

        /// <summary>
        /// Virtual so a subclass can look the record up another way; the default finds it by
        /// ClientId as the primary key.
        /// </summary>
        [CanBeNull]
        protected virtual TRealmObject GetRealmObjectOrNull(long id, IInboundSyncRepository repository) =>
            repository.FindRealmObjectOrNull<TRealmObject>(id);
    }
}
