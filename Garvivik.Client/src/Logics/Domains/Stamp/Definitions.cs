/*
 * Stamp-set ordering data and state enums; purchase time uses the server clock type and download
 * time the client clock type, so the two cannot be mixed.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Mio;

namespace Garvivik.Client.Logics.Domains.Stamp
{
    public interface IOrderableStampSet
    {
        int Position { get; }
        JstServerDateTime PurchaseDateTime { get; }
        JstClientDateTime DownloadDateTime { get; }
    }

    public enum StampManagerState
    {
        Initial,
        Loading,
        Loaded,
        Offline,
    }

    public enum StampState
    {
        InUse,
        Hidden,
    }
}
