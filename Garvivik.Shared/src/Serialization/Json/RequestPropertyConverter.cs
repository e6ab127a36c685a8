/*
 * Json.NET converter that reads and writes a RequestProperty<T> as its bare inner value, with no
 * wrapper object in the JSON.
 */
using System;
using Garvivik.Shared.Requests.Synchronization;
using Newtonsoft.Json;

namespace Garvivik.Shared.Serialization.Json
{
    public class RequestPropertyConverter : JsonConverter
    {
        /// <summary>
        /// Accepts only closed RequestProperty&lt;T&gt; types such as RequestProperty&lt;int&gt;,
        /// and rejects other generic and non-generic types.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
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
            // Deserializes the JSON token as T, taken from the first generic argument, and passes
            // it to a RequestProperty<T> constructor that takes one T.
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
            // An unspecified property throws NotSupportedException instead of being written,
            // because such properties are expected to be omitted before serialization.
            if (!rp.HasValue) {
                throw new NotSupportedException("未指定状態をシリアライズすることは想定されてません (プロパティ自体が omit される想定)");
            }
            // Only the inner value is written, so a RequestProperty<string> holding "a" becomes
            // the JSON string "a", which ReadJson turns back into the same value.
            serializer.Serialize(writer, rp.Value);
        }
    }
}
