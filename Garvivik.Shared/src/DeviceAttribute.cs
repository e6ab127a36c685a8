/*
 * Four device attribute codes numbered 1 to 4, zero left undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum DeviceAttribute
    {
        Normal = 1,
        SmartPass = 2,
        Miraie = 3,
        AppPass = 4,
    }
}
