/*
 * Subclasses the wire converters and overrides only Write, so Serializer.SerializeForLog can swap
 * them in for readable or masked text, while reading still goes through the inherited wire Read.
 * Each date and time pair repeats the wire pattern. A public parameterless constructor covers the
 * plain type. A protected constructor takes nullable, and the Nullable class calls it, so both
 * forms share the same Write.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Serialization.Json
{
    /// <summary>
    /// The log forms that Serializer.SerializeForLog puts in place of the wire converters: dates
    /// readable in Serializer.LogFormats, secrets only as a hash, a device by its model name.
    /// </summary>
    public class ClientDateTimeLogConverter : ClientDateTimeConverter
    {
        public ClientDateTimeLogConverter() : this(false) { }
        protected ClientDateTimeLogConverter(bool nullable) : base(nullable) { }
        /// <summary>
        /// The value is formatted with a log format instead of Serialize&lt;string&gt;(). This text
        /// is therefore not the form the inherited Read expects, and a log written this way is not
        /// meant to be read back.
        /// </summary>
        protected override void Write(JsonWriter writer, JstClientDateTime value) => writer.WriteValue(value.ToString(Serializer.LogFormats.JstDateTime));
    }

    public class NullableClientDateTimeLogConverter : ClientDateTimeLogConverter
    {
        public NullableClientDateTimeLogConverter() : base(true) { }
    }

    public class ServerDateTimeLogConverter : ServerDateTimeConverter
    {
        public ServerDateTimeLogConverter() : this(false) { }
        protected ServerDateTimeLogConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, JstServerDateTime value) => writer.WriteValue(value.ToString(Serializer.LogFormats.JstDateTime));
    }

    public class NullableServerDateTimeLogConverter : ServerDateTimeLogConverter
    {
        public NullableServerDateTimeLogConverter() : base(true) { }
    }

    public class UserDateTimeLogConverter : UserDateTimeConverter
    {
        public UserDateTimeLogConverter() : this(false) { }
        protected UserDateTimeLogConverter(bool nullable) : base(nullable) { }
        /// <summary>
        /// UserDateTime takes its own LogFormats entry, not the JstDateTime format used for the
        /// client and server times.
        /// </summary>
        protected override void Write(JsonWriter writer, UserDateTime value) => writer.WriteValue(value.ToString(Serializer.LogFormats.UserDateTime));
    }

    public class NullableUserDateTimeLogConverter : UserDateTimeLogConverter
    {
        public NullableUserDateTimeLogConverter() : base(true) { }
    }

    public class UserDateLogConverter : UserDateConverter
    {
        public UserDateLogConverter() : this(false) { }
        protected UserDateLogConverter(bool nullable) : base(nullable) { }
        protected override void Write(JsonWriter writer, UserDate value) => writer.WriteValue(value.ToString(Serializer.LogFormats.Date));
    }

    public class NullableUserDateLogConverter : UserDateLogConverter
    {
        public NullableUserDateLogConverter() : base(true) { }
    }

    public class UserTimeLogConverter : UserTimeConverter
    {
        public UserTimeLogConverter() : this(false) { }
        protected UserTimeLogConverter(bool nullable) : base(nullable) { }
        /// <summary>
        /// Unlike the other date and time log converters, this one passes no LogFormats entry, so
        /// the text is whatever UserTime.ToString gives.
        /// </summary>
        protected override void Write(JsonWriter writer, UserTime value) => writer.WriteValue(value.ToString());
    }

    public class NullableUserTimeLogConverter : UserTimeLogConverter
    {
        public NullableUserTimeLogConverter() : base(true) { }
    }

    /// <summary>
    /// Like their wire bases, these three exist only in a non-nullable form, so none of them claims
    /// a Nullable Password, token or device name.
    /// </summary>
    public class PasswordLogConverter : PasswordConverter
    {
        /// <summary>
        /// The wire converter writes Password.UnsafeGetValue; this one writes ToString, so the
        /// logged text depends on that method alone.
        /// </summary>
        protected override void Write(JsonWriter writer, Password value) => writer.WriteValue(value.ToString());
    }

    public class PlainAuthenticationTokenLogConverter : PlainAuthenticationTokenConverter
    {
        protected override void Write(JsonWriter writer, PlainAuthenticationToken value) => writer.WriteValue(value.ToString());
    }

    public class DeviceNameLogConverter : DeviceNameConverter
    {
        protected override void Write(JsonWriter writer, DeviceName value) => writer.WriteValue(value.ToString());
    }
}
