/*
 * Six members numbered 0 to 5, so 先勝 at zero is the default.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum Rokuyo
    {
        先勝 = 0,
        友引 = 1,
        先負 = 2,
        仏滅 = 3,
        大安 = 4,
        赤口 = 5,
    }
}
