/*
 * Lists billing platforms, with each nested PlatformEntry pairing a BillingPlatformId with its
 * Name string.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    public class GetBillingPlatformsResponse
    {
        public PlatformEntry[] Platforms { get; set; }

        public class PlatformEntry
        {
            public BillingPlatformId BillingPlatformId { get; set; }
            public string Name { get; set; }
        }
    }
}
