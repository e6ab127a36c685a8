/*
 * Carries the GenericAlertId used to look up a generic alert.
 */
namespace Garvivik.Shared.Requests
{
    public class GetGenericAlertByIdRequest
    {
        public GenericAlertId AlertId { get; set; }
    }
}
