/*
 * Carries the email address whose availability is being asked about.
 */
namespace Garvivik.Shared.Requests
{
    public class GetEmailAddressAvailabilityRequest
    {
        public string EmailAddress { get; set; }
    }
}
