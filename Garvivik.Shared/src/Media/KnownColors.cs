/*
 * Holds the app's named colors and two color lists as static Color values, set by initializers
 * when the class is first used and read-only after that, so every read returns the same stored
 * value. Each named color is written as a uint literal with 0xFF in the top byte, so its A is 255
 * and the hex in its summary is its RGB part. The list entries are six-digit literals, which are
 * ints and so pick the int constructor with a top byte of 0, giving A = 0. Equality compares the
 * whole packed Value, so no list entry equals FromRgb of the same digits, which sets A to 255: for
 * example 0x86939D becomes 0x0086939D here but 0xFF86939D through FromRgb. ToColor extends int and
 * uses the number as an index into StandardColors, so ids run from 0 to Count − 1 and any other
 * value throws on lookup. The JSON color converter writes White when it is handed something that
 * is not a Color.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Garvivik.Shared.Media
{
    /// <summary>
    /// アプリケーションで使われる標準的なカラー実装
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public static class KnownColors
    {
        /// <summary>
        /// Packed ARGB literal with 0xFF in the top byte, so A is 255; private, unlike every other
        /// color in this class.
        /// </summary>
        private static readonly Color fc = new Color(0xFF103895);

        /// <summary>
        /// #FFFFFF
        /// </summary>
        public static Color White { get; } = new Color(0xFFFFFFFF);

        /// <summary>
        /// #000000
        /// </summary>
        public static Color Black { get; } = new Color(0xFF000000);

        /// <summary>
        /// #F5F5F5
        /// </summary>
        public static Color LightGray { get; } = new Color(0xFFF5F5F5);

        /// <summary>
        /// #AAAAAA
        /// </summary>
        public static Color LightBlack { get; } = new Color(0xFFAAAAAA);

        /// <summary>
        /// #686868
        /// </summary>
        public static Color SecondaryBlack { get; } = new Color(0xFF686868);

        /// <summary>
        /// #E5E5E5
        /// </summary>
        public static Color Gray { get; } = new Color(0xFFE5E5E5);

        /// <summary>
        /// #CCCCCC
        /// </summary>
        public static Color DarkGray { get; } = new Color(0xFFCCCCCC);

        /// <summary>
        /// #4055A2
        /// </summary>
        public static Color Blue { get; } = new Color(0xFF4055A2);

        /// <summary>
        /// #0071B0
        /// </summary>
        public static Color Saturday { get; } = new Color(0xFF0071B0);

        /// <summary>
        /// #ED1C02
        /// </summary>
        public static Color Sunday { get; } = new Color(0xFFED1C02);

        /// <summary>
        /// #333333
        /// </summary>
        public static Color DefaultDate { get; } = new Color(0xFF333333);

        /// <summary>
        /// 情報ログ
        /// </summary>
        public static Color InfoLevel { get; } = new Color(0xFF4055A2);

        /// <summary>
        /// 致命的なエラーのログ
        /// </summary>
        public static Color CriticalLevel { get; } = new Color(0xFFEC2D5C);

        /// <summary>
        /// エラーテキスト
        /// </summary>
        public static Color ErrorText { get; } = new Color(0xFFED1C02);

        /// <summary>
        /// 標準的な色一覧
        /// </summary>
        public static IReadOnlyList<Color> StandardColors { get; } = new[]
        {
            new Color(0x000000),
            new Color(0x86939D),
            new Color(0x81665C),
            new Color(0xAE968B),
            new Color(0xF6B7A1),
            new Color(0xF79D8E),
            new Color(0xF0808D),
            new Color(0xED4E60),
            new Color(0xE60922),
            new Color(0x9F0012),
            new Color(0x6C000C),
            new Color(0xB04B00),
            new Color(0xEC6F00),
            new Color(0xF7941F),
            new Color(0xFFBD0C),
            new Color(0xFFD52D),
            new Color(0xE2E033),
            new Color(0xC2D307),
            new Color(0x9AA615),
            new Color(0x2A772D),
            new Color(0x50A954),
            new Color(0x53CD87),
            new Color(0x0EAE95),
            new Color(0x009570),
            new Color(0x005E66),
            new Color(0x06869E),
            new Color(0x09A4C1),
            new Color(0x58C8DF),
            new Color(0x8AD8F9),
            new Color(0x4CBFEF),
            new Color(0x1780C9),
            new Color(0x032891),
            new Color(0x234CAD),
            new Color(0x425FC9),
            new Color(0x6883E5),
            new Color(0x81A6F1),
            new Color(0xB0A7F2),
            new Color(0x877BDE),
            new Color(0x6E4EE3),
            new Color(0x5426BC),
            new Color(0x9017C9),
            new Color(0xC863EE),
            new Color(0xED65EC),
            new Color(0xE015DE),
            new Color(0xAF005E),
            new Color(0xD41485),
            new Color(0xFE74C3),
            new Color(0xFF97D1),
        };

        /// <summary>
        /// スケジュールラベルの色候補
        /// </summary>
        public static IReadOnlyList<Color> LabelColors { get; } = new[]
        {
            new Color(0x808080),
            new Color(0x000000),
            new Color(0xE60922),
            new Color(0xFF6312),
            new Color(0xFDCE12),
            new Color(0xC2D307),
            new Color(0x009570),
            new Color(0x09A4C1),
            new Color(0x1780C9),
            new Color(0x1727C4),
            new Color(0x9017C9),
            new Color(0xE015DE),
        };

        /// <summary>
        /// A color id is the index of its color in the standard palette.
        /// </summary>
        public static Color ToColor(this int colorId) => StandardColors[colorId];
    }
}
