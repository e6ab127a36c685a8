/*
 * Returns an enum type's values as a typed array, not as System.Array.
 */
using System;

namespace Garvivik.Shared
{
    public static class EnumUtil
    {
        public static T[] GetValues<T>() where T : Enum
            => (T[])Enum.GetValues(typeof(T));
    }
}
