/*
 * Carries a single forceAll flag with a lower-case JSON name.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.iOSWidget
{

    public class GetTaskListWidgetConfigurationSourceRequest
    {
        public bool forceAll { get; set; }
    }
}
