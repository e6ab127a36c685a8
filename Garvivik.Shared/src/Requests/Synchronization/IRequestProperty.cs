/*
 * An internal view telling whether a value is present and giving that value as object.
 */
#nullable enable

namespace Garvivik.Shared.Requests.Synchronization
{
    interface IRequestProperty
    {
        bool HasValue { get; }

        object? Value { get; }
    }
}
