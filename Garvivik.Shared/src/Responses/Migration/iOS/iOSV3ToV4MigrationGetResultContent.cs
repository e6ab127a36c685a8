/*
 * Data produced by the iOS V3-to-V4 migration: a login and a sync response, announcement and daily
 * reminder settings, a passcode, calendar band size, and attachment file sets not yet uploaded.
 */
using Garvivik.Shared.Responses.Synchronization;
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Migration.iOS
{
    public class iOSV3ToV4MigrationGetResultContent
    {
        public LoginResponse Login { get; set; }
        public SyncResponse Sync { get; set; }
        public bool AnnouncementEnabled { get; set; }
        /// <summary>
        /// Nullable, so the lack of a daily reminder preference is carried as null.
        /// </summary>
        public MarginMinutes? DailyReminderPreference { get; set; }
        public string Passcode { get; set; }
        public CalendarBandSize CalendarBandSize { get; set; }
        public iOSV3ToV4MigrationUnuploadedAttachmentFileSetResponse[] UnuploadedAttachmentFileSets { get; set; }
    }
}
