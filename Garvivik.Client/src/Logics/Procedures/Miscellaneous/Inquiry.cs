/*
 * Sends a support inquiry with device details, app version and optional user identifiers. The
 * instance overload supplies the current user context and the stored inquiry id. The static
 * overload also accepts a null context and then uses a client built without one. Kinds that
 * require a data archive are sent as multipart form data with the archive attached; other kinds
 * send the request alone. On success, the server's reply message is passed back to the caller.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Serialization;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class Inquiry : ProcedureBase
    {
        public string GetEmailAddress()
        {
            // Returns an empty string rather than null when the context has no address, so callers
            // can bind it straight to a field.
            return GarvivikApplication.Current.UserContext.EmailAddress ?? "";
        }

        public Task<LogicResult> SendAsync(string emailAddress, InquiryKind inquiryKind)
        {
            return SendAsync(
                emailAddress,
                inquiryKind,
                GarvivikApplication.Current.UserContext,
                GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.InquiryId));
        }

        /// <summary>
        /// Static so it can run without a procedure instance. A null userContext leaves UserId and
        /// UserClientId null in the request.
        /// </summary>
        public static async Task<LogicResult> SendAsync(
            string emailAddress,
            InquiryKind kind,
            IUserContext userContext,
            string inquiryId)
        {
            try
            {
                var device = GarvivikApplication.Current.GetDeviceInfo();
                var request = new InquireRequest()
                {
                    Kind = kind,
                    EmailAddress = emailAddress,
                    UserId = userContext?.UserId,
                    UserClientId = userContext?.UserClientId,
                    InquiryId = inquiryId,
                    DeviceType = device.DeviceType,
                    DeviceAttribute = device.DeviceAttribute,
                    DeviceName = device.DeviceName,
                    OS = device.OS,
                    OSVersion = device.OSVersion,
                    AppVersion = GarvivikApplication.Current.Version.VersionString
                };
                // The cast on null picks the constructor overload that takes a profiler session,
                // giving a client with no user context.
                var api = userContext != null
                    ? new GarvivikApiClient(userContext, null).Application
                    : new GarvivikApiClient((IProfilerSession)null).Application;

                Shared.Responses.InquireResponse response;
                // For archive kinds, the serialized request goes in the "request" part as UTF-8
                // text, and the archive bytes go in the "archive" part with the file name
                // data.zip.
                if (kind.RequireDataArchive())
                {
                    var archive = await GarvivikApplication.Current.CreateApplicationDataArchiveForReportAsync();
                    var content = new MultipartFormDataContent()
                    {
                        { new StringContent(Serializer.Serialize(request), Encoding.UTF8), "request" },
                        { new ByteArrayContent(archive), "archive", "data.zip" }
                    };
                    response = await api.InquireWithArchiveAsync(content);
                }
                else
                {
                    response = await api.InquireAsync(request);
                }

                // Reaching this line means the request did not throw; the server's reply text goes
                // to the caller on the success result.
                return LogicResult.Success().WithMessage(response.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return LogicResult.FromException(ex);
            }
        }
    }
}
