using Newtonsoft.Json;
using System;

namespace Garvivik.Shared.Media
{
    public partial struct Color
    {
        /// <summary>
        /// Reads and writes Color as a "#AARRGGBB" string.
        /// </summary>
        internal class ColorJsonConverter : JsonConverter
        {
            #region Converter

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(Color);
            }

            public override bool CanWrite => true;

            public override bool CanRead => true;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Always writes 8 hex digits with alpha first. A value that is not a Color is
                // written as White, "#FFFFFFFF".
                writer.WriteValue($"#{(value as Color? ?? KnownColors.White).Value:X8}");
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A Color? sent as null (e.g. a schedule without its own colour) stays null.
                if (reader.TokenType == JsonToken.Null) return null;
                // A string value is parsed as hex; any other value is expected to be the
                // number itself.
                if (reader.Value is string)
                {
                    var (a, hex) = ExtractColorParameters((string)reader.Value);
                    // Throws on characters that are not hex.
                    var value = Convert.ToUInt32(hex, 16);
                    // For 6 digits, the alpha comes from the top byte of the value, which is 0, so
                    // "#FF0000" becomes transparent red. For 8 digits, "#40FFE134" gives A=0x40,
                    // R=0xFF, G=0xE1 and B=0x34.
                    return Color.FromRgba(
                        r: (byte)((value >> 0x10) & 0xFF),
                        g: (byte)((value >> 0x08) & 0xFF),
                        b: (byte)((value >> 0x00) & 0xFF),
                        a: a != null
                            ? Convert.ToByte(a, 16)
                            : (byte)((value >> 0x18) & 0xFF));
                }
                // Converts the token value to uint.
                return Color.FromUInt32(Convert.ToUInt32(reader.Value));
            }
            #endregion

            #region Private Methods

            /// <summary>
            /// Androidアプリからはカラー情報が `#40FFE134` のような8桁で送られてくるので、
            /// 先頭2桁をアルファチャンネル値、後ろの6桁をRGB値として抽出する
            /// </summary>
            /// <param name="raw"></param>
            /// <returns></returns>
            private static (string, string) ExtractColorParameters(string raw)
            {
                // The leading '#' is optional.
                raw = raw.TrimStart('#');
                // Any length other than 6 is treated as 8; a shorter string makes Substring throw.
                return raw.Length == 6
                    ? (null, raw)
                    : (raw.Substring(0, 2), raw.Substring(2, 6));
            }

            #endregion
        }
    }
}
