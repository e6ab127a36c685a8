/*
 * Three status codes numbered 1 to 3, zero left undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum SmartPassCurrentStatus
    {
        ValidMember = 1,
        AuthenticationRequired = 2,
        NotMember = 3,
    }
}
