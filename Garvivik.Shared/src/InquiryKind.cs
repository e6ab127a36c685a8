/*
 * Inquiry codes are grouped by hundreds: 1 to 3, then 101 and 102, the legacy web kinds 201 to
 * 206, and 301; zero matches no kind.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum InquiryKind
    {
        // 独自の項目
        InitializationError = 1,
        SynchronizationError = 2,
        ManualSynchronizationError = 3,

        iOSV3ToV4MigrationError = 101,
        AndroidV1ToV4MigrationError = 102,

        LegacyWebFeedback = 201,
        LegacyWebIssue = 202,
        LegacyWebQuestion = 203,
        LegacyWebAdvertisement = 204,
        LegacyWebInterview = 205,
        LegacyWebOther = 206,

        RequestDataDeletion = 301,
    }
}
