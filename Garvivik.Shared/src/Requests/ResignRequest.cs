/*
 * Carries the Password for a resign request.
 */
namespace Garvivik.Shared.Requests
{
    public class ResignRequest
    {
        public Password Password { get; set; }
    }
}
