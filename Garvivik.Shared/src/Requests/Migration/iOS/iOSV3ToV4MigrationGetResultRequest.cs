/*
 * Carries only the session id string of the migration session.
 */
namespace Garvivik.Shared.Requests.Migration.iOS
{
    public class iOSV3ToV4MigrationGetResultRequest
    {
        public string SessionId { get; set; }
    }
}
