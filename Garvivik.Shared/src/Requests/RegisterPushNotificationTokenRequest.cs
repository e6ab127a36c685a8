/*
 * Carries one push notification token string for registration.
 */
namespace Garvivik.Shared.Requests
{
    public class RegisterPushNotificationTokenRequest
    {
        public string PushNotificationToken { get; set; }
    }
}
