/*
 * Carries the new email address string for an email change request.
 */
namespace Garvivik.Shared.Requests
{
    public class ChangeEmailAddressRequest
    {
        public string NewEmailAddress { get; set; }
    }
}
