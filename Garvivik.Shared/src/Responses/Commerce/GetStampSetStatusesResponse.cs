/*
 * Holds stamp set statuses alongside a separate array for built-in stamp sets.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class GetStampSetStatusesResponse
    {
        public StampSetStatusResponse[] Statuses { get; set; }
        public BuiltinStampSetStatusResponse[] BuiltinStampSetStatuses { get; set; }
    }
}
