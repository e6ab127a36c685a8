/*
 * Carries app preferences: badge type, an OS calendar flag and the note sort type. Unlike the
 * other requests here, it has no IIdentifiable key.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserAppPreferenceRequest : SynchronizationRequestBase
    {
        public RequestProperty<AppBadgeType> BadgeType { get; set; }
        public RequestProperty<bool> ShowOSCalendar { get; set; }
        public RequestProperty<NoteSortType> NoteSortType { get; set; }
    }
}
