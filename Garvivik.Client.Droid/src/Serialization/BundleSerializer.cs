/*
 * Lets values travel in Android Bundle and Intent extras as MessagePack byte arrays, using two
 * option sets. Serialize and Deserialize use BundleFormatterResolver, which asks
 * CustomTypeFormatterResolver first and StandardResolver second. The Typeless pair instead uses
 * CustomTypelessFormatterResolver, which falls back to TypelessObjectResolver. The Put and Get
 * extensions call Serialize and Deserialize under a key, so writer and reader must agree on T. Any
 * exception thrown inside the four core methods is rethrown as BundleSerializerException, with a
 * type name in the message and the original exception inside.
 */
using System;
using Android.Content;
using Android.OS;
using Garvivik.Client.Droid.Serialization.MessagePack;
using Garvivik.Client.Infrastructures.Tracking;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;

namespace Garvivik.Client.Droid.Serialization
{
    public static class BundleSerializer
    {
        /// <summary>
        /// Built once when the class is initialized and reused by the typed methods and by every
        /// Bundle and Intent extension.
        /// </summary>
        private static readonly MessagePackSerializerOptions _optionsForBundleFormatterResolver =
            MessagePackSerializerOptions.Standard
                .WithResolver(BundleFormatterResolver.Instance)
                .WithSecurity(MessagePackSecurity.TrustedData);

        /// <summary>
        /// Used only by SerializeTypeless and DeserializeTypeless, whose resolver chain differs
        /// from the typed one.
        /// </summary>
        private static readonly
            MessagePackSerializerOptions _optionsForCustomTypelessFormatterResolver =
                MessagePackSerializerOptions.Standard
                    .WithResolver(CustomTypelessFormatterResolver.Instance)
                    .WithSecurity(MessagePackSecurity.TrustedData);

        public static byte[] Serialize<T>(T data)
        {
            try
            {
                // The formatter is chosen for the static type T through the resolver chain, not
                // for the runtime type of data.
                return MessagePackSerializer.Serialize(data, _optionsForBundleFormatterResolver);
            }
            catch (Exception innerException)
            {
                var message = typeof(T).FullName + " のシリアライズに失敗しました。";
                // The inner exception keeps the original MessagePack error and stack, while the
                // message names T's full name.
                throw new BundleSerializerException(message, innerException);
            }
        }

        public static T Deserialize<T>(byte[] data)
        {
            try
            {
                return MessagePackSerializer.Deserialize<T>(data, _optionsForBundleFormatterResolver);
            }
            catch (Exception innerException)
            {
                var message = typeof(T).FullName + " のデシリアライズに失敗しました。";
                throw new BundleSerializerException(message, innerException);
            }
        }

        public static byte[] SerializeTypeless(object data)
        {
            try
            {
                // T is inferred as object here. Unless CustomTypeFormatterResolver supplies an
                // object formatter first, TypelessObjectResolver stores the runtime type name with
                // the value so DeserializeTypeless can rebuild that type.
                return MessagePackSerializer.Serialize(data, _optionsForCustomTypelessFormatterResolver);
            }
            catch (Exception innerException)
            {
                // With null data the ?. yields null, so the quoted type name in the message is
                // left blank instead of throwing again here.
                var message = "Typeless で '" + data?.GetType().FullName + "' のシリアライズに失敗しました。";
                throw new BundleSerializerException(message, innerException);
            }
        }

        public static object?DeserializeTypeless(byte[] data)
        {
            try
            {
                // The returned object's runtime type comes from the bytes, so callers cast or
                // pattern-match the result.
                return MessagePackSerializer.Deserialize<object?>(data, _optionsForCustomTypelessFormatterResolver);
            }
            catch (Exception innerException)
            {
                var message = "Typeless のデシリアライズに失敗しました。";
                throw new BundleSerializerException(message, innerException);
            }
        }

        /// <summary>
        /// Returns the same bundle so several Put calls can be chained.
        /// </summary>
        public static Bundle Put<T>(this Bundle bundle, string key, T data)
        {
            bundle.PutByteArray(key, Serialize(data));
            return bundle;
        }

        public static T Get<T>(this Bundle bundle, string key)
        {
            // The ! only suppresses the nullable warning; nothing here checks that the key exists
            // before Deserialize runs.
            return Deserialize<T>(bundle.GetByteArray(key)!);
        }

        public static Intent Put<T>(this Intent intent, string key, T data)
        {
            // PutExtra with a byte array returns the same intent, so this chains like the Bundle
            // overload.
            return intent.PutExtra(key, Serialize(data));
        }

        public static T Get<T>(this Intent intent, string key)
        {
            // Decodes the extra written by Put<T> on an Intent; the bytes decode as intended only
            // when T matches the type used there.
            return Deserialize<T>(intent.GetByteArrayExtra(key)!);
        }

        /// <summary>
        /// Private resolver behind the typed options; it tries its list in order and caches the
        /// first formatter found for each T.
        /// </summary>
        private class BundleFormatterResolver : IFormatterResolver
        {
            private BundleFormatterResolver()
            {
            }


            public IMessagePackFormatter<T> GetFormatter<T>()
            {
                // Touching FormatterCache<T> runs its static constructor at most once per T, so
                // the list is scanned once per type and the result reused afterwards.
                return FormatterCache<T>.Formatter;
            }

            public static readonly IFormatterResolver Instance = new BundleFormatterResolver();
            /// <summary>
            /// Order matters: a formatter from CustomTypeFormatterResolver wins over
            /// StandardResolver for any type both can handle.
            /// </summary>
            private static readonly IFormatterResolver[] _resolvers = {CustomTypeFormatterResolver.Instance, StandardResolver.Instance};

            private static class FormatterCache<T>
            {
                public static readonly IMessagePackFormatter<T> Formatter;

                /// <summary>
                /// If no resolver returns a formatter, Formatter stays null and GetFormatter
                /// returns null for that T.
                /// </summary>
                static FormatterCache()
                {
                    foreach (var item in _resolvers)
                    {
                        var formatter = item.GetFormatter<T>();
                        if (formatter != null)
                        {
                            Formatter = formatter;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Typeless な仕様でフォーマッターを解決するクラス。
        /// </summary>
        public class CustomTypelessFormatterResolver : IFormatterResolver
        {
            private CustomTypelessFormatterResolver()
            {
            }


            public IMessagePackFormatter<T> GetFormatter<T>() => FormatterCache<T>.Formatter;

            public static readonly IFormatterResolver Instance = new CustomTypelessFormatterResolver();
            /// <summary>
            /// Same first-hit order as the private resolver, but TypelessObjectResolver takes the
            /// place of StandardResolver as the fallback.
            /// </summary>
            private static readonly IFormatterResolver[] _resolvers =
                {CustomTypeFormatterResolver.Instance, TypelessObjectResolver.Instance};

            private static class FormatterCache<T>
            {
                public static readonly IMessagePackFormatter<T> Formatter;

                static FormatterCache()
                {
                    foreach (var item in CustomTypelessFormatterResolver._resolvers)
                    {
                        var formatter = item.GetFormatter<T>();
                        if (formatter != null)
                        {
                            Formatter = formatter;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Private, so code outside BundleSerializer can catch it only as Exception.
        /// </summary>
        private class BundleSerializerException : Exception
        {
            public BundleSerializerException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
    }
}
