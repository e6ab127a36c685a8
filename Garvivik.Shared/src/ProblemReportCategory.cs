/*
 * Fifteen report categories numbered 1 to 15 with no gaps; appending new ones at 16 keeps existing
 * codes stable, and zero matches no category.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum ProblemReportCategory
    {
        CreateNewUser = 1,
        Login = 2,
        AttachmentFileOperator = 3,
        LoginFromAndroidBackup = 4,
        ShowAdvertisement = 5,
        AndroidExternalCalendar = 6,
        MasterData = 7,
        UserInitialization = 8,
        ItemNotFound = 9,
        ThemePackage = 10,
        RestorePurchases = 11,
        SmartPass = 12,
        Metrics = 13,
        DatabaseInitialization = 14,
        ValidationError = 15,
    }
}
