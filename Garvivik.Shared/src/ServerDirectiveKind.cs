/*
 * Thirteen directive codes numbered 1 to 13 without gaps; zero matches no directive, so an unset
 * kind is undefined and new kinds would take 14 onward.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum ServerDirectiveKind
    {
        CheckPassword = 1,
        ForceLogout = 2,
        RenewClient = 3,
        ForceSynchronizeAll = 4,
        RequestChangeEmailAddress = 5,
        GenericNotification = 6,
        GenericAlert = 7,
        GenericWebView = 8,
        UploadLogs = 9,
        UploadData = 10,
        RequestChangePassword = 11,
        ForceOutboundSynchronizeAll = 12,
        OnetimeOutboundSyncOptions = 13,
    }
}
