/*
 * Receives one callback, with its completion parameters, when inbound synchronization finishes.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public interface IInboundSyncCompletionHandler
    {
        void OnCompleted(InboundSyncCompletionParameters parameters);
    }
}
