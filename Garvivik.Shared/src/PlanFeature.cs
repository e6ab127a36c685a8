/*
 * Ten feature codes numbered 1 to 10 without gaps; zero names no feature, so an unset value
 * matches nothing.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum PlanFeature
    {
        RemoveAds = 1,

        PasscodeLock = 2,

        NumberOfProjects = 3,

        ProjectLabels = 4,

        Subtasks = 5,

        StampsTakeFree = 6,

        SearchRange = 7,

        NumberOfScheduleTemplates = 8,

        ThemesTakeFree = 9,

        iOSMoreWidgets = 10,
    }
}
