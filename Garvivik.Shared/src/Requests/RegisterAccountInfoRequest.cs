/*
 * Pairs an email address with a Password to register account info.
 */
namespace Garvivik.Shared.Requests
{
    public class RegisterAccountInfoRequest
    {
        public string EmailAddress { get; set; }
        public Password Password { get; set; }
    }
}
