/*
 * Polling result of the Android migration, reporting the server-side status.
 */
namespace Garvivik.Shared.Responses.Migration.Android
{
    public class AndroidV1ToV4MigrationPollingResponse
    {
        public AndroidV1ToV4MigrationServerStatus Status { get; set; }
    }
}
