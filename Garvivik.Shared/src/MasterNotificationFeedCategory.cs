/*
 * Four feed categories numbered 1 to 4, zero left undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum MasterNotificationFeedCategory
    {
        StampShop = 1,
        ThemeShop = 2,
        Information = 3,
        HowToUse = 4,
    }
}
