/*
 * Result of invoking the Android V1-to-V4 migration, giving back a SessionId string.
 */
using Garvivik.Shared.Responses.Migration.Android;

namespace Garvivik.Shared.Responses.Migration.Android
{
    public class AndroidV1ToV4MigrationInvokeResponse
    {
        public string SessionId { get; set; }
    }
}
