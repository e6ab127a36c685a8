using System;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// Scope function for the response receptors: runs the action on the receiver (to fill the
    /// merged data inside one expression) and returns the receiver itself.
    /// </summary>
    internal static class ObjectExtensions
    {
        public static T ActLet<T>(this T self, Action<T> action)
        {
            action(self);
            return self;
        }
    }
}
