/*
 * Pairs the current Password with the NewPassword that replaces it.
 */
namespace Garvivik.Shared.Requests
{
    public class ChangePasswordRequest
    {
        public Password Password { get; set; }
        public Password NewPassword { get; set; }
    }
}
