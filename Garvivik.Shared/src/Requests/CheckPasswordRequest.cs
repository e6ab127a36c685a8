/*
 * Carries one Password value for a password check request.
 */
namespace Garvivik.Shared.Requests
{
    public class CheckPasswordRequest
    {
        public Password Password { get; set; }
    }
}
