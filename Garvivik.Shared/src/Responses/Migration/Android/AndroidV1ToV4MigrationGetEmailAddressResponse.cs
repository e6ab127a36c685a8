/*
 * Email address reported for the Android V1-to-V4 migration, as one string.
 */
namespace Garvivik.Shared.Responses.Migration.Android
{
    public class AndroidV1ToV4MigrationGetEmailAddressResponse
    {
        public string EmailAddress { get; set; }
    }
}
