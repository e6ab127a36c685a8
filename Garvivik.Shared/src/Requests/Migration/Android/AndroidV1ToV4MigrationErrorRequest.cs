/*
 * Holds the whole error report as one byte array, Content, and nothing else.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Migration.Android
{
    public class AndroidV1ToV4MigrationErrorRequest
    {
        public byte[] Content { get; set; }
    }
}
