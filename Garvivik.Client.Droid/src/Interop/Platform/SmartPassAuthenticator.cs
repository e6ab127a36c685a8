/*
 * Turns a membership benefit on or off on the server through an API client built from the current
 * user context. Both methods report outcomes as a LogicResult rather than throwing. Enabling first
 * reads the server's current status and continues only if that status has the benefit. It then
 * runs a forced outbound sync and applies the sync result to the user context. Any failure is sent
 * as a problem report and mapped to the network-error message.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Shared;
using Garvivik.Shared.Requests;

namespace Garvivik.Client.Droid.Interop.Platform {

    public class SmartPassAuthenticator {
        
        public async Task<LogicResult> EnableSmartPassAsync() {
            try {

                var client = new GarvivikApiClient(GarvivikApplication.Current.UserContext);
                var current = await client.SmartPass.GetCurrentStatusAsync(new GetSmartPassCurrentStatusRequest()).ConfigureAwait(false);

                // When the server reports no benefit, this returns early: it sends a problem
                // report and skips the sync, so the local state changes only after the server
                // confirms.
                if (!current.CurrentStatus.HasBenefit()) {
                    ProblemReport.Send(
                        ProblemReportCategory.SmartPass,
                        $"サーバー上の会員状態が {current.CurrentStatus} の状態でスマートパスの有効化処理が呼びだされました。");
                    return LogicResult.Failure(GarvivikResources.Messages.NetworkError);
                }

                // forced: true is passed to the synchronizer, and UpdateStatesAsync then applies
                // the user-context part of its result.
                var syncResult = await new OutboundSynchronizer().RunAsync(OutboundSyncType.EnableSmartPass, forced: true).ConfigureAwait(false);
                await syncResult.UpdateStatesAsync(OutboundResultCategory.UserContext).ConfigureAwait(false);

                return LogicResult.Success();
            } catch (Exception ex) {
                ProblemReport.Send(ProblemReportCategory.SmartPass, Logger.StringifyException("スマートパス有効化処理に失敗しました。", ex));
                return LogicResult.Failure(GarvivikResources.Messages.NetworkError).WithException(ex);
            }
        }

        public async Task<LogicResult> DisableSmartPassAsync() {
            try {
                var client = new GarvivikApiClient(GarvivikApplication.Current.UserContext);
                // No status check or sync follows disabling. Unlike the enable path, this await
                // has no ConfigureAwait(false).
                await client.SmartPass.DisableMemberBenefit(new DisableMemberBenefitRequest());

                return LogicResult.Success();
            } catch (Exception ex) {
                ProblemReport.Send(ProblemReportCategory.SmartPass, Logger.StringifyException("スマートパス連携解除処理に失敗しました。", ex));
                return LogicResult.Failure(GarvivikResources.Messages.NetworkError).WithException(ex);
            }
        }
    }

}
