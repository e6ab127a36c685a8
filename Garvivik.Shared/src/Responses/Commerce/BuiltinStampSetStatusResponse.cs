/*
 * Status record for one built-in stamp set: its id, name, activation time as a JstServerDateTime,
 * and status.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class BuiltinStampSetStatusResponse
    {
        public StampSetId StampSetId { get; set; }
        public string Name { get; set; }
        public JstServerDateTime ActivatedAt { get; set; }
        public StampSetStatus Status { get; set; }
    }
}
