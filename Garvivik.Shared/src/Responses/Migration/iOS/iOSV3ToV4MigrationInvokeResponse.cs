/*
 * Result of invoking the iOS V3-to-V4 migration, giving back a SessionId string.
 */
using Garvivik.Shared.Responses.Migration.iOS;

namespace Garvivik.Shared.Responses.Migration.iOS
{
    public class iOSV3ToV4MigrationInvokeResponse
    {
        public string SessionId { get; set; }
    }
}
