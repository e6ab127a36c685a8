/*
 * Extension methods that only change how nullable-reference analysis sees a reference; neither one
 * copies or checks the value at run time.
 */
using System.Diagnostics.CodeAnalysis;

namespace Garvivik.Shared
{
    public static class NullabilityExtensions
    {
        /// <summary>
        /// The ! operator only silences the compiler. A null input is returned unchanged, with no
        /// exception.
        /// </summary>
        public static T NotNull<T>([DisallowNull] this T? value)
            where T : class
            => value!;

#nullable disable
        /// <summary>
        /// Nullable checking is off here, so the value is returned unchanged but typed as nullable.
        /// </summary>
        public static T? AsNullable<T>(this T value)
            where T : class
            => value;
#nullable enable
    }
}
