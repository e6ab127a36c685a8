/*
 * Stores the look chosen for all-day events and for timed events on the user preference record.
 * Both setters follow one path: load the preference, return quietly if it is missing or already
 * holds the value, else set the field, stamp ClientUpdatedAt and save.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultCalendarBandDesignSelectionRepository: DefaultDbRepositoryBase, ICalendarBandDesignSelectionRepository
    {
        public DefaultCalendarBandDesignSelectionRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public void UpdateAlldayEventAppearance(UserId userId, CalendarEventAppearance alldayEventAppearance, JstClientDateTime now)
        {
            var preferenceData = GetUserPreferenceDataOrNull(userId, true);

            // A missing preference record is not an error; the change is simply dropped.
            if (preferenceData is null)
            {
                return;
            }

            // Equal values return before any write, so picking the same design again leaves
            // ClientUpdatedAt unchanged.
            if (preferenceData.AlldayEventAppearance == alldayEventAppearance)
            {
                return;
            }

            preferenceData.AlldayEventAppearance = alldayEventAppearance;
            preferenceData.ClientUpdatedAt = now;

            UpdateData(preferenceData, false);
        }

        public void UpdateNormalEventAppearance(UserId userId, CalendarEventAppearance normalEventAppearance, JstClientDateTime now)
        {
            var preferenceData = GetUserPreferenceDataOrNull(userId, true);

            if (preferenceData is null)
            {
                return;
            }

            // Same skip as the all-day setter, applied to the timed-event field.
            if (preferenceData.NormalEventAppearance == normalEventAppearance)
            {
                return;
            }

            preferenceData.NormalEventAppearance = normalEventAppearance;
            preferenceData.ClientUpdatedAt = now;

            UpdateData(preferenceData, false);
        }
    }
}
