/*
 * Carries only a DeviceAttribute value for the preparation step.
 */
namespace Garvivik.Shared.Requests.Migration.Android
{
    public class AndroidV1ToV4MigrationPreparationRequest
    {
        // 端末属性
        public DeviceAttribute DeviceAttribute { get; set; }
    }
}
