/*
 * Carries an email address and a session id; the user and client ids are nullable and may be
 * absent.
 */
namespace Garvivik.Shared.Requests.Migration.iOS
{
    public class iOSV3ToV4MigrationInquiryRequest
    {
        public string EmailAddress { get; set; }

        public UserId? UserId { get; set; }

        public UserClientId? UserClientId { get; set; }

        public string SessionId { get; set; }
    }
}
