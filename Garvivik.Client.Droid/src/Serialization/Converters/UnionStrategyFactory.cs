/*
 * DefaultConverters exposes a single factory. For each interface or abstract class that carries
 * [Union], the factory builds a UnionConverter<T> through reflection. Each converter reads T's
 * [Union] attributes once, into two dictionaries: key to subtype for reading, and subtype to key
 * for writing. The Value part is always serialized with the concrete subtype. Because the factory
 * rejects concrete types, the inner call never comes back to this converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using MessagePack;

namespace Garvivik.Client.Serialization.Droid.Converters
{
    /// <summary>
    /// Converters BundleJsonSerializer installs so that System.Text.Json can round-trip the
    /// interfaces and abstract classes marked with MessagePack's [Union]: a value is written as
    /// {"Key": n, "Value": {...}}, n being the key its [Union] attribute gives the concrete type,
    /// and read back through that key.
    /// </summary>
    public static class UnionStrategyFactory
    {
        public static IReadOnlyList<JsonConverter> DefaultConverters { get; } = new JsonConverter[] { new UnionConverterFactory() };

        private sealed class UnionConverterFactory : JsonConverterFactory
        {
            /// <summary>
            /// The check reads only attributes declared on the type itself, because inherit is
            /// false. A concrete class is never taken, even one with [Union].
            /// </summary>
            public override bool CanConvert(Type typeToConvert)
                => (typeToConvert.IsInterface || typeToConvert.IsAbstract) && typeToConvert.GetCustomAttributes<UnionAttribute>(false).Any();

            /// <summary>
            /// The converter type is closed over the requested type at run time. This relies on
            /// typeToConvert being a reference type, which the class constraint on UnionConverter
            /// requires.
            /// </summary>
            public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
                => (JsonConverter)Activator.CreateInstance(typeof(UnionConverter<>).MakeGenericType(typeToConvert))!;
        }

        private sealed class UnionConverter<T> : JsonConverter<T> where T : class
        {
            private readonly Dictionary<int, Type> _typesByKey;
            private readonly Dictionary<Type, int> _keysByType;

            public UnionConverter()
            {
                // Both maps are built when the converter is created. ToDictionary throws on a
                // repeated key or a repeated subtype, so a duplicate in the [Union] list fails at
                // this point.
                var unions = typeof(T).GetCustomAttributes<UnionAttribute>(false).ToArray();
                _typesByKey = unions.ToDictionary(x => x.Key, x => x.SubType);
                _keysByType = unions.ToDictionary(x => x.SubType, x => x.Key);
            }

            public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                // A JSON null becomes a null T without the Key and Value properties being looked
                // at.
                if (reader.TokenType == JsonTokenType.Null)
                    return null;

                // The whole object is buffered so that Key can be read before Value, whatever
                // order the two appear in.
                using var document = JsonDocument.ParseValue(ref reader);
                // GetProperty throws if Key is missing. An unknown key is reported as a
                // JsonException with T's name.
                var key = document.RootElement.GetProperty("Key").GetInt32();
                if (!_typesByKey.TryGetValue(key, out var type))
                    throw new JsonException($"{typeof(T).FullName} に Key {key} の型は登録されていません。");

                // Value is deserialized into the subtype registered for the key. For example, with
                // [Union(1, typeof(B))], {"Key":1,"Value":{...}} becomes a B.
                return (T?)document.RootElement.GetProperty("Value").Deserialize(type, options);
            }

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            {
                // The lookup uses the exact runtime type. A subclass of a registered subtype is
                // rejected unless it has its own [Union] entry.
                if (!_keysByType.TryGetValue(value.GetType(), out var key))
                    throw new JsonException($"{value.GetType().FullName} は {typeof(T).FullName} の Union に登録されていません。");

                writer.WriteStartObject();
                writer.WriteNumber("Key", key);
                writer.WritePropertyName("Value");
                // The value is serialized as its concrete type with the same options, so nested
                // union members inside it go through this converter again.
                JsonSerializer.Serialize(writer, value, value.GetType(), options);
                writer.WriteEndObject();
            }
        }
    }
}
