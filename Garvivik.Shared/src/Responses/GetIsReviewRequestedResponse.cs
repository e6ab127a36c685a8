/*
 * Response payload with a requested flag, the event it applies to, and two timings.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class GetIsReviewRequestedResponse
{
    public bool IsRequested { get; set; }
    public ReviewRequestEvents RequestedOn { get; set; }
    public int ExpiryMinutes { get; set; }
    /// <summary>
    /// Unlike ExpiryMinutes, this delay is counted in milliseconds.
    /// </summary>
    public int ShowAfterCalendarDrawerClosedMilliseconds { get; set; }
}
