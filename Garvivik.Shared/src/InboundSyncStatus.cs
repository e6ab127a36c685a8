/*
 * Progress states sit below 128; Succeeded is 128 and error states follow above it.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum InboundSyncStatus
    {
        Opened = 1,
        IdsIssued = 2,
        InProgress = 3,

        Succeeded = 128,

        // 以下エラー
        GenericError = 129,
        InvalidRequest = 130,
    }
}
