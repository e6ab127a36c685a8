/*
 * Wraps one string in a StringInfo and slices it by text elements, so a cut never splits an
 * element such as a surrogate pair. The wrapper is built once and then reused for repeated prefix
 * cuts of the same text.
 */
using System;
using System.Globalization;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public class FixedMultibyteStringHelper
    {
        private readonly StringInfo _stringInfo;

        public FixedMultibyteStringHelper(string input)
        {
            _stringInfo = new StringInfo(input);
        }

        public int LengthInTextElements => _stringInfo.LengthInTextElements;

        public string SubstringByTextElements(int startElement, int maximumLength)
        {
            var substringLength = _stringInfo.LengthInTextElements - startElement;
            // A start at or past the end gives an empty string instead of an out-of-range
            // exception.
            if (substringLength >= 1)
            {
                return _stringInfo.SubstringByTextElements(startElement, Math.Min(substringLength, maximumLength));
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
