/*
 * Defines the provider hierarchy in three layers. The untyped base exposes what the collection
 * needs for ID assignment and completion. The single-type layer adds request creation. The
 * three-type layer implements request creation as a template. CreateRequestOrNull runs a pre-hook,
 * fetches a change set, lets the subclass fill a fresh request, and remembers the outcome.
 * GetCompletionHandler then returns a handler only for a provider whose request was built.
 */
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class SyncRequestProvider
    {
        public abstract bool DemandsNewServerId { get; }
        public abstract bool AssignServerId(long id);
        public abstract IInboundSyncCompletionHandler GetCompletionHandler();

        protected bool SendAll { get; }
        protected IInboundSyncRepository Repository { get; }

        protected SyncRequestProvider(bool sendAll, IInboundSyncRepository repository)
        {
            SendAll = sendAll;
            Repository = repository;
        }
    }

    public abstract class SyncRequestProvider<TRequest> : SyncRequestProvider where TRequest : SynchronizationRequestBase
    {
        public abstract TRequest CreateRequestOrNull();

        protected SyncRequestProvider(bool sendAll, IInboundSyncRepository repository)
            : base(sendAll, repository)
        {
        }
    }

    public abstract class SyncRequestProvider<TRequest, TRealmObject, TData>
        : SyncRequestProvider<TRequest>
        where TRequest : SynchronizationRequestBase, new()
        where TRealmObject : RealmObject
        where TData : UserDataObjectBase
    {
        /// <summary>
        /// False until CreateRequestOrNull succeeds. Each call overwrites it, so the most recent
        /// call decides.
        /// </summary>
        private bool _requireOnCompleted;

        protected TRealmObject Data { get; }

        protected SyncRequestProvider(TRealmObject data, bool sendAll, IInboundSyncRepository repository) 
            : base(sendAll, repository)
        {
            Data = data;
        }

        public override TRequest CreateRequestOrNull()
        {
            OnBeforeCreateRequest();

            var request = new TRequest();
            var changeSet = GetChangeSet();

            // The subclass's result both chooses the return value and enables the completion
            // handler.
            _requireOnCompleted = SetRequestProperties(request, changeSet);

            return _requireOnCompleted ? request : null;
        }

        public override IInboundSyncCompletionHandler GetCompletionHandler()
        {
            // This also covers the case where CreateRequestOrNull was never called.
            if (!_requireOnCompleted)
            {
                return null;
            }

            return CreateCompletionHandler();
        }

        protected abstract bool SetRequestProperties(TRequest request, IDataChangeSet<TData> changeSet);
        protected abstract IInboundSyncCompletionHandler CreateCompletionHandler();

        protected void OnFailedToCreateRequest(string message)
        {
            Logger.Warn($"{typeof(TRequest).Name} の検証に失敗しました: {message}");
        }

        protected virtual void OnBeforeCreateRequest()
        {
        }

        /// <summary>
        /// Subclasses override this to supply real change tracking; otherwise the shared stub
        /// instance is used.
        /// </summary>
        protected virtual IDataChangeSet<TData> GetChangeSet() => StubDataChangeSet<TData>.Instance;
    }
}
