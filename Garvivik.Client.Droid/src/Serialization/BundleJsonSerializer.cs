/*
 * Converts values to and from compact UTF-8 JSON byte arrays. One shared option set is used for
 * both directions: property names are matched case-insensitively, default-valued properties are
 * omitted, and the project's union converters are included. Any failure in either direction is
 * rethrown as BundleJsonSerializerException, naming the target type.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Android.Content;
using Android.OS;

namespace Garvivik.Client.Droid.Serialization
{
    public static partial class BundleJsonSerializer
    {
        static readonly IReadOnlyList<JsonConverter> _defaultConverters
            = Garvivik.Client.Serialization.Droid.Converters.UnionStrategyFactory.DefaultConverters;

        static readonly JsonSerializerOptions _defaultOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault,
            IgnoreReadOnlyFields = true
        };

        /// <summary>
        /// Converters have to be added before the options are first used; System.Text.Json locks
        /// options at first use, and adding a converter after that throws.
        /// </summary>
        static BundleJsonSerializer()
        {
            foreach (var converter in _defaultConverters)
            {
                _defaultOptions.Converters.Add(converter);
            }
        }

        public static byte[] Serialize<T>(T data)
        {
            try
            {
                var buffer = new ArrayBufferWriter<byte>();
                // The writer skips structure checks and uses the same encoder as the shared
                // options.
                using (var writer = new Utf8JsonWriter(buffer, new() { Indented = false, SkipValidation = true, Encoder = _defaultOptions.Encoder }))
                {
                    JsonSerializer.Serialize(writer, data, _defaultOptions);
                }
                return buffer.WrittenSpan.ToArray();
            }
            catch (Exception exception)
            {
                throw new BundleJsonSerializerException(typeof(T).FullName + " のシリアライズに失敗しました。", exception);
            }
        }

        public static T Deserialize<T>(byte[] data)
        {
            try
            {
                T? _value = JsonSerializer.Deserialize<T>(data, _defaultOptions);

                // A JSON literal null deserializes to null. It is turned into an error here, so
                // callers always get a non-null T.
                if (_value is null)
                {
                    throw new JsonException("デシリアライズ結果が Null です");
                }

                return _value;
            }
            catch (Exception exception)
            {
                throw new BundleJsonSerializerException(typeof(T).FullName + " のデシリアライズに失敗しました。", exception);
            }
        }
    }
}
