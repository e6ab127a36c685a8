using JetBrains.Annotations;
using Kist;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Notification;
using Garvivik.Client.Logics.Procedures.Shortcuts;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Models.Calendar;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public interface IInboundSyncCompletionHandler
    {
        void OnCompleted(InboundSyncCompletionParameters parameters);
    }
}
