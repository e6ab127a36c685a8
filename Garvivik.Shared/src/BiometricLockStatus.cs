/*
 * Tri-state setting; Undetermined is zero, so an unset value reads as it.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum BiometricLockStatus
    {
        Undetermined = 0,
        Disabled = 1,
        Enabled = 2,
    }
}
