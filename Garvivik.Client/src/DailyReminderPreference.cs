/*
 * Loads one user's daily reminder settings from the user database into reactive properties that
 * observers can follow. Refresh reads the stored record and publishes the margin and ringtone. It
 * returns the same instance so that construction and loading can be chained.
 */
namespace Garvivik.Client
{
    using System;
    using Client.Reactive;
    using Garvivik.Client.Repositories;
    using Shared;

    public sealed class DailyReminderPreference : IDisposable
    {
        private readonly ReactiveProperty<MarginMinutes?> _marginMinutes = new ReactiveProperty<MarginMinutes?>();
        private readonly ReactiveProperty<string> _ringtone = new ReactiveProperty<string>();
        private readonly UserId _userId;

        public DailyReminderPreference(UserId userId)
        {
            this._userId = userId;
        }

        public IReadOnlyReactiveProperty<MarginMinutes?> MarginMinutes => this._marginMinutes;

        public DailyReminderPreference Refresh()
        {
            using (var userContext = DbRepositories.UserContext())
            {
                var dailyReminderPreference = userContext.GetDailyReminderPreferenceOrNull(this._userId);

                // A missing record is treated as a failed user-context setup rather than as
                // default settings.
                if (dailyReminderPreference == null)
                {
                    throw new UserContextInitializationException(
                        "DailyReminderPreference をご用意できませんでした: レコードが見つかりません。");
                }

                // Comparing with true makes both false and null count as disabled. In either case
                // MarginMinutes publishes null instead of the stored margin.
                this._marginMinutes.Value = dailyReminderPreference.IsEnabled == true
                    ? dailyReminderPreference.MarginMinutes
                    : (MarginMinutes?)null;
                this._ringtone.Value = dailyReminderPreference.Ringtone;
            }

            return this;
        }

        public void Dispose()
        {
            this._marginMinutes.Dispose();
            this._ringtone.Dispose();
        }
    }
}
