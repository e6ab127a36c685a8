/*
 * Exception type carrying a message and, optionally, an inner exception; it adds nothing beyond
 * the two base constructors.
 */
using System;

namespace Garvivik.Client.Infrastructures
{
    public class ClientCommerceException : Exception
    {
        public ClientCommerceException(string message)
            : base(message)
        {

        }

        public ClientCommerceException(string message, Exception innerException)
           : base(message, innerException)
        {

        }
    }
}
