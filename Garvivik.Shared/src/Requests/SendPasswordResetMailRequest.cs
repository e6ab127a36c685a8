/*
 * Carries the email address that a password reset mail is requested for.
 */
namespace Garvivik.Shared.Requests
{
    public class SendPasswordResetMailRequest
    {
        public string EmailAddress { get; set; }
    }
}
