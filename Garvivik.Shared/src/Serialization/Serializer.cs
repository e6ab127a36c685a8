/*
 * Wraps three Newtonsoft.Json serializers, each built once from one shared converter list, behind
 * a static facade. The public Serialize and Deserialize methods go through the Default serializer,
 * and SerializeForLog goes through the Log serializer. Each nested serializer holds its settings
 * and a single JsonSerializer in static fields, created on first use of that class. Every write
 * sets Formatting on that shared serializer and then serializes with the declared type T. The Log
 * settings are made by swapping selected converters in the shared list for log variants, keeping
 * the list's order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garvivik.Shared.Serialization.Json;
using Newtonsoft.Json;

namespace Garvivik.Shared.Serialization
{
    /// <summary>
    /// Central JSON entry point; Default omits default-valued members, while Log and Interop write
    /// them.
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Returns the JSON as a string; format selects indented or compact output.
        /// </summary>
        public static string Serialize<T>(T obj, bool format = false)
        {
            // The StringWriter buffers the whole output; ToString is read inside the using block,
            // before the writer is disposed.
            using (var sw = new StringWriter())
            {
                // Default settings leave out default-valued members, so an int field holding 0 is
                // absent from the result.
                Instance.Serialize(sw, obj, format);

                return sw.ToString();
            }
        }

        /// <summary>
        /// Uses the log converters, which replace the date, password, token, device name and
        /// request property converters for log output.
        /// </summary>
        public static string SerializeForLog<T>(T obj, bool format = false)
        {
            using (var sw = new StringWriter())
            {
                // Goes through the Log settings, so default-valued members are written and the
                // listed converters use their log variants.
                LogInstance.Serialize(sw, obj, format);

                return sw.ToString();
            }
        }

        /// <summary>
        /// Always reads with the Default settings; text written by SerializeForLog may not read
        /// back the same.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            // The StringReader reads the given string from start to end; the Default serializer
            // then reads one value from it.
            using (var sr = new StringReader(json))
                return Instance.Deserialize<T>(sr);
        }

        /// <summary>
        /// The StreamReader decodes the bytes before the Default serializer reads them.
        /// </summary>
        public static T Deserialize<T>(Stream stream)
        {
            // Disposing the StreamReader also closes the caller's stream.
            using (var sr = new StreamReader(stream))
                return Instance.Deserialize<T>(sr);
        }

        /// <summary>
        /// Public, so callers can pass their own TextWriter or TextReader with the Default settings
        /// instead of building strings.
        /// </summary>
        public static ISerializer Instance { get; } = new Default();
        private static ISerializer LogInstance { get; } = new Log();
        private static ISerializer InteropInstance { get; } = new Interop();

        /// <summary>
        /// Shared converter list; Log maps entries by their exact runtime type, so a subclass added
        /// here is not replaced.
        /// </summary>
        private static readonly IReadOnlyList<JsonConverter> _defaultConverters = new JsonConverter[]
        {
            new ClientDateTimeConverter(),
            new NullableClientDateTimeConverter(),
            new ServerDateTimeConverter(),
            new NullableServerDateTimeConverter(),
            new UserDateTimeConverter(),
            new NullableUserDateTimeConverter(),
            new UserDateConverter(),
            new NullableUserDateConverter(),
            new UserTimeConverter(),
            new NullableUserTimeConverter(),
            new UserWeekConverter(),
            new NullableUserWeekConverter(),
            new ObjectIdConverter<int>(),
            new ObjectIdConverter<long>(),
            new NullableObjectIdConverter<int>(),
            new NullableObjectIdConverter<long>(),
            new Media.Color.ColorJsonConverter(),
            new SequentialIdsConverter(),
            new RequestPropertyConverter(),
            new RepeatOrderConverter(),
            new NullableRepeatOrderConverter(),
            new MarginMinutesConverter(),
            new NullableMarginMinutesConverter(),
            new FileSizeConverter(),
            new BillingProductIdConverter(),
            new NullableBillingProductIdConverter(),
            new BillingTransactionIdConverter(),
            new NullableBillingTransactionIdConverter(),
            new BillingReceiptConverter(),
            new NullableBillingReceiptConverter(),
            new PasswordConverter(),
            new PlainAuthenticationTokenConverter(),
            new DeviceNameConverter(),
        };

        /// <summary>
        /// Writes members whose values differ from their defaults, using the shared converters
        /// unchanged.
        /// </summary>
        private class Default : ISerializer
        {
            /// <summary>
            /// ToList copies the shared array into a new list, so changes to this settings object's
            /// Converters do not reach the shared array or the other serializers.
            /// </summary>
            private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
            {
                Converters = _defaultConverters.ToList(),
                DefaultValueHandling = DefaultValueHandling.Ignore
            };

            /// <summary>
            /// Created once from _settings; all calls on this class share this instance and its
            /// Formatting property.
            /// </summary>
            private static readonly JsonSerializer _serializer = JsonSerializer.Create(_settings);

            public void Serialize<T>(TextWriter writer, T obj, bool format = false)
            {
                // Formatting is set on a shared static serializer, so concurrent calls with
                // different format values can affect each other's output.
                _serializer.Formatting = format ? Formatting.Indented : Formatting.None;

                // Passes T as the declared type of the root value rather than relying only on the
                // runtime type of obj.
                _serializer.Serialize(writer, obj, typeof(T));
            }

            /// <summary>
            /// The generic overload casts the result of the Type-based overload, so both share one
            /// read path.
            /// </summary>
            public T Deserialize<T>(TextReader reader)
                => (T) Deserialize(reader, typeof(T));

            public object Deserialize(TextReader reader, Type type)
                => _serializer.Deserialize(reader, type);
        }

        /// <summary>
        /// Uses the same converters as Default, but Include writes default-valued members; for
        /// example, an int field holding 0 is written as 0 rather than left out.
        /// </summary>
        private class Interop : ISerializer
        {
            private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
            {
                Converters = _defaultConverters.ToList(),
                DefaultValueHandling = DefaultValueHandling.Include
            };

            private static readonly JsonSerializer _serializer = JsonSerializer.Create(_settings);

            public void Serialize<T>(TextWriter writer, T obj, bool format = false)
            {
                // Formatting lives on this shared static serializer, as in Default, so concurrent
                // calls can see each other's setting.
                _serializer.Formatting = format ? Formatting.Indented : Formatting.None;

                _serializer.Serialize(writer, obj, typeof(T));
            }

            public T Deserialize<T>(TextReader reader)
                => (T) Deserialize(reader, typeof(T));

            public object Deserialize(TextReader reader, Type type)
                => _serializer.Deserialize(reader, type);
        }

        /// <summary>
        /// With these patterns, six 'f' digits write microseconds, so a time of 12:34:56.5 under
        /// JstDateTime ends in "12:34:56.500000"; UserDateTime drops the fraction.
        /// </summary>
        public static class LogFormats
        {
            public static readonly string JstDateTime = "yyyy/MM/dd HH:mm:ss.ffffff";
            public static readonly string UserDateTime = "yyyy/MM/dd HH:mm:ss";
            public static readonly string Date = "yyyy/MM/dd";
        }

        /// <summary>
        /// Log output keeps default values so log entries show every field.
        /// </summary>
        private class Log : ISerializer
        {
            /// <summary>
            /// Keyed by the exact converter type, with 14 entries covering the client, server and
            /// user date-time, user date and user time converters and their nullable forms, plus
            /// the password, token, device name and request property converters. The week, object
            /// id, color, billing and other converters have no entry and are used as they are.
            /// </summary>
            private static readonly IReadOnlyDictionary<Type, JsonConverter> _replaceConverters = new Dictionary<Type, JsonConverter>
            {
                [typeof(ClientDateTimeConverter)] = new ClientDateTimeLogConverter(),
                [typeof(NullableClientDateTimeConverter)] = new NullableClientDateTimeLogConverter(),

                [typeof(ServerDateTimeConverter)] = new ServerDateTimeLogConverter(),
                [typeof(NullableServerDateTimeConverter)] = new NullableServerDateTimeLogConverter(),

                [typeof(UserDateTimeConverter)] = new UserDateTimeLogConverter(),
                [typeof(NullableUserDateTimeConverter)] = new NullableUserDateTimeLogConverter(),

                [typeof(UserDateConverter)] = new UserDateLogConverter(),
                [typeof(NullableUserDateConverter)] = new NullableUserDateLogConverter(),

                [typeof(UserTimeConverter)] = new UserTimeLogConverter(),
                [typeof(NullableUserTimeConverter)] = new NullableUserTimeLogConverter(),

                [typeof(PasswordConverter)] = new PasswordLogConverter(),
                [typeof(PlainAuthenticationTokenConverter)] = new PlainAuthenticationTokenLogConverter(),
                [typeof(DeviceNameConverter)] = new DeviceNameLogConverter(),
                [typeof(RequestPropertyConverter)] = new RequestPropertyLogConverter(),
            };

            /// <summary>
            /// Select keeps each converter's position, so the order matches Default; a converter
            /// with no entry falls back to the same instance held in the shared list.
            /// </summary>
            private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
            {
                Converters = _defaultConverters
                    .Select(x => _replaceConverters.GetValueOrDefault(x.GetType(), x))
                    .ToList(),
                DefaultValueHandling = DefaultValueHandling.Include,
            };

            /// <summary>
            /// A single serializer for this class; its Formatting is set again on every Serialize
            /// call.
            /// </summary>
            private static readonly JsonSerializer _serializer = JsonSerializer.Create(_settings);

            public void Serialize<T>(TextWriter writer, T obj, bool format = false)
            {
                // Set before each write because the static serializer keeps the value from the
                // previous call.
                _serializer.Formatting = format ? Formatting.Indented : Formatting.None;

                _serializer.Serialize(writer, obj, typeof(T));
            }

            public T Deserialize<T>(TextReader reader)
                => (T) Deserialize(reader, typeof(T));

            /// <summary>
            /// Reads with the log converters, but the public Deserialize methods call Instance, so
            /// they use the Default settings.
            /// </summary>
            public object Deserialize(TextReader reader, Type type)
                => _serializer.Deserialize(reader, type);
        }
    }
}
