/*
 * Response payload pairing an enabled flag with an expiry count in minutes.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class GetIsAnchoredStampEnabledResponse
{
    public bool IsEnabled { get; set; }
    public int ExpiryMinutes { get; set; }
}
