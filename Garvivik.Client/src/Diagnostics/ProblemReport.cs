using System;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Requests;

namespace Garvivik.Client.Diagnostics
{
    /// <summary>
    /// Reports a problem that the app survived to the server. Sending runs in the background and
    /// never throws into the caller; a failed send is only logged.
    /// </summary>
    public static class ProblemReport
    {
        private static Func<string> _deviceStatusGenerator;

        /// <summary>
        /// The text generator returns is sent with each report as its device status.
        /// </summary>
        public static void SetDeviceStatusGenerator(Func<string> generator) => _deviceStatusGenerator = generator;

        /// <summary>
        /// An explicit userId or userClientId wins; otherwise the user context's ids are used once
        /// it is initialized.
        /// </summary>
        public static void Send(ProblemReportCategory category, string content, UserId? userId = null, UserClientId? userClientId = null, Exception e = null)
        {
            try
            {
                var app = GarvivikApplication.Current;
                var deviceInfo = app.GetDeviceInfo();
                var request = new ReportProblemRequest
                {
                    Category = category,
                    UserId = userId ?? (app.HasUserContextInitialized ? app.UserContext.UserId : (UserId?)null),
                    UserClientId = userClientId ?? (app.HasUserContextInitialized ? app.UserContext.UserClientId : (UserClientId?)null),
                    OccurredAt = app.Clock.RealNow().ClientDateTime,
                    DeviceModelName = DeviceName.UnsafeGetModelName(deviceInfo.DeviceName) ?? "",
                    DeviceName = DeviceName.UnsafeGetPersonalName(deviceInfo.DeviceName) ?? "",
                    OS = deviceInfo.OS,
                    OSVersion = deviceInfo.OSVersion,
                    DeviceStatus = _deviceStatusGenerator?.Invoke(),
                    Content = content,
                    ExceptionInfo = e == null ? null : Logger.StringifyException(null, e),
                };
                Logger.Warn($"ProblemReport({category}): {content}");
                Task.Run(async () =>
                {
                    try
                    {
                        await new GarvivikApiClient().Application.ReportProblemAsync(request).ConfigureAwait(false);
                    }
                    catch (Exception sendError)
                    {
                        Logger.Warn(Logger.StringifyException("ProblemReport の送信に失敗しました。", sendError));
                    }
                });
            }
            catch (Exception buildError)
            {
                Logger.Warn(Logger.StringifyException("ProblemReport の作成に失敗しました。", buildError));
            }
        }
    }
}
