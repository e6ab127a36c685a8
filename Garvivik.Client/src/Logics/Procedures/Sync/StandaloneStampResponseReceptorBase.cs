/*
 * Applies one server sync response for a standalone stamp to the local store, and returns the
 * written row or null. The stamp has no foreign ids to resolve, so after validation the method
 * loads the local row by the stamp's server id. It writes the response values over it, runs the
 * correction hook, inserts or updates the row and marks it synchronized before post-processing.
 * Both rejection paths delete the local stamp keyed by the response's stamp id.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// 大きいスタンプ同期応答受信処理の抽象クラスです。
    /// </summary>
    public abstract class StandaloneStampResponseReceptorBase : SyncResponseReceptorBase<StandaloneStampResponse,
            StandaloneStampData>
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="userId">ユーザー識別子。</param>
        /// <param name="repository">リポジトリの実装。</param>
        protected StandaloneStampResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {

        }

        /// <summary>
        /// 同期応答を使用してデータを更新します。失敗した場合は物理削除されます。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>同期データを返却します。消去申請がされている等の理由により、不整合が生じた場合は null を返却します。</returns>
        public override StandaloneStampData UpdateBySyncResponse([NotNull] StandaloneStampResponse response)
        {
            // 同期応答の検証。
            if (!ValidateSyncResponse(response))
            {
                // A failed validation deletes the local stamp keyed by the response id and returns
                // null. The correction failure below does the same.
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteStandaloneStamp(response.StandaloneStampId);
                return null;
            }

            // オリジナル データの取得。
            var originalData = GetOriginalDataOrNull(response);
            
            // 更新データの取得。
            var updatedData = originalData?.ShallowClone() ?? new StandaloneStampData();
            // The owner comes from the receptor's own UserId, given to the constructor, not from
            // the response. Every stamp written here belongs to the user this receptor was built
            // for.
            updatedData.UserId = UserId;
            // The remaining fields, from origin date to the client timestamps, are copied from the
            // response as they are.
            updatedData.OriginDate = response.OriginDate;
            updatedData.StampId = response.StampId;
            updatedData.PositionX = response.PositionX;
            updatedData.PositionY = response.PositionY;
            updatedData.PlacedAt = response.PlacedAt;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            // 更新データの修正。
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            // A null correction result rejects the response after the row was built, so nothing is
            // inserted or updated.
            if (updatedData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteStandaloneStamp(response.StandaloneStampId);
                return null;
            }

            // データの挿入 / 更新。
            if (originalData == null) // データの挿入。
            {
                // The insert path runs when the server id matched no local row. The follow-up call
                // then links the new local id to the server id and marks it Synchronized, as in
                // the update path.
                Repository.Insert(updatedData);
                
                // 同期で送信されてくる値は、必ずデータベースと同期の取れた値なので、挿入 / 更新に失敗したときを除き、無条件に状態を更新して良い。
                Repository.UpdateStandaloneStampServerIdAndSynchronizationState(
                    updatedData.StandaloneStampId,
                    response.StandaloneStampId,
                    SynchronizationState.Synchronized);
            }
            else // データの更新。
            {
                Repository.Update(updatedData);

                // 同期で送信されてくる値は、必ずデータベースと同期の取れた値なので、挿入 / 更新に失敗したときを除き、無条件に状態を更新して良い。
                Repository.UpdateStandaloneStampServerIdAndSynchronizationState(
                    updatedData.StandaloneStampId,
                    response.StandaloneStampId,
                    SynchronizationState.Synchronized);
            }

            // 更新データの更新後処理。
            PostProcess(updatedData, response, originalData);

            // Non-null only when the stamp was written and post-processed.
            return updatedData;
        }

        /// <summary>
        /// 受信した同期応答に対応するローカル データを取得します。
        /// </summary>
        /// <param name="response">サーバーからの同期応答。</param>
        /// <returns></returns>
        protected virtual StandaloneStampData GetOriginalDataOrNull([NotNull] StandaloneStampResponse response)
        {
            // サーバー識別子からローカル データを取得。
            return Repository.GetStandaloneStampDataOrNull(response.StandaloneStampId, false);
        }
    }
}
