/*
 * Bundles what is reported when a migration fails. The user and client ids are nullable, and the
 * client request, phase, next action, session id and exception text come with them. The database,
 * property list and log contents travel as byte arrays, followed by a listing of files.
 */
namespace Garvivik.Shared.Requests.Migration.iOS
{
    public class iOSV3ToV4MigrationErrorContent
    {
        public UserId? UserId { get; set; }

        public UserClientId? UserClientId { get; set; }

        public RenewClientRequest Client { get; set; }

        public iOSV3ToV4MigrationPhase PassedPhase { get; set; }

        public string NextUserAction { get; set; }

        public string SessionId { get; set; }

        public string Exception { get; set; }

        // コンテンツ
        public byte[] DatabaseFiles { get; set; }
        public byte[] PropertyListFile { get; set; }
        public byte[] Log { get; set; }

        public iOSV3FileInfo[] Files { get; set; }
    }
}
