/*
 * Carries an email address and a session id; the user and client ids are nullable and may be
 * absent.
 */
namespace Garvivik.Shared.Requests.Migration.Android
{
    public class AndroidV1ToV4MigrationInquiryRequest
    {
        public string EmailAddress { get; set; }

        public UserId? UserId { get; set; }

        public UserClientId? UserClientId { get; set; }

        public string SessionId { get; set; }
    }
}
