/*
 * Holds a user's app preferences as reactive properties that Refresh fills from that user's record
 * in the user database. The values stay at their defaults until the first successful Refresh, and
 * only Refresh changes them.
 */
using System;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Responses;

namespace Garvivik.Client
{
    public sealed class UserAppPreference : IDisposable
    {
        private readonly UserId _userId;

        /// <summary>
        /// The badge type is loaded and disposed like the others but has no public accessor.
        /// </summary>
        private readonly ReactiveProperty<AppBadgeType> _badgeType = new ReactiveProperty<AppBadgeType>();
        private readonly ReactiveProperty<bool> _showOSCalendar = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<NoteSortType> _noteSortType = new ReactiveProperty<NoteSortType>();

        public IReadOnlyReactiveProperty<bool> ShowOSCalendar => _showOSCalendar;
        public IReadOnlyReactiveProperty<NoteSortType> NoteSortType => _noteSortType;

        public UserAppPreference(UserId userId)
        {
            _userId = userId;
        }

        /// <summary>
        /// Throws UserContextInitializationException when the record is missing, and no property
        /// changes in that case. Returns this so the call can be chained right after construction.
        /// </summary>
        public UserAppPreference Refresh()
        {
            // The context is disposed when Refresh returns, after the record has been read.
            using var dbCtx = DbRepositories.UserContext();

            var result = dbCtx.GetUserAppPreferenceOrNull(_userId);
            if (result == null)
            {
                throw new UserContextInitializationException("UserAppPreference をご用意できませんでした: レコードが見つかりません。");
            }

            _badgeType.Value = result.BadgeType;
            _showOSCalendar.Value = result.ShowOSCalendar;
            _noteSortType.Value = result.NoteSortType;
            return this;
        }

        /// <summary>
        /// Disposes each property once Refresh is no longer needed.
        /// </summary>
        public void Dispose()
        {
            _badgeType.Dispose();
            _showOSCalendar.Dispose();
            _noteSortType.Dispose();
        }
    }
}
