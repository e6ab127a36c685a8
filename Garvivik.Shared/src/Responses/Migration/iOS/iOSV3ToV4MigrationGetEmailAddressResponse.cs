/*
 * Email address reported for the iOS V3-to-V4 migration, as one string.
 */
namespace Garvivik.Shared.Responses.Migration.iOS
{
    public class iOSV3ToV4MigrationGetEmailAddressResponse
    {
        public string EmailAddress { get; set; }
    }
}
