/*
 * Keeps a user's app-level settings, keyed by UserId: the badge type, an OS calendar display flag
 * and the note sort order.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class UserAppPreferenceData : UserDataObjectBase
    {
        [NotNull] public Garvivik.Shared.UserId UserId { get; set; }
        [NotNull] public AppBadgeType BadgeType { get; set; }
        [NotNull] public bool ShowOSCalendar { get; set; }
        [NotNull] public Garvivik.Shared.NoteSortType NoteSortType { get; set; }

        /// <summary>
        /// nameof yields the bare name UserAppPreference, so the label follows that symbol if it is
        /// renamed.
        /// </summary>
        public override string ToString() => $"{nameof(UserAppPreference)}({string.Join(", ", UserId)})";

        public UserAppPreferenceData ShallowClone() => (UserAppPreferenceData)MemberwiseClone();
    }
}
