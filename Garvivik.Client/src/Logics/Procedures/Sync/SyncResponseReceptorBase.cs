/*
 * Holds the user ID and repository shared by response receptors. The typed layer declares
 * UpdateBySyncResponse as the entry point that applies a response and returns the updated data. It
 * adds overridable hooks whose defaults accept every response, keep the update unchanged and do
 * nothing afterwards.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class SyncResponseReceptorBase
    {
        protected UserId UserId { get; }

        [NotNull]
        protected IOutboundSyncRepositoryImpl Repository { get; }

        protected SyncResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
        {
            UserId = userId;
            Repository = repository;
        }
    }

    public abstract class SyncResponseReceptorBase<TResponse, TData> : SyncResponseReceptorBase
        where TResponse : SynchronizationResponseBase
        where TData : UserDataObjectBase
    {
        public abstract TData UpdateBySyncResponse([NotNull] TResponse response);

        protected SyncResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        protected virtual bool ValidateSyncResponse([NotNull] TResponse response) => true;

        protected virtual TData CorrectUpdatedDataOrNull([NotNull] TData updatedData, [NotNull] TResponse response, TData originalData) => updatedData;

        protected virtual void PostProcess([NotNull] TData updatedData, [NotNull] TResponse response, TData originalData)
        {
        }

        /// <summary>
        /// Static, so it needs no receptor state. It logs a warning that names the response's
        /// runtime type together with the message.
        /// </summary>
        protected static void OnResponseRejecting([NotNull] TResponse response, string message)
        {
            Logger.Warn($"{response.GetType().Name} の検証に失敗しました: {message}");
        }
    }
}
