/*
 * Request body holding only the id of the plan to change to.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    public class AppleChangePlanRequest
    {
        /// <summary>
        /// 新しいプランID
        /// </summary>
        public PlanId PlanId { get; set; }
    }
}
