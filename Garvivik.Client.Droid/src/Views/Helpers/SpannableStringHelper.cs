/*
 * Joins names with a separator into one spannable string and colours each name with its paired
 * colour. The separator can optionally take the colour of the name that follows it.
 */
using Android.Text;
using Android.Text.Style;
using Garvivik.Shared.Media;
using System.Collections.Generic;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class SpannableStringHelper
    {
        public static SpannableString JoinStringWithColor(this IEnumerable<(string Name, Color Color)> nameColorPairs, string separator = ", ", bool applyColorToSeparator = false)
        {
            var builder = new SpannableStringBuilder();
            var start = 0;
            var isFirst = true;
            foreach (var nameColorPair in nameColorPairs)
            {
                if (!isFirst)
                {
                    builder.Append(separator);
                }
                builder.Append(nameColorPair.Name);
                // Example: ("A", red), ("BC", blue) with ", " gives "A, BC"; red covers 0–1 and
                // blue 3–5, or 1–5 when applyColorToSeparator is true. Empty input gives an empty
                // string.
                if (!isFirst && !applyColorToSeparator)
                {
                    start += separator.Length;
                }
                var end = builder.Length();
                builder.SetSpan(new ForegroundColorSpan(nameColorPair.Color.ToAndroidColor()), start, end, SpanTypes.ExclusiveExclusive);
                start = end;
                isFirst = false;
            }

            return SpannableString.ValueOf(builder);
        }
    }
}
