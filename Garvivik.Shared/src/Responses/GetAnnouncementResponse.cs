/*
 * Describes which announcement the app should show: a type, plus an optional alert dialog or web
 * page URI.
 */
namespace Garvivik.Shared.Responses
{
    public class GetAnnouncementResponse
    {
        /// <summary>
        /// Shared sentinel meaning no announcement; it is a single instance with settable
        /// properties, so changing it affects every reader of None.
        /// </summary>
        public static GetAnnouncementResponse None { get; } = new GetAnnouncementResponse {
            Type = ApplicationAnnouncementType.None,
            Alert = null,
            WebPageUri = null
        };

        /// <summary>
        /// Alert text plus text and href pairs for the positive and negative buttons.
        /// </summary>
        public class AlertInfo
        {
            public string Title { get; set; }
            public string Body { get; set; }

            public string PositiveButtonText { get; set; }
            public string PositiveButtonHref { get; set; }
            public string NegativeButtonText { get; set; }
            public string NegativeButtonHref { get; set; }
        }

        public ApplicationAnnouncementType Type { get; set; }
        public AlertInfo Alert { get; set; }
        public string WebPageUri { get; set; }
    }
}
