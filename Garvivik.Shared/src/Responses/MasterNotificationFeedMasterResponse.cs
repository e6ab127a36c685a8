/*
 * Master entry for a notification feed category, with a timestamp and an integer inquiry interval
 * in minutes.
 */
namespace Garvivik.Shared.Responses
{
    public class MasterNotificationFeedMasterResponse : MasterResponseBase
    {
        public int MasterNotificationFeedMasterId { get; set; }
        public MasterNotificationFeedCategory Category { get; set; }
        public JstServerDateTime Timestamp { get; set; }
        public int InquiryIntervalMinutes { get; set; }
    }
}
