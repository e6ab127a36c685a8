/*
 * Carries one problem report: a category, optional user and client ids, the client time it
 * occurred, device and build strings, an app state string, free content and exception text.
 */
namespace Garvivik.Shared.Requests
{
    public class ReportProblemRequest
    {
        public ProblemReportCategory Category { get; set; }

        /// <summary>
        /// Typed ids, unlike the raw numbers in ErrorReport; both may be null.
        /// </summary>
        public UserId? UserId { get; set; }
        public UserClientId? UserClientId { get; set; }
        public JstClientDateTime OccurredAt { get; set; }

        public string DeviceModelName { get; set; }
        public string DeviceName { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
        public string BuildVersion { get; set; }

        /// <summary>
        /// App内部状態文字列
        /// </summary>
        public string DeviceStatus { get; set; }

        /// <summary>
        /// UserAgentなど 
        /// </summary>
        public string Content { get; set; }
        public string ExceptionInfo { get; set; }
    }
}
