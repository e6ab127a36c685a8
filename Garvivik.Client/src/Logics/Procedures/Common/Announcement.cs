/*
 * Fetches the app's current announcement from the server and turns it into one of three payload
 * objects the caller can act on. GetAsync yields None when no user context is initialized, when
 * the server reports no announcement, when the field a type needs is missing, when the type is not
 * handled, or when any exception is thrown, which is logged instead of rethrown. So callers get a
 * payload rather than an exception or null, and only need to check which of None, ShowAlert or
 * OpenInAppWeb came back.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Requests;

namespace Garvivik.Client.Logics.Procedures.Common
{
    public partial class Announcement
    {
        public static async Task<IPayload> GetAsync()
        {
            try
            {
                // The API client is built from UserContext, so without an initialized context the
                // request is skipped and nothing is logged.
                if (!GarvivikApplication.Current.HasUserContextInitialized)
                {
                    return None.Instance;
                }

                // A new API client is created for each call, bound to the current user context.
                var response = await new GarvivikApiClient(GarvivikApplication.Current.UserContext).Application.GetAnnouncementAsync(new GetAnnouncementRequest());

                switch (response.Type)
                {
                    case ApplicationAnnouncementType.None:
                        return None.Instance;

                    case ApplicationAnnouncementType.ShowAlert:
                        // The type says alert but the alert body is missing, so it is logged and
                        // reported as None rather than building a ShowAlert from a null reference.
                        if (response.Alert == null)
                        {
                            Logger.Warn($"response.Type is {ApplicationAnnouncementType.ShowAlert} but response.Alert is null");
                            return None.Instance;
                        }
                        // Button texts and hrefs are passed through as received, with no check for
                        // null or empty values.
                        return new ShowAlert(
                            response.Alert.Title,
                            response.Alert.Body,
                            response.Alert.PositiveButtonText,
                            response.Alert.PositiveButtonHref,
                            response.Alert.NegativeButtonText,
                            response.Alert.NegativeButtonHref
                        );

                    case ApplicationAnnouncementType.OpenInAppWeb:
                        // The same guard as for alerts: without a page URI there is nothing to
                        // open, so the result is None.
                        if (response.WebPageUri == null)
                        {
                            Logger.Warn($"response.Type is {ApplicationAnnouncementType.OpenInAppWeb} but response.WebPageUri is null");
                            return None.Instance;
                        }
                        return new OpenInAppWeb(response.WebPageUri);

                    // Any enum value not matched above, such as a numeric value with no name on
                    // the client, is logged and treated as None.
                    default:
                        Logger.Warn($"Unknown response.{nameof(response.Type)}: {response.Type}");
                        return None.Instance;
                }
            }
            catch (Exception e)
            {
                // Network, server and deserialization failures all end here, so a failed fetch
                // looks the same to the caller as no announcement.
                Logger.Error(e);
                return None.Instance;
            }
        }

        /// <summary>
        /// A singleton with a private constructor: callers can compare against Instance by
        /// reference.
        /// </summary>
        /// <summary>
        /// What the announcement asks the app to do: <see cref="None"/>, <see cref="ShowAlert"/>
        /// or <see cref="OpenInAppWeb"/>.
        /// </summary>
        public interface IPayload
        {
        }

        public class None : IPayload
        {
            /// <summary>
            /// The private constructor keeps Instance as the only None, so a reference check
            /// against it is enough.
            /// </summary>
            private None() { }
            public static None Instance { get; } = new None();
        }

        /// <summary>
        /// Immutable alert data: all six values are fixed by the constructor.
        /// </summary>
        public class ShowAlert : IPayload
        {
            public string Title { get; }
            public string Body { get; }
            public string PositiveButtonText { get; }
            public string PositiveButtonHref { get; }
            public string NegativeButtonText { get; }
            public string NegativeButtonHref { get; }

            public ShowAlert(string title, string body, string positiveButtonText, string positiveButtonHref, string negativeButtonText, string negativeButtonHref) : base()
            {
                Title = title;
                Body = body;
                PositiveButtonText = positiveButtonText;
                PositiveButtonHref = positiveButtonHref;
                NegativeButtonText = negativeButtonText;
                NegativeButtonHref = negativeButtonHref;
            }
        }

        public class OpenInAppWeb : IPayload
        {
            public string Href { get; }

            /// <summary>
            /// The href is the WebPageUri from the response, stored unchanged.
            /// </summary>
            public OpenInAppWeb(string href)
            {
                Href = href;
            }
        }
    }
}
