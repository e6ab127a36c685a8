/*
 * Widget behavior settings: whether the today state API is enabled and the interval in seconds
 * before the next request.
 */
namespace Garvivik.Shared.Responses.iOSWidget
{
    public class GetWidgetBehaviorsResponse
    {
        public bool IsGetTodayStateApiEnabled { get; set; }
        public int IntervalSecondsForNextRequest { get; set; }
    }
}
