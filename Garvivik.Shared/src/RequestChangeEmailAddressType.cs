#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    /// <summary>
    /// Starts at 0, so an unset value reads as Notification.
    /// </summary>
    public enum RequestChangeEmailAddressType
    {
        Notification = 0,
        Alert = 1,

        /// <summary>
        /// The fallback when a directive names a type this version does not know.
        /// </summary>
        Prohibited = 2,
    }
}
