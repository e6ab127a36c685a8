/*
 * Reads typed values out of Android ContentValues through one extension method, Get<T>. Each
 * supported type maps to a resolver in a fixed dictionary. The generic static class
 * ResolverCache<T> looks that resolver up once per type argument and keeps it in a static field
 * for later calls.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Interop {
    public static class ContentValuesHelper {
        [CanBeNull]
        public static T? Get<T>([NotNull] this ContentValues values, string key) => ResolverCache<T>.Cached.Resolve(values, key);

        private class Resolver<T> {
            private readonly Func<ContentValues, string, T?> _resolver;

            public Resolver(Func<ContentValues, string, T?> resolver) {
                _resolver = resolver;
            }

            public T? Resolve(ContentValues values, string key) => _resolver(values, key);
        }

        private static class ResolverCache<T> {
            public static readonly Resolver<T> Cached;

            static ResolverCache() {
                var t = typeof(T);
                // Runs once per T. An unsupported T throws from this static constructor, which
                // surfaces as a TypeInitializationException on every use of that T. Only the nine
                // types below are supported; byte is absent, and the byte getter is registered
                // under sbyte.
                if (_resolvers.TryGetValue(t, out var resolver)) {
                    // The cast holds because each entry's value is a Resolver of the same type as
                    // its key.
                    Cached = (Resolver<T>) resolver;
                    return;
                }
                throw new NotSupportedException($"{t.FullName} を ContentValues から取得することはできません。");
            }
        }

        /// <summary>
        /// The string and byte[] resolvers replace a null result with an empty string or an empty
        /// array, so those two types never return null.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, object> _resolvers = new Dictionary<Type, object> {
            {typeof(int), new Resolver<int>(static (values, key) => values.GetAsInteger(key))},
            {typeof(long), new Resolver<long>(static (values, key) => values.GetAsLong(key))},
            {typeof(sbyte), new Resolver<sbyte>(static (values, key) => values.GetAsByte(key))},
            {typeof(short), new Resolver<short>(static (values, key) => values.GetAsShort(key))},
            {typeof(float), new Resolver<float>(static (values, key) => values.GetAsFloat(key))},
            {typeof(double), new Resolver<double>(static (values, key) => values.GetAsDouble(key))},
            {typeof(bool), new Resolver<bool>(static (values, key) => values.GetAsBoolean(key))},
            {typeof(string), new Resolver<string>(static (values, key) => values.GetAsString(key) ?? "")},
            {typeof(byte[]), new Resolver<byte[]>(static (values, key) => values.GetAsByteArray(key) ?? Array.Empty<byte>())},
        };
    }
}
