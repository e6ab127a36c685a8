/*
 * Json.NET converter for RequestProperty<T> in logs: reading works as in RequestPropertyConverter,
 * but writing never throws and marks an unspecified property with a placeholder string.
 */
using System;
using Garvivik.Shared.Requests.Synchronization;
using Newtonsoft.Json;

namespace Garvivik.Shared.Serialization.Json
{
    public class RequestPropertyLogConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Matches the same closed RequestProperty<T> types as RequestPropertyConverter.
            return
                objectType.IsGenericType &&
                objectType.GetGenericTypeDefinition() == typeof(RequestProperty<>);
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            // Deserializes the JSON token as the first generic argument T and wraps it through the
            // constructor that takes one T.
            return Activator.CreateInstance(
                objectType,
                serializer.Deserialize(reader, objectType.GenericTypeArguments[0]));
        }

        public override void WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer)
        {
            var rp = (IRequestProperty)value;
            // An unspecified property is written as the JSON string "(no value)", so log output
            // keeps the property visible instead of failing.
            if (!rp.HasValue) {
                serializer.Serialize(writer, "(no value)");
            }
            else {
                // A specified property is written as its bare inner value, just as
                // RequestPropertyConverter writes it.
                serializer.Serialize(writer, rp.Value);
            }
        }
    }
}
