/*
 * Restores purchases through the commerce service. When anything was restored, it writes the
 * returned plan, stamp set and theme statuses into the local user context in one transaction,
 * reloads those three statuses, and activates ad removal if the response carries an ad removal
 * status. Every failure path logs, flushes the log and returns a failure with a user-facing
 * message.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class Restoration : ProcedureBase
    {
        /// <summary>
        /// ユーザー操作起因のリストアを実行する．購入状態をすべてリセットする．
        /// </summary>
        /// <returns>
        /// エラー時はエラーメッセージを取得できる．
        /// </returns>
        public async Task<OperationResult> RestoreAsync(
            RestorePurchasesReason reason)
        {
            try
            {
                var response = await GarvivikApplication.Current.CommerceService
                    .RestorePurchasesAsync(reason);
                // A null response and a response with nothing restored are both reported as the
                // no-purchase-history failure, and no local state is changed.
                if (!(response?.HasRestoredItem ?? false))
                {
                    Logger.Info("Nothing to restore.");
                    Logger.FlushLog();
                    return OperationResult.Failure(
                        "購入履歴はありません。");
                }

                var ctx = GarvivikApplication.Current.UserContext;

                using (var repo = DbRepositories.UserContextWithTransaction())
                {
                    // All three updates share one transaction, so they are committed together;
                    // builtin stamp set responses are passed as null here.
                    ctx.PlanStatus.UpdateWith(repo, response.PlanStatuses);
                    ctx.StampSetStatus.UpdateWith(
                        repo, response.StampSetStatuses, builtinStampSetResponses: null);
                    ctx.ThemeStatus.UpdateWith(repo, response.ThemeStatuses);
                    repo.CompleteTransaction();
                }

                // Reloaded only after the transaction block has closed, so the caches read the
                // committed statuses.
                ctx.PlanStatus.Refresh();
                ctx.StampSetStatus.Refresh();
                ctx.ThemeStatus.Refresh(userClientId: null);

                if (response.AdRemovalStatus != null)
                {
                    // 【経緯と意図】
                    // UserContext にはサービス内で決定された広告除去状態そのものだけを持たせ，
                    // 表示部にどう使わせるかは上位のプロシージャーでひもづけさせることを，GarvivikApplication.Current.UserContext は期待している．
                    // 将来的に，必要ならなんらかのタイミングで触媒を走らせるかもしれないし，したくなったら便利なように切り替えてやっても良い．
                    // しかし，手の込んだ上位の処理はしなくても良い場合もある．
                    // 今回は仕組みなんか無視してシンプルに処理する．
                    new AdRemoval().Activate();
                }
                
                return OperationResult.Success();
            }
            catch (ClientCommerceException ex)
            {
                // Commerce exceptions pass their own message to the caller; any other exception
                // gets the generic retry message below.
                Logger.Error(ex);
                Logger.FlushLog();
                return OperationResult.Failure(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Logger.FlushLog();
                return OperationResult.Failure(
                    "復元に失敗しました。しばらく経ってから再度お試しください。");
            }
        }
    }
}
