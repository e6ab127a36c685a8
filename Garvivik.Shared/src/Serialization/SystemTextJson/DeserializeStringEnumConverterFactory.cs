/*
 * Lets enums be read from JSON strings case-insensitively. The factory claims every enum type and
 * builds a Converter<T>; that converter tries a string parse first, and otherwise, as on every
 * write, re-enters JsonSerializer with cached options that lack this factory, so the call does not
 * loop back here.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson;

public partial class DeserializeStringEnumConverterFactory : JsonConverterFactory
{
    /// <summary>
    /// One derived copy per caller options object, so the copy and scan run once, not per value.
    /// </summary>
    private static readonly ConcurrentDictionary<JsonSerializerOptions, JsonSerializerOptions> _optionsCache = new();

    public override bool CanConvert(Type typeToConvert) => typeToConvert.IsEnum;

    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        => (JsonConverter)Activator.CreateInstance(typeof(Converter<>).MakeGenericType(typeToConvert));

    /// <summary>
    /// The caller's options less this factory, so enums fall back to the default handling.
    /// </summary>
    private static JsonSerializerOptions RemoveThisConverterFactory(JsonSerializerOptions options)
        => _optionsCache.GetOrAdd(options, o =>
        {
            var derived = new JsonSerializerOptions(o);
            // Walks backwards so RemoveAt cannot shift unvisited indexes; every instance of this
            // factory is removed.
            for (var i = derived.Converters.Count - 1; i >= 0; i--)
                if (derived.Converters[i] is DeserializeStringEnumConverterFactory)
                    derived.Converters.RemoveAt(i);
            return derived;
        });

    private class Converter<T> : JsonConverter<T> where T : struct, Enum
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Example: "active" and "ACTIVE" both match a member named Active; numbers and
            // unparsable strings fall through.
            if (reader.TokenType == JsonTokenType.String && Enum.TryParse<T>(reader.GetString(), true, out var value))
                return value;
            return JsonSerializer.Deserialize<T>(ref reader, RemoveThisConverterFactory(options));
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) =>
            JsonSerializer.Serialize(writer, value, RemoveThisConverterFactory(options));
    }
}
