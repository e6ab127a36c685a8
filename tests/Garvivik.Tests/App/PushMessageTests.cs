using Garvivik.Client.Droid.Notifications;
using Xunit;

namespace Garvivik.Tests.App
{
    public class PushMessageTests
    {
        /// <summary>
        /// A push message from a topic the app subscribes ("/topics/promotion") without a channel id is posted on its
        /// topic's channel, which FirebaseMessaging looks up by the topic name; an unknown topic finds none (dropped).
        /// </summary>
        [Fact]
        public void Subscribed_topic_names_find_their_channels_and_an_unknown_topic_none()
        {
            Assert.Same(NotificationChannelFactory.RemotePromotion, NotificationChannelFactory.GetForRemoteNotification("promotion"));
            Assert.Same(NotificationChannelFactory.RemoteAnnouncement, NotificationChannelFactory.GetForRemoteNotification("announcement"));
            Assert.Null(NotificationChannelFactory.GetForRemoteNotification("sale"));
        }
    }
}
