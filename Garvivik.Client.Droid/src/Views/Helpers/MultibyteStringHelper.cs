/*
 * Implements IMultibyteStringHelper with a fresh StringInfo for each call. It counts text elements
 * and cuts substrings of at most a given number of elements, checking for null and empty input
 * first.
 */
using System;
using System.Globalization;
using Garvivik.Client.Logics;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public class MultibyteStringHelper : IMultibyteStringHelper
    {
        public int LengthInTextElements(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return 0;
            }
            var stringInfo = new StringInfo(input);
            return stringInfo.LengthInTextElements;
        }

        public string SubstringByTextElements(string input, int startElement, int maximumLength)
        {
            // Null or empty input is returned as given, while LengthInTextElements maps both to
            // zero.
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            var stringInfo = new StringInfo(input);
            var substringLength = stringInfo.LengthInTextElements - startElement;
            // Example: with 5 elements, start 3 and maximum 10 give 2 elements, and start 5 gives
            // an empty string.
            if (substringLength >= 1)
            {
                return stringInfo.SubstringByTextElements(startElement, Math.Min(substringLength, maximumLength));
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
