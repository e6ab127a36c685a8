/*
 * Exception type that carries only a caller-supplied message.
 */
using System;

namespace Garvivik.Client.Droid.Infrastructures
{
    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException(string message) : base(message)
        {
        }
    }
}
