/*
 * Decides whether to show an app update prompt. GetOrNullAsync downloads a list of payloads from
 * the platform's endpoint and takes the first whose version range contains the running app
 * version. It returns that payload only if the payload's repeat interval has passed since the
 * prompt was last raised, and then records the new raise time. The platform settings supply the
 * endpoint, the range check and the storage of the last raise time. PlatformSettingsBase keeps
 * that time in preferences storage.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Serialization;

namespace Garvivik.Client.Logics.Procedures.Common
{
    public class VersionControl
    {
        public bool IsForceUpdate { get; }
        public string Title { get; }
        public string Message { get; }
        public string UrlToOpen { get; }

        VersionControl(bool isForceUpdate, string title, string message, string urlToOpen)
        {
            IsForceUpdate = isForceUpdate;
            Title = title;
            Message = message;
            UrlToOpen = urlToOpen;
        }

        public static async Task<VersionControl> GetOrNullAsync(IPlatformSettings settings)
        {
            try
            {
                var body = await new GarvivikHttpClient().GetStringAsync(settings.Endpoint);
                var payloads = Serializer.Deserialize<VersionControlPayload[]>(body);
                var currentVersion = GarvivikApplication.Current.Version;
                // The first matching entry wins, so the order of the downloaded array decides
                // which prompt applies when ranges overlap.
                var matchedPayload = System.Linq.Enumerable.FirstOrDefault(payloads, x => settings.IsInRange(currentVersion, x));
                if (matchedPayload != null)
                {
                    var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                    // Example: last raised at 10:00 with RepopIntervalMinutes 60 gives null at
                    // 10:59 and a prompt at 11:00. An interval of 0 allows a prompt on every call.
                    if (settings.GetLastRaisedAt().Add(TimeSpan.FromMinutes(matchedPayload.RepopIntervalMinutes)) <= now)
                    {
                        // The time is saved before returning, so calls within the interval return
                        // null even if the caller never shows the prompt.
                        settings.SetLastRaisedAt(now);
                        return new VersionControl(matchedPayload.ShouldForceUpdate, matchedPayload.Title, matchedPayload.Message, matchedPayload.Url);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            // Reached when nothing matched, when the interval has not passed, or after a logged
            // error.
            return null;
        }

        public interface IPlatformSettings
        {
            string Endpoint { get; }
            bool IsInRange(AppVersion current, VersionControlPayload payload);
            JstClientDateTime GetLastRaisedAt();
            void SetLastRaisedAt(JstClientDateTime datetime);
        }

        public abstract class PlatformSettingsBase : IPlatformSettings
        {
            public abstract string Endpoint { get; }

            /// <summary>
            /// The explicit interface method only extracts the bounds, so subclasses override the
            /// string-based overload instead.
            /// </summary>
            bool IPlatformSettings.IsInRange(AppVersion current, VersionControlPayload payload)
            {
                return IsInRange(current, payload.MinVersion, payload.MaxVersion);
            }
            protected virtual bool IsInRange(AppVersion current, string minVersion, string maxVersion)
            {
                var hasMinVersion = AppVersion.TryParse(current.Platform, minVersion, out var parsedMinVersion);
                var hasMaxVersion = AppVersion.TryParse(current.Platform, maxVersion, out var parsedMaxVersion);

                // A payload with neither bound parseable matches no version, rather than every
                // version.
                if (!hasMinVersion && !hasMaxVersion) return false;

                // Both bounds are inclusive, and a missing bound leaves that side open. For
                // example, min "2.0" with no max matches 2.0 and everything above it.
                return (!hasMinVersion || parsedMinVersion <= current) && (!hasMaxVersion || current <= parsedMaxVersion);
            }

            public virtual JstClientDateTime GetLastRaisedAt()
            {
                var value = GarvivikApplication.Current.PreferencesStorage.GetString(Infrastructures.PreferencesStorage.Key.LastUpdateAlertRaisedAt);
                // A missing or empty stored value gives default(JstClientDateTime).
                return string.IsNullOrEmpty(value) ? default : JstClientDateTime.Deserialize(value);
            }
            public virtual void SetLastRaisedAt(JstClientDateTime datetime)
            {
                GarvivikApplication.Current.PreferencesStorage.Set(Infrastructures.PreferencesStorage.Key.LastUpdateAlertRaisedAt, datetime.Serialize<string>());
            }
        }
    }
}
