/*
 * Tells, for an inquiry kind, whether a data archive must go with it.
 */
namespace Garvivik.Shared
{
    public static class InquiryKindExtensions
    {
        public static bool RequireDataArchive(this InquiryKind kind)
        {
            // Only the initialization and manual synchronization error kinds return true; every
            // other kind returns false.
            switch (kind)
            {
                case InquiryKind.InitializationError:
                case InquiryKind.ManualSynchronizationError:
                    return true;
                default:
                    return false;
            }
        }
    }
}
