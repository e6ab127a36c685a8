/*
 * Announcement actions where None is zero and thus the default value.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum ApplicationAnnouncementType
    {
        None = 0,
        ShowAlert = 1,
        OpenInAppWeb = 2,
    }
}
