/*
 * Null-tolerant helpers for reading resources and HTML on Android. Each resource helper returns a
 * neutral fallback when the context or resources object is null: 0 for numbers, and a transparent
 * color, color list or drawable for the others. A missing resource id is not covered by these
 * fallbacks; only the null receiver is.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using AndroidX.Annotations;
using AndroidX.Core.Content;
using static AndroidX.Core.Content.Resources.ResourcesCompat;

// ReSharper disable once CheckNamespace
namespace Garvivik.Client.Droid.Views.Helpers
{
    /// <summary>
    /// Androidのコンテキスト拡張メソッドのコレクションクラス
    /// </summary>
    public static class AndroidContextExtensions
    {
        public static int GetDimensionPixelSizeOrDefault(this Resources resources, [DimenRes] int id)
        {
            // A null resources object gives 0. GetDimensionPixelSize rounds, and gives at least 1
            // pixel for a non-zero size, so 0.4px becomes 1.
            return resources?.GetDimensionPixelSize(id) ?? 0;
        }

        public static int GetDimensionPixelOffsetOrDefault(this Resources resources, [DimenRes] int id)
        {
            // Unlike the size variant, the offset truncates toward zero, so 0.4px becomes 0 and
            // 1.7px becomes 1.
            return resources?.GetDimensionPixelOffset(id) ?? 0;
        }

        public static float GetFloatOrDefault(this Resources resources, [DimenRes] int id)
        {
            return resources is null ? 0 : GetFloat(resources, id);
        }

        public static int GetColorOrTransparent(this Context context, [ColorRes] int id)
        {
            return context?.GetColor(id) ?? Color.Transparent.ToArgb();
        }

        public static ColorStateList GetColorStateListOrTransparent(this Context context, [ColorRes] int id)
        {
            return context?.GetColorStateList(id) ?? ColorStateList.ValueOf(Color.Transparent);
        }

        public static Drawable GetDrawableOrTransparent(this Context context, [DrawableRes] int id)
        {
            return context?.GetDrawable(id) ?? new ColorDrawable(Color.Transparent);
        }

        /// <summary>
        /// HTML text from the server (shop item descriptions) as styled text with its links; a null
        /// text reads as empty.
        /// </summary>
        public static ISpanned CreateHtmlText(this Context context, string html)
        {
            // A null string parses as empty text. Legacy mode separates block-level elements such
            // as paragraphs with blank lines.
            return Html.FromHtml(html ?? string.Empty, FromHtmlOptions.ModeLegacy);
        }
    }
}
