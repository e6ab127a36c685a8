/*
 * Numbers ad sources 1 to 4, with Fallback set apart at 99.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum AdType
    {
        AdGeneration = 1,
        MoPub = 2,
        Five = 3,
        Pangle = 4,
        Fallback = 99,
    }
}
