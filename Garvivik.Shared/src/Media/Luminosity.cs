namespace Garvivik.Shared.Media
{
    /// <summary>
    /// 輝度
    /// </summary>
    public static class Luminosity
    {
        /// <summary>
        /// RGB値から輝度値を返却する
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static byte FromRgb(byte r, byte g, byte b)
        {
            // Weighted sum with weights totaling 1.0, so the result stays within 0–255. For
            // example white gives 255; pure red gives 255×0.299=76.2, which truncates to 76.
            return (byte)(r * 0.299 + g * 0.587 + b * 0.114);
        }

        /// <summary>
        /// 色が輝度が高いと判定する
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsHigh(this Color c)
        {
            // 128 and above counts as high. For example 0x808080 gives 128 and is high, while pure
            // red at 76 is not.
            return FromRgb(c.R, c.G, c.B) >= 128;
        }
    }
}
