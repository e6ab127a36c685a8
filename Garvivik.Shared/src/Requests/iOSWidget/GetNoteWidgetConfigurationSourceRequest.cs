/*
 * Carries a single forceAll flag with a lower-case JSON name.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.iOSWidget
{

    public class GetNoteWidgetConfigurationSourceRequest
    {
        public bool forceAll { get; set; }
    }
}
