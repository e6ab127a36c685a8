using System;
using Garvivik.Shared;

namespace Garvivik.Client
{
    /// <summary>
    /// One instant, read in the forms the app uses.
    /// </summary>
    public interface IClock
    {
        DateTime DateTime { get; }

        JstClientDateTime ClientDateTime { get; }

        UserDateTime UserDateTime { get; }

        UserDate UserDate { get; }

        UserTime UserTime { get; }

        DateTimeOffset DateTimeOffset { get; }
    }
}
