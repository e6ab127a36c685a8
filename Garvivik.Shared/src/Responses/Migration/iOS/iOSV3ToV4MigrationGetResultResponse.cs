/*
 * iOS migration result that carries its payload as a raw byte array in Content.
 */
using Newtonsoft.Json;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Shared.Responses.Migration.iOS
{
    public class iOSV3ToV4MigrationGetResultResponse
    {
        public byte[] Content { get; set; }
    }
}
