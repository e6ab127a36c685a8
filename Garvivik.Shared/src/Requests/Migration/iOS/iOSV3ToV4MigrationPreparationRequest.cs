/*
 * Empty request; unlike the Android preparation request it carries no device attribute.
 */
namespace Garvivik.Shared.Requests.Migration.iOS
{
    public class iOSV3ToV4MigrationPreparationRequest
    {
    }
}
