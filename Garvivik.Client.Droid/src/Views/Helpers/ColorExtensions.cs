using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using AndroidX.Annotations;
using Garvivik.Shared;
using System;
using System.Collections.Immutable;

namespace Garvivik.Client.Droid.Views.Helpers
{
    /// <summary>
    /// <see cref="Color"/> および <see cref="Garvivik.Shared.Media.Color"/> 拡張メソッドのコレクションクラス
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// <see cref="Garvivik.Shared.Media.Color"/> を <see cref="Color"/> に変換する
        /// </summary>
        public static Color ToAndroidColor(this Garvivik.Shared.Media.Color color)
        {
            // Android's constructor takes the channels in R, G, B, A order.
            return new Color(color.R, color.G, color.B, color.A);
        }

        /// <summary>
        /// <see cref="Garvivik.Shared.Media.Color"/> を <see cref="ColorStateList"/> に変換する
        /// </summary>
        public static ColorStateList ToColorStateList(this Garvivik.Shared.Media.Color color)
        {
            return ColorStateList.ValueOf(color.ToAndroidColor());
        }

        /// <summary>
        /// <see cref="Garvivik.Shared.Media.Color"/> を指定した状態の <see cref="ColorStateList"/> に変換する
        /// </summary>
        public static ColorStateList ToColorStateList(this Garvivik.Shared.Media.Color color, [AttrRes] int state, int defaultColor)
        {
            return color.ToColorStateList(new[] {state}, defaultColor);
        }

        /// <summary>
        /// <see cref="Garvivik.Shared.Media.Color"/> を指定した状態の <see cref="ColorStateList"/> に変換する
        /// </summary>
        public static ColorStateList ToColorStateList(this Garvivik.Shared.Media.Color color, int[] state, int defaultColor)
        {
            // ColorStateList uses the first state set that matches. The empty set matches every
            // state, so it must come last as the fallback. For example, with state = pressed, a
            // pressed view gets color and any other state gets defaultColor.
            var states = new[] {state, Array.Empty<int>()};
            var colors = new[] {color.ToInt32(), defaultColor}; // length needs to be the same for states and colors
            return new ColorStateList(states, colors);
        }
        
        /// <summary>
        /// <see cref="Garvivik.Shared.UserDate"/> に基づいた色を返す。設定されていない場合には引数または曜日に基づいた既定の値が返される。
        /// </summary>
        public static Color GetAndroidColor(this UserDate date, Color? defaultColor = null)
        {
            // A colour set for the specific date wins. Otherwise the day-of-week rule applies.
            return GarvivikApplication.Current.Calendar.DayColor.GetTextColorFor(date).Select(x => x.ToAndroidColor()) ?? date.DayOfWeek.GetAndroidColor(defaultColor);
        }

        /// <summary>
        /// <see cref="DayOfWeek"/> に基づいた色を返す。設定されていない場合には引数または曜日に基づいた既定の値が返される。
        /// </summary>
        public static Color GetAndroidColor(this DayOfWeek dow, Color? defaultColor = null)
        {
            // Precedence: the user's holiday colour for this weekday, then the caller's default,
            // then KnownColors.DefaultDate.
            return GarvivikApplication.Current.UserContext.UserPreference.GetColorForHoliday(dow)?.ToAndroidColor()
                ?? defaultColor
                ?? Garvivik.Shared.Media.KnownColors.DefaultDate.ToAndroidColor();
        }

        /// <summary>
        /// カラーの透明度を変更した <see cref="Color"/> を返す
        /// <para>
        /// 透明度0.0～1.0の間に正規化する
        /// </para>
        /// <param name="color"><see cref="Color"/></param>
        /// <param name="alpha">透明度</param>
        /// </summary>
        public static Color SetAlpha(this Color color, float alpha)
        {
            // The fraction is scaled to a byte and truncated, for example 0.5 → 127.
            color.A = (byte) (255.0f * alpha);
            return color;
        }
    }
    
}
