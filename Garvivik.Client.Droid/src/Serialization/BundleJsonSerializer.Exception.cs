/*
 * BundleJsonSerializer nests this private exception, which wraps an inner exception under its own
 * message. Only code inside BundleJsonSerializer can name its type.
 */
using System;

namespace Garvivik.Client.Droid.Serialization
{
    public static partial class BundleJsonSerializer
    {
        private class BundleJsonSerializerException : Exception
        {
            public BundleJsonSerializerException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
    }
}
