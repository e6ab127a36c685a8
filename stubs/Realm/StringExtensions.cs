// Stand-in for Realms.StringExtensions of the Realm .NET library (not served here): the string
// test the search repositories use inside query lambdas.
using System;

namespace Realms
{
    public static class StringExtensions
    {
        /// <summary>True when value occurs in str under the given comparison; a null str never matches.</summary>
        public static bool Contains(string str, string value, StringComparison comparisonType)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            return str != null && str.IndexOf(value, comparisonType) >= 0;
        }
    }
}
