/*
 * Carries only the session id string of the migration session.
 */
namespace Garvivik.Shared.Requests.Migration.Android
{
    public class AndroidV1ToV4MigrationGetResultRequest
    {
        public string SessionId { get; set; }
    }
}
