/*
 * Runs a manual sync on a background task: any earlier inbound and outbound sessions are closed,
 * inbound sync runs, then outbound sync, and only after both succeed are the stored states for
 * three result categories updated. Any failing step returns false, and exceptions are logged as
 * warnings rather than thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// 手動同期を実行するためのクラスです。<br/>
    /// Note: 現在はフルスキャンのみ対応。
    /// </summary>
    public class ManualSynchronizer
    {
        const InboundSyncType inboundSyncType = InboundSyncType.Manual;
        public Task<bool> RunAsync(CancellationToken cancellationToken) {
            return Task.Run(async () => {
                try {
                    var inboundSynchronizer = new InboundSynchronizer();
                    var outboundSynchronizer = new OutboundSynchronizer();

                    // Both earlier sessions are closed before either new run starts.
                    await inboundSynchronizer.ClosePreviousSessionIfNeededAsync(cancellationToken).ConfigureAwait(false);
                    await outboundSynchronizer.ClosePreviousSessionIfNeededAsync(cancellationToken).ConfigureAwait(false);

                    // Inbound comes first. If it returns false, outbound never runs.
                    if (!await inboundSynchronizer.RunAsync(inboundSyncType, isImpotency: true, cancellationToken).ConfigureAwait(false)) {
                        return false;
                    }

                    var outboundResult = await outboundSynchronizer.RunAsync(OutboundSyncType.Manual, isImpotency:false, cancellationToken).ConfigureAwait(false);
                    // Manual以外のはretryするので手動でサーバーに結果を送信する必要はないが、Manualはしない。
                    if (!outboundResult.IsSucceeded) {
                        return false;
                    }

                    // The flags are OR-combined, so this one call covers preference storage, user
                    // context and calendar.
                    await outboundResult.UpdateStatesAsync(OutboundResultCategory.PreferenceStorage|OutboundResultCategory.UserContext|OutboundResultCategory.Calendar).ConfigureAwait(false);
                    
                    return true;
                }
                catch (Exception ex) {
                    // Cancellation exceptions also land here, so a cancelled run returns false
                    // instead of faulting the task.
                    Logger.Warn(Logger.StringifyException("手動同期に失敗しました。", ex));
                    return false;
                }
			});
		}
	}
}
