/*
 * Converts the shared value types to and from Json.NET tokens. ValueConverterBase<T> settles null
 * handling and the choice between T and T? once. It then hands the rest to each subclass's Write
 * and Read, which go through the type's own Serialize/Deserialize, raw-value accessor or
 * constructor. Each Nullable subclass is the same converter built with nullable set, so the plain
 * and nullable forms share one code path. ObjectIdConverter<TValue> stands apart: one instance
 * serves every id type over TValue, found by interface and built by reflection. A null read into a
 * plain type, or a failed SequentialIds read, surfaces as JsonSerializationException.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Garvivik.Shared.Serialization.Json
{
    /// <summary>
    /// Common ground of the value converters in Serializer's list: one struct type, or its
    /// Nullable form when made with nullable set; a JSON null is read only into the Nullable form.
    /// </summary>
    public abstract class ValueConverterBase<T> : JsonConverter
        where T : struct
    {
        /// <summary>
        /// One instance serves exactly one of T or T?, never both. Serializer must register the
        /// plain converter and its Nullable subclass for both forms to be covered.
        /// </summary>
        private readonly bool _nullable;

        protected ValueConverterBase(bool nullable)
        {
            _nullable = nullable;
        }

        /// <summary>
        /// The match is by exact type, so a plain UserDateConverter does not claim UserDate? and
        /// the nullable one does not claim UserDate.
        /// </summary>
        public override bool CanConvert(Type objectType)
            => objectType == (_nullable ? typeof(T?) : typeof(T));

        /// <summary>
        /// A T? that holds a value is boxed as a plain T, and an empty one is boxed as null. The
        /// cast to T below therefore holds for both forms.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                Write(writer, (T)value);
        }

        /// <summary>
        /// existingValue is ignored; a fresh value is always built from the token.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token is handled here, so no subclass Read ever sees one. For a plain
            // UserDate at path items[0].date, the message reads "null cannot be read into UserDate
            // at items[0].date.".
            if (reader.TokenType == JsonToken.Null)
            {
                if (_nullable)
                    return null;
                throw new JsonSerializationException($"null cannot be read into {typeof(T).Name} at {reader.Path}.");
            }
            // Every other token goes to Read, which decides what it accepts; the base checks
            // nothing about the token type.
            return Read(reader);
        }

        protected abstract void Write(JsonWriter writer, T value);

        protected abstract T Read(JsonReader reader);

        /// <summary>
        /// The token's text, whether the value came as a string or as a number.
        /// </summary>
        protected static string ReadText(JsonReader reader)
            => Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Dates and times go on the wire as the text of their own Serialize form.
    /// </summary>
    public class ClientDateTimeConverter : ValueConverterBase<JstClientDateTime>
    {
        public ClientDateTimeConverter() : this(false) { }
        protected ClientDateTimeConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, JstClientDateTime value) => writer.WriteValue(value.Serialize<string>());
        protected override JstClientDateTime Read(JsonReader reader) => JstClientDateTime.Deserialize(ReadText(reader));
    }

    public class NullableClientDateTimeConverter : ClientDateTimeConverter
    {
        public NullableClientDateTimeConverter() : base(true) { }
    }

    public class ServerDateTimeConverter : ValueConverterBase<JstServerDateTime>
    {
        public ServerDateTimeConverter() : this(false) { }
        protected ServerDateTimeConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, JstServerDateTime value) => writer.WriteValue(value.Serialize<string>());
        protected override JstServerDateTime Read(JsonReader reader) => JstServerDateTime.Deserialize(ReadText(reader));
    }

    public class NullableServerDateTimeConverter : ServerDateTimeConverter
    {
        public NullableServerDateTimeConverter() : base(true) { }
    }

    public class UserDateTimeConverter : ValueConverterBase<UserDateTime>
    {
        public UserDateTimeConverter() : this(false) { }
        protected UserDateTimeConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, UserDateTime value) => writer.WriteValue(value.Serialize<string>());
        protected override UserDateTime Read(JsonReader reader) => UserDateTime.Deserialize(ReadText(reader));
    }

    public class NullableUserDateTimeConverter : UserDateTimeConverter
    {
        public NullableUserDateTimeConverter() : base(true) { }
    }

    public class UserDateConverter : ValueConverterBase<UserDate>
    {
        public UserDateConverter() : this(false) { }
        protected UserDateConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, UserDate value) => writer.WriteValue(value.Serialize<string>());
        protected override UserDate Read(JsonReader reader) => UserDate.Deserialize(ReadText(reader));
    }

    public class NullableUserDateConverter : UserDateConverter
    {
        public NullableUserDateConverter() : base(true) { }
    }

    public class UserTimeConverter : ValueConverterBase<UserTime>
    {
        public UserTimeConverter() : this(false) { }
        protected UserTimeConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, UserTime value) => writer.WriteValue(value.Serialize<string>());
        protected override UserTime Read(JsonReader reader) => UserTime.Deserialize(ReadText(reader));
    }

    public class NullableUserTimeConverter : UserTimeConverter
    {
        public NullableUserTimeConverter() : base(true) { }
    }

    public class UserWeekConverter : ValueConverterBase<UserWeek>
    {
        public UserWeekConverter() : this(false) { }
        protected UserWeekConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, UserWeek value) => writer.WriteValue(value.Serialize());
        protected override UserWeek Read(JsonReader reader) => UserWeek.Deserialize(ReadText(reader));
    }

    public class NullableUserWeekConverter : UserWeekConverter
    {
        public NullableUserWeekConverter() : base(true) { }
    }

    /// <summary>
    /// Every typed id whose raw value is a TValue goes on the wire as that bare number.
    /// </summary>
    public class ObjectIdConverter<TValue> : JsonConverter
        where TValue : struct, IComparable<TValue>, IEquatable<TValue>
    {
        /// <summary>
        /// Same role as in ValueConverterBase: with it set, this instance claims only Nullable ids
        /// and accepts a JSON null.
        /// </summary>
        private readonly bool _nullable;

        public ObjectIdConverter() : this(false) { }

        protected ObjectIdConverter(bool nullable)
        {
            _nullable = nullable;
        }

        public override bool CanConvert(Type objectType)
        {
            // GetUnderlyingType returns null for a non-Nullable type, so a nullable instance
            // rejects plain id types. A plain instance rejects Id? because Nullable<Id> does not
            // implement IObjectId<TValue>.
            var idType = _nullable ? Nullable.GetUnderlyingType(objectType) : objectType;
            return idType != null && idType.IsValueType && typeof(IObjectId<TValue>).IsAssignableFrom(idType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                writer.WriteValue((object)((IObjectId<TValue>)value).UnsafeGetValue());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                if (_nullable)
                    return null;
                throw new JsonSerializationException($"null cannot be read into {objectType.Name} at {reader.Path}.");
            }
            // For Id? the id itself is built, and Json.NET stores it into the Nullable; for a
            // plain id the type is used as is.
            var idType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            // Json.NET gives integer tokens as long, so with TValue int the value 42 becomes int
            // 42. A value past int's range throws OverflowException, and a quoted "42" also
            // converts through string parsing.
            var value = Convert.ChangeType(reader.Value, typeof(TValue), CultureInfo.InvariantCulture);
            // The id type needs a public constructor taking one TValue; without one, creation
            // throws MissingMethodException.
            return Activator.CreateInstance(idType, value);
        }
    }

    public class NullableObjectIdConverter<TValue> : ObjectIdConverter<TValue>
        where TValue : struct, IComparable<TValue>, IEquatable<TValue>
    {
        public NullableObjectIdConverter() : base(true) { }
    }

    /// <summary>
    /// A run of ids as its "[firstId:count]" text; text that does not read back fails the read.
    /// </summary>
    public class SequentialIdsConverter : ValueConverterBase<SequentialIds>
    {
        /// <summary>
        /// Only the non-nullable form exists, so no converter here claims SequentialIds?.
        /// </summary>
        public SequentialIdsConverter() : base(false) { }
        protected override void Write(JsonWriter writer, SequentialIds value) => writer.WriteValue(value.Serialize());

        protected override SequentialIds Read(JsonReader reader)
        {
            var result = SequentialIds.Deserialize(ReadText(reader));
            // A failed parse becomes a JsonSerializationException prefixed by the JSON path, so
            // the error names where the bad text was.
            if (!result.IsSucceeded)
                throw new JsonSerializationException($"{reader.Path}: {result.ErrorMessage}");
            return result.Value;
        }
    }

    public class RepeatOrderConverter : ValueConverterBase<RepeatOrder>
    {
        public RepeatOrderConverter() : this(false) { }
        protected RepeatOrderConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, RepeatOrder value) => writer.WriteValue(RepeatOrder.GetRawValue(value));
        /// <summary>
        /// Convert.ToInt32 accepts a long, a numeric string or a double token. A double is rounded
        /// to the nearest even integer, so 2.5 gives 2, and a value out of int range throws.
        /// </summary>
        protected override RepeatOrder Read(JsonReader reader) => new RepeatOrder(Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture));
    }

    public class NullableRepeatOrderConverter : RepeatOrderConverter
    {
        public NullableRepeatOrderConverter() : base(true) { }
    }

    /// <summary>
    /// Reading goes through the constructor, so a value out of its range fails the read.
    /// </summary>
    public class MarginMinutesConverter : ValueConverterBase<MarginMinutes>
    {
        public MarginMinutesConverter() : this(false) { }
        protected MarginMinutesConverter(bool nullable) : base(nullable) { }
        /// <summary>
        /// The raw int goes out through UnsafeGetValue, so writing never checks the range; only
        /// reading does.
        /// </summary>
        protected override void Write(JsonWriter writer, MarginMinutes value) => writer.WriteValue(MarginMinutes.UnsafeGetValue(value));
        protected override MarginMinutes Read(JsonReader reader) => new MarginMinutes(Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture));
    }

    public class NullableMarginMinutesConverter : MarginMinutesConverter
    {
        public NullableMarginMinutesConverter() : base(true) { }
    }

    public class FileSizeConverter : ValueConverterBase<FileSize>
    {
        public FileSizeConverter() : base(false) { }
        protected override void Write(JsonWriter writer, FileSize value) => writer.WriteValue(FileSize.GetRawValue(value));
        /// <summary>
        /// The size travels as an Int64, so a token beyond long's range fails the conversion.
        /// </summary>
        protected override FileSize Read(JsonReader reader) => new FileSize(Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The billing values, password, token and device name are strings on the wire.
    /// </summary>
    public class BillingProductIdConverter : ValueConverterBase<BillingProductId>
    {
        public BillingProductIdConverter() : this(false) { }
        protected BillingProductIdConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, BillingProductId value) => writer.WriteValue(BillingProductId.UnsafeGetValue(value));
        /// <summary>
        /// ReadText lets a numeric token stand in for the string, e.g. 123 becomes product id
        /// "123".
        /// </summary>
        protected override BillingProductId Read(JsonReader reader) => new BillingProductId(ReadText(reader));
    }

    public class NullableBillingProductIdConverter : BillingProductIdConverter
    {
        public NullableBillingProductIdConverter() : base(true) { }
    }

    public class BillingTransactionIdConverter : ValueConverterBase<BillingTransactionId>
    {
        public BillingTransactionIdConverter() : this(false) { }
        protected BillingTransactionIdConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, BillingTransactionId value) => writer.WriteValue(BillingTransactionId.UnsafeGetValue(value));
        protected override BillingTransactionId Read(JsonReader reader) => new BillingTransactionId(ReadText(reader));
    }

    public class NullableBillingTransactionIdConverter : BillingTransactionIdConverter
    {
        public NullableBillingTransactionIdConverter() : base(true) { }
    }

    public class BillingReceiptConverter : ValueConverterBase<BillingReceipt>
    {
        public BillingReceiptConverter() : this(false) { }
        protected BillingReceiptConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, BillingReceipt value) => writer.WriteValue(BillingReceipt.UnsafeGetValue(value));
        protected override BillingReceipt Read(JsonReader reader) => new BillingReceipt(ReadText(reader));
    }

    public class NullableBillingReceiptConverter : BillingReceiptConverter
    {
        public NullableBillingReceiptConverter() : base(true) { }
    }

    public class PasswordConverter : ValueConverterBase<Password>
    {
        public PasswordConverter() : base(false) { }
        protected override void Write(JsonWriter writer, Password value) => writer.WriteValue(Password.UnsafeGetValue(value));
        protected override Password Read(JsonReader reader) => new Password(ReadText(reader));
    }

    public class PlainAuthenticationTokenConverter : ValueConverterBase<PlainAuthenticationToken>
    {
        public PlainAuthenticationTokenConverter() : base(false) { }
        protected override void Write(JsonWriter writer, PlainAuthenticationToken value) => writer.WriteValue(PlainAuthenticationToken.UnsafeGetValue(value));
        protected override PlainAuthenticationToken Read(JsonReader reader) => new PlainAuthenticationToken(ReadText(reader));
    }

    public class DeviceNameConverter : ValueConverterBase<DeviceName>
    {
        public DeviceNameConverter() : base(false) { }
        /// <summary>
        /// Unlike the token and password, the device name goes through its own
        /// Serialize/Deserialize pair rather than a raw accessor.
        /// </summary>
        protected override void Write(JsonWriter writer, DeviceName value) => writer.WriteValue(value.Serialize());
        protected override DeviceName Read(JsonReader reader) => DeviceName.Deserialize(ReadText(reader));
    }
}
