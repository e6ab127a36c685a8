/*
 * Batches ErrorReport entries, each holding optional user and client ids, a client time, device
 * and build strings, and the error text.
 */
namespace Garvivik.Shared.Requests
{
    public class ErrorReport {
        /// <summary>
        /// These ids are raw long? and int?, not the UserClientId and UserId types that
        /// ReportProblemRequest uses.
        /// </summary>
        public long? UserClientId { get; set; }
        public int? UserId { get; set; }

        public JstClientDateTime OccurredAt { get; set; }

        public string DeviceModelName { get; set; }
        public string DeviceName { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
        public string BuildVersion { get; set; }

        public string ErrorContent { get; set; }
    }

    public class ReportErrorsRequest
    {
        public ErrorReport[] ErrorReports { get; set; }
    }
}
