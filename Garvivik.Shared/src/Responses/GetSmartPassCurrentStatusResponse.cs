/*
 * Returns the current SmartPass status as a single SmartPassCurrentStatus value.
 */
namespace Garvivik.Shared.Responses
{
    public class GetSmartPassCurrentStatusResponse
    {
        public SmartPassCurrentStatus CurrentStatus { get; set; }
    }
}
