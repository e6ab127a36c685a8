/*
 * Resolves which calendar label definitions a user's new schedules and stamp schedules are
 * assigned to by default. Refresh groups the stored preferences by target and takes the first
 * active one for each. Any choice whose label definition no longer exists is replaced with the
 * inbox label. The inbox record is fetched at most once and shared by both fallbacks.
 */
namespace Garvivik.Client
{
    using System;
    using System.Linq;
    using Garvivik.Client.Repositories;
    using Garvivik.Shared;

    public sealed class DefaultCalendarLabelDefinitionPreference : IDisposable
    {
        private readonly UserId _userId;

        public DefaultCalendarLabelDefinitionPreference(UserId userId)
        {
            this._userId = userId;
        }

        public ClientCalendarLabelDefinitionId Schedule { get; private set; }

        public ClientCalendarLabelDefinitionId StampSchedule { get; private set; }


        public DefaultCalendarLabelDefinitionPreference Refresh()
        {
            using (var userContext = DbRepositories.UserContext())
            {
                // A lookup yields an empty sequence for an absent key, so First throws
                // InvalidOperationException when a target has no active preference.
                var defaultCalendarLabelDefinitionPreferences = userContext.GetUserDefaultCalendarLabelDefinitionPreferences(this._userId)
                    .ToLookup(x => x.DefaultCalendarLabelTarget);

                var scheduleCalendarLabelDefinitionId = defaultCalendarLabelDefinitionPreferences[DefaultCalendarLabelTarget.Schedule]
                    .First(x => x.IsActive).CalendarLabelDefinitionId;

                var stampScheduleCalendarLabelDefinitionId = defaultCalendarLabelDefinitionPreferences[DefaultCalendarLabelTarget.StampSchedule]
                    .First(x => x.IsActive).CalendarLabelDefinitionId;

                // Inbox record, cached here so it is fetched at most once. It stays null until a
                // fallback needs it.
                Repositories.CalendarLabelDefinitionData inbox = null;
                if (userContext.GetCalendarLabelDefinitionOrNull(scheduleCalendarLabelDefinitionId) == null)
                {
                    inbox = userContext.GetInboxCalendarLabelDefinitionOrNull();
                    if (inbox == null)
                    {
                        throw new UserContextInitializationException(
                            "DefaultCalendarLabelDefinitionPreference をご用意できませんでした: Inbox のレコードが見つかりません。");
                    }

                    scheduleCalendarLabelDefinitionId = inbox.CalendarLabelDefinitionId;
                }

                // Schedule is set before the stamp target is resolved. If the inbox lookup then
                // fails, Schedule is already updated while StampSchedule keeps its previous value.
                this.Schedule = scheduleCalendarLabelDefinitionId;

                if (userContext.GetCalendarLabelDefinitionOrNull(stampScheduleCalendarLabelDefinitionId) == null)
                {
                    // Reuses the inbox already fetched for the Schedule fallback, if there was
                    // one.
                    if (inbox == null)
                    {
                        inbox = userContext.GetInboxCalendarLabelDefinitionOrNull();
                        if (inbox == null)
                        {
                            throw new UserContextInitializationException(
                                "DefaultCalendarLabelDefinitionPreference をご用意できませんでした: Inbox のレコードが見つかりません。");
                        }
                    }

                    stampScheduleCalendarLabelDefinitionId = inbox.CalendarLabelDefinitionId;
                }

                this.StampSchedule = stampScheduleCalendarLabelDefinitionId;
            }

            return this;
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
