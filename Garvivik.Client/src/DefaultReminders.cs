/*
 * Loads a user's default reminder margins for all-day entries and timed schedules. Each list is
 * sorted ascending.
 */
namespace Garvivik.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Garvivik.Client.Repositories;
    using Shared;

    public sealed class DefaultReminders : IDisposable
    {

        private readonly UserId _userId;

        internal DefaultReminders(UserId userId)
        {
            this._userId = userId;
        }

        public IReadOnlyList<MarginMinutes> AlldayMarginMinutes { get; private set; }

        public IReadOnlyList<MarginMinutes> ScheduleMarginMinutes { get; private set; }

        public DefaultReminders Refresh()
        {
            using (var userContext = DbRepositories.UserContext())
            {
                // Each Refresh assigns new arrays, so lists read earlier keep their old contents.
                // Before the first Refresh, both properties are null.
                this.AlldayMarginMinutes = userContext.GetDefaultAllDayReminderPreferences(this._userId)
                    .Select(x => x.MarginMinutes).OrderBy(x => x).ToArray();

                this.ScheduleMarginMinutes = userContext.GetDefaultScheduleReminderPreferences(this._userId)
                    .Select(x => x.MarginMinutes).OrderBy(x => x).ToArray();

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
