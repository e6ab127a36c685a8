/*
 * Forwards user ID changes, client ID changes, user property changes and individual events to an
 * analytics tracking mechanism.
 */
#nullable enable

using Garvivik.Shared;

namespace Garvivik.Client.Infrastructures.Tracking
{
    public interface IAnalyticsTracker
    {
        void TrackUserIdChanged(UserId userId);
        void TrackUserClientIdChanged(UserClientId userClientId);
        void TrackUserPropertyChanged();
        void TrackEvent(IAnalyticsTrackEvent @event);
    }
}
#nullable restore
