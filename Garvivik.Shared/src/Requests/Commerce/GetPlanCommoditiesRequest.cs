/*
 * Empty request type with no fields; it serializes to an empty JSON object.
 */
namespace Garvivik.Shared.Requests.Commerce
{
    public class GetPlanCommoditiesRequest
    {
    }
}
