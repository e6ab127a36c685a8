/*
 * Polling result of the iOS migration, reporting the server-side status.
 */
namespace Garvivik.Shared.Responses.Migration.iOS
{
    public class iOSV3ToV4MigrationPollingResponse
    {
        public iOSV3ToV4MigrationServerStatus Status { get; set; }
    }
}
