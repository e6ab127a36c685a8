/*
 * Groups master tables into one payload, one array per table; each element type derives from
 * MasterResponseBase and so carries server created, updated and deleted times.
 */
namespace Garvivik.Shared.Responses
{
    public class MasterDataResponse
    {
        public PlanMasterResponse[] Plans { get; set; }

        /// <summary>
        /// Each feature map row links one PlanId from Plans to one feature.
        /// </summary>
        public PlanFeatureMapMasterResponse[] PlanFeatureMaps { get; set; }

        public AdDisplayRatioMasterResponse[] AdDisplayRatios { get; set; }

        /// <summary>
        /// ReadOnlySchedules refer back to ReadOnlyCalendars through their ReadOnlyCalendarId.
        /// </summary>
        public ReadOnlyCalendarMasterResponse[] ReadOnlyCalendars { get; set; }

        public ReadOnlyScheduleMasterResponse[] ReadOnlySchedules { get; set; }

        /// <summary>
        /// StampSetContents join StampSets to Stamps through their StampSetId and StampId.
        /// </summary>
        public StampSetContentMasterResponse[] StampSetContents { get; set; }

        public PredefinedContentUriMasterResponse[] PredefinedContentUris { get; set; }

        public MasterNotificationFeedMasterResponse[] MasterNotificationFeeds { get; set; }

        public StampMasterResponse[] Stamps { get; set; }

        public StampSetMasterResponse[] StampSets { get; set; }

        public ThemeMasterResponse[] Themes { get; set; }
    }
}
