/*
 * Carries only the session id string of the migration session.
 */
namespace Garvivik.Shared.Requests.Migration.iOS
{
    public class iOSV3ToV4MigrationGetEmailAddressRequest
    {
        public string SessionId { get; set; }
    }
}
