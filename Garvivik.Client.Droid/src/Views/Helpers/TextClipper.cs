/*
 * Shortens text to the longest prefix that fits a width and either a line count or a pixel height.
 * Each entry point rejects empty or invalid input and returns the text unchanged when it already
 * fits. Otherwise it hands ClipCore a measuring function, a ratio of measured size to limit, and a
 * fit test. ClipCore cuts only on text-element boundaries.
 */
using System;
using Android.OS;
using Android.Text;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class TextClipper
    {
        public static string Clip(string text, int preferredWidth, int maxLines, TextPaint paint)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            if (maxLines <= 0)
            {
                return "";
            }
            if (preferredWidth <= 0)
            {
                return "";
            }
            
            if (paint is null)
            {
                return "";
            }
            
            if (maxLines == 1)
            {
                // IsBoring returns metrics only for simple single-line text. Other text falls
                // through to the StaticLayout path below.
                if (BoringLayout.IsBoring(text, paint) is { } originalMetrics)
                {
                    if (originalMetrics.Width <= preferredWidth)
                    {
                        return text;
                    }
                    // Passes the previous metrics back to IsBoring on each remeasure; the ratio is
                    // measured width over preferred width.
                    return ClipCore(text, originalMetrics, (testText, previousMetrics) => BoringLayout.IsBoring(testText, paint, previousMetrics), metrics => (double)metrics.Width / preferredWidth, metrics => metrics.Width <= preferredWidth);
                }
            }
            
            // Wraps at preferredWidth and compares the resulting line count with maxLines.
            var originalLayout = ObtainLayoutBuilder(text, paint, preferredWidth).Build();
            if (originalLayout.LineCount <= maxLines)
            {
                return text;
            }
            return ClipCore(text, originalLayout, (testText, _) => ObtainLayoutBuilder(testText, paint, preferredWidth).Build(), layout => (double) layout.LineCount / maxLines, layout => layout.LineCount <= maxLines);
        }

        public static string ClipPixel(string text, int preferredWidth, int preferredHeight, float lineSpacingMultiplier, TextPaint paint)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            if (preferredHeight <= 0)
            {
                return "";
            }
            if (preferredWidth <= 0)
            {
                return "";
            }
            
            if (paint is null)
            {
                return "";
            }

            // Line spacing adds 0 px and scales lines by lineSpacingMultiplier, so the height
            // compared matches how the text will be drawn.
            var originalLayout = ObtainLayoutBuilder(text, paint, preferredWidth).SetLineSpacing(0f, lineSpacingMultiplier).Build();
            if (originalLayout.Height <= preferredHeight)
            {
                return text;
            }
            return ClipCore(text, originalLayout, (testText, _) => ObtainLayoutBuilder(testText, paint, preferredWidth).SetLineSpacing(0f, lineSpacingMultiplier).Build(), layout => (double) layout.Height / preferredHeight, layout => layout.Height <= preferredHeight);
        }
        
        /// <summary>
        /// Search invariant: correctLength is the longest prefix known to fit (0 is the empty
        /// string), and originalLength is reused as a length known not to fit. Callers only reach
        /// this code after the full text failed to fit.
        /// </summary>
        private static string ClipCore<T>(string originalText, T measuredValue, Func<string, T, T> measure, Func<T, double> getRatio, Func<T, bool> isFit)
        {
            var fixedHelper = new FixedMultibyteStringHelper(originalText);

            var originalLength = fixedHelper.LengthInTextElements;
            // With one element or fewer, no non-empty prefix shorter than the full text exists, so
            // the result is empty.
            if (originalLength <= 1)
            {
                return "";
            }

            var correctLength = 0;
            var correctText = originalText[..0];

            var isExceeded = true;
            
            var ratio = getRatio(measuredValue);
            
            // The first guess scales the length by the overflow ratio. For example, 100 elements
            // measuring 3 lines against a limit of 2 give a ratio of 1.5 and a guess of 66, which
            // is clamped to 1–99.
            var testLength = (int) Math.Floor(originalLength / ratio);
            testLength = Math.Max(Math.Min(testLength, originalLength - 1), correctLength + 1);
            // Takes the UTF-16 length of the prefix of testLength elements, so the cut does not
            // split an element.
            var testTextLength = fixedHelper.SubstringByTextElements(0, testLength).Length;
            var testText = originalText[..testTextLength];
            
            measuredValue = measure(testText, measuredValue);
            if (isFit(measuredValue))
            {
                correctLength = testLength;
                correctText = testText;
                isExceeded = false;
            }
            else
            {
                originalLength = testLength;
                isExceeded = true;
            }
            
            // Moves one element at a time from the guess: upward after a fit, downward after an
            // overflow. It stops when the upper and lower bounds are adjacent, which leaves
            // correctText as the longest fitting prefix.
            while ((originalLength - correctLength) > 1)
            {
                var currentTestLength = isExceeded ? originalLength - 1 : correctLength + 1;
                var currentTestTextLength = fixedHelper.SubstringByTextElements(0, currentTestLength).Length;
                var currentTestText = originalText[..currentTestTextLength];
                    
                measuredValue = measure(currentTestText, measuredValue);
                if (isFit(measuredValue))
                {
                    correctLength = currentTestLength;
                    correctText = currentTestText;
                    isExceeded = false;
                }
                else
                {
                    originalLength = currentTestLength;
                    isExceeded = true;
                }
            }

            return correctText;
        }

        private static StaticLayout.Builder ObtainLayoutBuilder(string text, TextPaint paint, int width)
        {
            var builder = StaticLayout.Builder.Obtain(text, 0, text.Length, paint, width);
            // SetUseLineSpacingFromFallbacks is only called on API level 28 or later, where that
            // builder method exists.
            if ((int) Build.VERSION.SdkInt >= 28)
            {
                builder.SetUseLineSpacingFromFallbacks(true);
            }

            return builder;
        }
    }
}
