/*
 * Holds one Realm instance and one profiler session per repository object. It runs at most one
 * explicit write transaction at a time. Callers enable the transaction, do their writes and
 * register callbacks, then complete it; the callbacks run only after the commit. Ids are issued
 * from a counter row whose primary key is 1, and that counter is advanced inside the same Realm.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Client.Data.Repositories.Defaults;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// Null whenever no transaction is open. Both the Enable and Complete checks rely on this.
        /// </summary>
        private Transaction? _transaction;
        private List<Action>? _afterCompleteTransactionActions;

        private Realm Realm { get; }
        // ReSharper disable once InconsistentNaming
        public IProfilerSession ProfilerSession { get; }

        protected DefaultDbRepositoryBase(DefaultDbRepositoryConstructionArgs args)
        {
            var className = GetType().Name;
            // The session becomes a child of the current thread's session when one exists;
            // otherwise a standalone session is created.
            ProfilerSession = (Profiler.Instance.GetSessionForCurrentThread()?.CreateChildSession(className, ProfilerCategory.RealmConnection)) ??
                              (Profiler.Instance.CreateSession(className, false, false));
            Realm = Realm.GetInstance(args.RealmConfig);
        }

        public void Dispose()
        {
            _transaction?.Dispose();
            Realm.Dispose();
            ProfilerSession?.Dispose();
        }

        public void EnableTransaction()
        {
            // Nested transactions are rejected.
            if (_transaction != null)
            {
                throw new InvalidOperationException("既にトランザクションが開始されています。");
            }

            _transaction = Realm.BeginWrite();
            _afterCompleteTransactionActions = new List<Action>();
        }

        public void CompleteTransaction()
        {
            if (_transaction == null || _afterCompleteTransactionActions == null)
            {
                throw new InvalidOperationException("トランザクションが開始されていません。");
            }

            // The actions run only after the commit and disposal. If one action throws, the ones
            // after it are skipped, but the data is already committed.
            _transaction.Commit();
            _transaction.Dispose();
            _transaction = null;
            foreach (var action in _afterCompleteTransactionActions)
            {
                action?.Invoke();
            }
        }

        public void RegisterAfterCompleteTransactionAction(Action action)
        {
            // Actions can only be registered while a transaction is open.
            if (_afterCompleteTransactionActions == null || _transaction == null)
            {
                throw new InvalidOperationException("トランザクションが開始されていません。");
            }

            _afterCompleteTransactionActions.Add(action);
        }

        public void RegisterParentProfilerSession(IProfilerSession parentProfilerSession)
        {
            ProfilerSession?.SetParentSession(parentProfilerSession, ProfilerCategory.RealmConnection);
        }

        /// <summary>
        /// For example, if LastId is 10 and count is 3, LastId becomes 13 and the ids start at 11
        /// with a count of 3. When there is no counter row yet, one is created with LastId set to
        /// count, and the ids start at 1.
        /// </summary>
        protected SequentialIds IssueAndGetIds(int count)
        {
            var issuance = Realm.Find<IssuanceRealmObjectV1>(1);
            var id = issuance?.LastId ?? 0L;
            if (issuance != null)
            {
                issuance.LastId = id + count;
            }
            else
            {
                Realm.Add(new IssuanceRealmObjectV1
                {
                    IdGroup = 1,
                    LastId = count
                }, false);
            }

            return new SequentialIds(id + 1, count);
        }

        protected long IssueAndGetId()
        {
            // Takes the first, and only, id from a batch of one.
            return IssueAndGetIds(1)[0];
        }
    }
}
