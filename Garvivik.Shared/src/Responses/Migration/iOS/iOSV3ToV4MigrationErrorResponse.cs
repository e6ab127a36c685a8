/*
 * Error result of the iOS V3-to-V4 migration, declared with no members.
 */
namespace Garvivik.Shared.Responses.Migration.iOS
{
    public class iOSV3ToV4MigrationErrorResponse
    {
    }
}
