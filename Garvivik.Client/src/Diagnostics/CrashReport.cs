/*
 * Saves a fatal exception as a JSON crash file in a Crash folder under the cache directory, then
 * later sends every saved file to the server and deletes them. Collect writes one file per crash.
 * ReportAsync reads all the files and sends them in one request. It returns a CrashReport whose
 * Dispose deletes the files only if sending succeeded. If nothing is saved or any step fails, the
 * returned instance has cleanup off, so the files stay for a later attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Serialization;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Diagnostics
{
    public class CrashReport : IDisposable
    {
        public IReadOnlyCollection<ErrorReport> Reports { get; }

        /// <summary>
        /// True only for an instance built after a successful send; Dispose checks it before
        /// deleting anything.
        /// </summary>
        private readonly bool _canCleanup;
        /// <summary>
        /// Ids from the server response for the sent reports.
        /// </summary>
        private readonly IReadOnlyCollection<long> _reportIds;

        /// <summary>
        /// Holds no reports and has cleanup off, so disposing it leaves the crash files on disk.
        /// </summary>
        private CrashReport()
            : this(Array.Empty<ErrorReport>(), Array.Empty<long>(), false)
        {
        }

        /// <summary>
        /// canCleanup defaults to true, so only the parameterless constructor turns it off.
        /// </summary>
        private CrashReport(
            IReadOnlyCollection<ErrorReport> reports,
            IReadOnlyCollection<long> reportIds,
            bool canCleanup = true)
        {
            this._canCleanup = canCleanup;
            this.Reports = reports;
            _reportIds = reportIds;
        }

        public void Dispose()
        {
            if (!_canCleanup)
            {
                return;
            }

            Clean();
        }

        /// <summary>
        /// A null userId or userClientId falls back to the current user context, or to null if that
        /// context is not initialized yet.
        /// </summary>
        public static void Collect(
            Exception ex,
            UserId? userId = null,
            UserClientId? userClientId = null)
        {
            var app = GarvivikApplication.Current;

            var clock = app.Clock.RealNow();
            var deviceInfo = app.GetDeviceInfo();

            // Logged before the file is built and written, so the exception reaches the log even
            // if saving fails.
            Logger.Fatal(ex);

            var report = new ErrorReport
            {
                UserId = userId == null ?
                    app.HasUserContextInitialized ?
                        (int?)app.UserContext.UserId.UnsafeGetValue() :
                        null :
                    (int?)userId.Value!.UnsafeGetValue(),
                UserClientId = userClientId == null ?
                    app.HasUserContextInitialized ?
                        (long?)app.UserContext.UserClientId.UnsafeGetValue() :
                        null :
                    (long?)userClientId.Value!.UnsafeGetValue(),
                OccurredAt = clock.ClientDateTime,
                DeviceModelName = DeviceName.UnsafeGetModelName(deviceInfo.DeviceName) ?? "",
                DeviceName = DeviceName.UnsafeGetPersonalName(deviceInfo.DeviceName) ?? "",
                OS = deviceInfo.OS,
                OSVersion = deviceInfo.OSVersion,
                AppVersion = "4.1.12",
                BuildVersion = $"#{21072802} ({"be1f3b50bf9457cc1157aaa7480a232ef7e50cc6".SafeSubstring(10)})",
                ErrorContent = Logger.StringifyException(null, ex),
            };

            // EnsureCreated makes the folder on first use, so the write below has a target.
            var basedir = _directory.Value
                .EnsureCreated();
            // The name matches the crash.*.json pattern that GetReports and Clean enumerate, with
            // clock ticks making each crash's file distinct.
            basedir.ChildFile($"crash.{clock.DateTimeOffset.Ticks}.json")
                .AsDestructive()
                .Write(
                    Serializer.Serialize(report)
                );
        }

        public static async Task<CrashReport> ReportAsync()
        {
            try
            {
                var reports = GetReports();
                if (!reports.Any())
                {
                    return new CrashReport();
                }

                // All reports go in a single request, so one failure leaves every file in place.
                var ids = await SendAsync(reports)
                    .ConfigureAwait(false);

                return new CrashReport(reports, ids, canCleanup: true);
            }
            catch (Exception ex) // any
            {
                // Any error, whether reading, deserializing or sending, falls back to an empty,
                // non-cleaning instance.
                Logger.Error(ex);
                return new CrashReport();
            }
        }

        /// <summary>
        /// Returns an empty array when the folder is missing; WhereNotNull drops files that
        /// deserialize to null.
        /// </summary>
        private static ErrorReport[] GetReports()
        {
            if (!_directory.Value.Exists())
            {
                return Array.Empty<ErrorReport>();
            }
            return _directory.Value
                .EnumerateFiles("crash.*.json")
                .Select(x => x.ReadAllText())
                .Select(x => Serializer.Deserialize<ErrorReport>(x))
                .WhereNotNull()
                .ToArray();
        }

        private static async Task<long[]> SendAsync(ErrorReport[] reports)
        {
            if (reports.IsEmpty())
            {
                return Array.Empty<long>();
            }
            // A new API client is created for each send.
            var client = new GarvivikApiClient();
            var res = await client.Application.ReportErrorsAsync(new ReportErrorsRequest
                {
                    ErrorReports = reports.ToArray(),
                })
                .ConfigureAwait(false);
            return res.ErrorReportIds;
        }

        /// <summary>
        /// This is resolved on first use, so GarvivikApplication.Current must be set before any
        /// method here touches the folder.
        /// </summary>
        private static readonly Lazy<DirectoryPath> _directory = new Lazy<DirectoryPath>(
            () => GarvivikApplication.Current.Directories.Cache.ChildDirectory("Crash"));

        /// <summary>
        /// Enumerates the folder again at dispose time, so it deletes every matching file present
        /// then.
        /// </summary>
        private static void Clean()
        {
            if (!_directory.Value.Exists())
            {
                return;
            }
            try
            {
                foreach (var f in _directory.Value.EnumerateFiles("crash.*.json")
                    .Select(x => x.AsDestructive()))
                {
                    f.Delete();
                }
            }
            catch
            {
                // 削除できなかったらどうにもならないので無視する
            }
        }
    }
}
