/*
 * Bundles what is reported when a migration fails. The user and client ids are nullable, so either
 * can be missing. It also holds the client request, the phase reached, the next user action, the
 * session id and the exception text. The raw database, preferences and log contents travel as byte
 * arrays, followed by a listing of files.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Migration.Android
{
    public class AndroidV1ToV4MigrationErrorContent
    {
        public UserId? UserId { get; set; }

        public UserClientId? UserClientId { get; set; }

        public RenewClientRequest Client { get; set; }

        public AndroidV1ToV4MigrationPhase PassedPhase { get; set; }

        public string NextUserAction { get; set; }

        public string SessionId { get; set; }

        public string Exception { get; set; }

        // コンテンツ
        public byte[] DatabaseFiles { get; set; }

        public byte[] SharedPreferencesFile { get; set; }

        public byte[] Log { get; set; }

        public AndroidV1FileInfo[] Files { get; set; }
    }
}
