using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Migration
{
    /// <summary>
    /// Writes a preferences dictionary as a JSON object whose values are all strings, so the
    /// server reads every setting the same way whatever type the device stored it as; reading
    /// gives the strings back as the values.
    /// </summary>
    public class UserDefaultsValueStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
            => typeof(IDictionary<string, object>).IsAssignableFrom(objectType);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteStartObject();
            foreach (var pair in (IDictionary<string, object>)value)
            {
                writer.WritePropertyName(pair.Key);
                writer.WriteValue(ValueToString(pair.Value));
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var values = serializer.Deserialize<Dictionary<string, string>>(reader);
            return values.ToDictionary(x => x.Key, x => (object)x.Value);
        }

        /// <summary>
        /// Numbers and dates in invariant form, booleans as "true"/"false", null stays null.
        /// </summary>
        protected virtual string ValueToString(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case bool b:
                    return b ? "true" : "false";
                case DateTime d:
                    return d.ToString("o", CultureInfo.InvariantCulture);
                case DateTimeOffset d:
                    return d.ToString("o", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// The Android form: SharedPreferences also hold string sets, which are written as a JSON
    /// array inside the string.
    /// </summary>
    public class MigrationUserDefaultsValueStringConverter : UserDefaultsValueStringConverter
    {
        protected override string ValueToString(object value)
            => value is IEnumerable items && !(value is string)
                ? JsonConvert.SerializeObject(items.Cast<object>().Select(base.ValueToString))
                : base.ValueToString(value);
    }
}
