/*
 * Carries per-user app preferences: badge type, an OS calendar flag and note sort order; it has no
 * id.
 */
namespace Garvivik.Shared.Responses.Synchronization
{
    public class UserAppPreferenceResponse: SynchronizationResponseBase
    {
        public AppBadgeType BadgeType { get; set; }
        public bool ShowOSCalendar { get; set; }
        public NoteSortType NoteSortType { get; set; }
    }
}
