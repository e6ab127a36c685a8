using System;

namespace Garvivik.Client
{
    public static class EnumFlagExtensions
    {
        /// <summary>
        /// Same answer as Enum.HasFlag (every bit of flag is set in value; a zero flag is always
        /// set), without boxing.
        /// </summary>
        public static bool HasFlagQ<T>(this T value, T flag) where T : struct, Enum
        {
            var bits = Convert.ToUInt64(flag);
            return (Convert.ToUInt64(value) & bits) == bits;
        }
    }
}
