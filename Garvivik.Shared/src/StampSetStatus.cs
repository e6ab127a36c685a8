/*
 * Four status codes numbered 1 to 4, zero left undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum StampSetStatus
    {
        NotAvailable = 1,
        CanActivate = 2,
        Expired = 3,
        Activated = 4,
    }
}
