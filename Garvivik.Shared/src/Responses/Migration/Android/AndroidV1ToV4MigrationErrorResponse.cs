/*
 * Error result of the Android V1-to-V4 migration, declared with no members.
 */
namespace Garvivik.Shared.Responses.Migration.Android
{
    public class AndroidV1ToV4MigrationErrorResponse
    {
    }
}
