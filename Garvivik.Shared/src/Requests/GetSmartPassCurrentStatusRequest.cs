/*
 * Has no fields, so the current status request carries no parameters.
 */
namespace Garvivik.Shared.Requests
{
    public class GetSmartPassCurrentStatusRequest
    {
    }
}
