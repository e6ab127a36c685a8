/*
 * Carries the GenericAlertToken used to look up a generic alert, instead of its id.
 */
namespace Garvivik.Shared.Requests
{
    public class GetGenericAlertByTokenRequest
    {
        public GenericAlertToken AlertToken { get; set; }
    }
}
