/*
 * Carries only the session id string of the migration session.
 */
namespace Garvivik.Shared.Requests.Migration.Android
{
    public class AndroidV1ToV4MigrationGetEmailAddressRequest
    {
        public string SessionId { get; set; }
    }
}
