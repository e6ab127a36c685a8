/*
 * Carries the new name as a plain string for a name change request.
 */
namespace Garvivik.Shared.Requests
{
    public class ChangeNameRequest
    {
        public string NewName { get; set; }
    }
}
