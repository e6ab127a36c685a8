/*
 * Declares store calls that change a user's appearance setting for all-day events and for normal
 * events separately, each taking the current client time.
 */
using Garvivik.Shared;
using Realms;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface ICalendarBandDesignSelectionRepository : IDbRepository, System.IDisposable
    {
        void UpdateAlldayEventAppearance(UserId userId, CalendarEventAppearance alldayEventAppearance, JstClientDateTime now);
        void UpdateNormalEventAppearance(UserId userId, CalendarEventAppearance normalEventAppearance, JstClientDateTime now);
    }
}
