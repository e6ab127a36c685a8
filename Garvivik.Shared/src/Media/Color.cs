using Newtonsoft.Json;
using System;
using UIntColor = System.UInt32;

namespace Garvivik.Shared.Media
{
    [JsonConverter(typeof(ColorJsonConverter))]
    public partial struct Color
    {
        #region Properties

        /// <summary>
        /// 赤色要素
        /// </summary>
        public byte R => (byte)((Value >> 0x10) & 0xFF);

        /// <summary>
        /// 緑色要素
        /// </summary>
        public byte G => (byte)((Value >> 8) & 0xFF);

        /// <summary>
        /// 青色要素
        /// </summary>
        public byte B => (byte)((Value >> 0) & 0xFF);

        /// <summary>
        /// 不透明度要素
        /// </summary>
        public byte A => (byte)((Value >> 0x18) & 0xFF);

        /// <summary>
        /// ARGB形式でのカラーパレットデータを返却する
        /// </summary>
        public uint Value { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the packed ARGB value as it is, alpha in the top byte.
        /// </summary>
        public Color(UIntColor value)
        {
            Value = value;
        }

        /// <summary>
        /// The same packing held in an int, as stored records keep it.
        /// </summary>
        public Color(int value) : this(unchecked((UIntColor)value))
        {
        }

        public Color(byte r, byte g, byte b, byte a) : this(((UIntColor)a << 0x18) | ((UIntColor)r << 0x10) | ((UIntColor)g << 8) | b)
        {
        }

        /// <summary>
        /// Without an alpha the color is fully opaque.
        /// </summary>
        public Color(byte r, byte g, byte b) : this(r, g, b, 0xFF)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// 現在の色の不透明度を指定した値に変更した新しい色様式構造体を返却する
        /// </summary>
        /// <param name="value">不透明度</param>
        /// <returns>現在の色の不透明度を変更した新しい色様式構造体</returns>
        public Color WithAlpha(byte value)
        {
            // Keeps R, G and B and replaces only the alpha byte.
            return new Color(R, G, B, value);
        }

        /// <summary>
        /// The packed ARGB value as an int, the inverse of the int constructor.
        /// </summary>
        public int ToInt32() => unchecked((int)Value);

        public override string ToString()
        {
            // Gives decimal channel values, not the hex form used in JSON.
            return $"Color(R:{R} G:{G} B:{B} A:{A})";
        }

        #endregion
    }

    public partial struct Color
    {
        #region Static Methods

        /// <summary>
        /// <see cref="UInt32"/>を<see cref="Color"/>に変換する
        /// </summary>
        /// <param name="value">赤色要素と緑色要素と青色要素と不透明度要素を順に連結した、<see cref="UInt32"/></param>
        /// <returns>色様式構造体</returns>
        public static Color FromUInt32(UInt32 value)
        {
            // The bytes are read as A, R, G, B from the high byte down, as the R, G, B and A
            // properties show. For example 0xFF103895 gives A=255, R=0x10, G=0x38, B=0x95.
            return new Color(value);
        }

        public static Color FromRgba(byte r, byte g, byte b, byte a)
        {
            return new Color(r, g, b, a);
        }

        /// <summary>
        /// 不透明度を指定することなしにRGB値を使用する色様式構造体の新しいインスタンスを作成する
        /// </summary>
        /// <param name="r">赤色要素</param>
        /// <param name="g">緑色要素</param>
        /// <param name="b">青色要素</param>
        /// <returns>カラーパレット</returns>
        public static Color FromRgb(byte r, byte g, byte b)
        {
            // The alpha value is left to the constructor.
            return new Color(r, g, b);
        }

        /// <summary>
        /// Reads "#RRGGBB" (opaque) or "#AARRGGBB".
        /// </summary>
        public static Color Parse(string value)
        {
            var hex = value.TrimStart('#');
            var number = UInt32.Parse(hex, System.Globalization.NumberStyles.HexNumber);
            return FromUInt32(hex.Length == 6 ? 0xFF000000 | number : number);
        }

        #endregion
    }

    public partial struct Color
        : IEquatable<Color>
        , IComparable<Color>
    {
        #region Equatable

        public bool Equals(Color other)
        {
            // Equality compares the packed value, so two colors that differ only in alpha are not
            // equal.
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && Equals((Color)obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        #endregion

        #region Comparable

        public static bool operator ==(Color a, Color b)
        {
            return a.Value == b.Value;
        }

        public static bool operator !=(Color a, Color b)
        {
            return a.Value != b.Value;
        }

        public static bool operator >=(Color a, Color b)
        {
            // All ordering compares the raw uint. Alpha is in the top byte, so it outweighs every
            // color channel.
            return a.Value >= b.Value;
        }

        public static bool operator <=(Color a, Color b)
        {
            return a.Value <= b.Value;
        }

        public static bool operator >(Color a, Color b)
        {
            return a.Value > b.Value;
        }

        public static bool operator <(Color a, Color b)
        {
            return a.Value < b.Value;
        }

        public int CompareTo(Color other)
        {
            return Value.CompareTo(other.Value);
        }

        #endregion
    }
}
