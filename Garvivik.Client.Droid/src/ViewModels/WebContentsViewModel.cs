/*
 * Holds one description of a page for the in-app browser and saves that same object as the
 * screen's restorable state. InitializeAsync hands the contents to the base class's PrepareAsync,
 * PrepareCoreAsync stores them in _content, and GetSerializableData returns them when state is
 * saved. Each content type supplies a title, a URL and three screen flags. Some types store their
 * title or URL in keyed members. Others work them out from string resources, a bundled asset, a
 * server call or an app reinitialization.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// Restorable view model for the in-app browser; the saved state is the content object itself,
    /// serialized through the union below.
    /// </summary>
    public class WebContentsViewModel : MessagePackViewModelBase<WebContentsViewModel.IWebContents>
    {
        /// <summary>
        /// Null until PrepareCoreAsync runs. Content and GetSerializableData both read this single
        /// reference.
        /// </summary>
        private IWebContents _content;
        public IWebContents Content => _content;

        public WebContentsViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        protected override IWebContents GetSerializableData()
        {
            // Saving before PrepareAsync has run raises an error instead of storing null.
            return _content ?? throw GetSaveStateBeforePreparedException();
        }

        /// <summary>
        /// The object passed here is the same one later returned by GetSerializableData, so the
        /// caller chooses both what is shown and what is saved.
        /// </summary>
        public Task InitializeAsync(IWebContents webContents)
        {
            return PrepareAsync(webContents);
        }

        protected override Task PrepareCoreAsync(IWebContents data)
        {
            // Stored without checks, so a null here makes a later save throw.
            _content = data;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Union keys are the wire tags of saved state; changing or reusing one breaks restoring
        /// state saved under the old key.
        /// </summary>
        [Union(0, typeof(GenericWebViewContents))]
        [Union(1, typeof(HowToUseContents))]
        [Union(2, typeof(InformationContents))]
        [Union(3, typeof(FaqContents))]
        [Union(4, typeof(FaqPastEventsContents))]
        [Union(5, typeof(FaqPlanExpiryContents))]
        [Union(6, typeof(UpdateInfoContents))]
        [Union(7, typeof(ShopBannerContents))]
        [Union(8, typeof(InquiryContents))]
        [Union(9, typeof(PlanCancelSurveyContents))]
        [Union(10, typeof(SmartPassLoginContents))]
        [Union(11, typeof(SmartPassAppealContents))]
        public interface IWebContents
        {
            bool IsAdHidden { get; }

            bool CanCloseManually { get; }

            bool IsBackToHome { get; }

            /// <summary>
            /// Implementations return an empty string rather than null when there is no title, as
            /// the URL-only constructor and the smart pass types do.
            /// </summary>
            [NotNull]
            public string GetModalTitle();

            /// <summary>
            /// Implementations may return null: predefined contents return null on failure or for
            /// an unknown type, and keyed types return whatever was stored.
            /// </summary>
            public string GetRequestUrl();
        }

        /// <summary>
        /// Defaults for all contents: ads shown, closable by hand, no return to home. These flags
        /// are not serialized because each subclass fixes them in code.
        /// </summary>
        public abstract class WebContents : IWebContents
        {
            public abstract string GetModalTitle();

            public abstract string GetRequestUrl();

            [IgnoreMember]
            public virtual bool IsAdHidden => false;

            [IgnoreMember]
            public virtual bool CanCloseManually => true;

            [IgnoreMember]
            public virtual bool IsBackToHome => false;
        }

        /// <summary>
        /// Both the title and the URL are saved under keys 1 and 2, so a restored screen shows
        /// exactly what was first opened.
        /// </summary>
        [MessagePackObject]
        public class GenericWebViewContents : WebContents
        {
            [Key(1)]
            public string ModalTitle { [UsedImplicitly] get; [UsedImplicitly] set; }

            [Key(2)]
            public string RequestUrl { [UsedImplicitly] get; [UsedImplicitly] set; }

            /// <summary>
            /// Used by MessagePack deserialization, which then fills the keyed properties.
            /// </summary>
            [UsedImplicitly]
            public GenericWebViewContents()
            {
            }

            /// <summary>
            /// Copies the title and URL from a server directive unchanged.
            /// </summary>
            public GenericWebViewContents(GenericWebViewServerDirective directive)
            {
                ModalTitle = directive.Title;
                RequestUrl = directive.Url;
            }

            /// <summary>
            /// Uses an empty title to keep to the non-null title contract of IWebContents.
            /// </summary>
            public GenericWebViewContents(string requestUrl)
            {
                ModalTitle = "";
                RequestUrl = requestUrl;
            }

            public override string GetModalTitle() => ModalTitle;

            public override string GetRequestUrl() => RequestUrl;
        }

        /// <summary>
        /// Has no keyed members, so only the union tag is saved. The URL is looked up again on
        /// every GetRequestUrl call, which also reruns reinitialization each time.
        /// </summary>
        [MessagePackObject]
        public abstract class PredefinedWebContents : WebContents
        {
            /// <summary>
            /// Fixed per subclass. It selects which predefined URI GetContentUriOrNull returns.
            /// </summary>
            [IgnoreMember]
            protected abstract PredefinedContentType ContentType { get; }

            public override string GetRequestUrl()
            {
                // Blocks the calling thread until reinitialization finishes, because the
                // predefined content lookup below runs after it.
                var r = PlatformGarvivikApplication.Current.ReinitializeAsync(true).GetAwaiter().GetResult();
                // On failure the app is shut down and null is returned, so callers must handle a
                // null URL.
                if (r == false)
                {
                    Logger.Error("Activity の生成時に ReinitializeAsync に失敗したためアプリを強制終了します。");
                    GarvivikApplication.Current.Shutdown();
                    return null;
                }

                // Null when no URI is known for the content type.
                return new PredefinedContent().GetContentUriOrNull(ContentType);
            }
        }

        /// <summary>
        /// Each predefined subclass pairs one content type with one title string resource. The
        /// title is read from the application context each time it is asked for.
        /// </summary>
        [MessagePackObject]
        public class HowToUseContents : PredefinedWebContents
        {
            [IgnoreMember]
            protected override PredefinedContentType ContentType => PredefinedContentType.HowToUse;
            public override string GetModalTitle() => Application.Context.GetString(Resource.String.help_how_to_use_static);
        }

        [MessagePackObject]
        public class InformationContents : PredefinedWebContents
        {
            [IgnoreMember]
            protected override PredefinedContentType ContentType => PredefinedContentType.Information;

            public override string GetModalTitle() => Application.Context.GetString(Resource.String.help_information_static);
        }

        [MessagePackObject]
        public class FaqContents : PredefinedWebContents
        {
            [IgnoreMember]
            protected override PredefinedContentType ContentType => PredefinedContentType.Faq;

            public override string GetModalTitle() => Application.Context.GetString(Resource.String.help_faq_static);
        }

        [MessagePackObject]
        public class FaqPastEventsContents : PredefinedWebContents
        {
            [IgnoreMember]
            protected override PredefinedContentType ContentType => PredefinedContentType.FaqPastEvents;

            public override string GetModalTitle() => Application.Context.GetString(Resource.String.help_faq_past_events_static);
        }

        [MessagePackObject]
        public class FaqPlanExpiryContents : PredefinedWebContents
        {
            [IgnoreMember]
            protected override PredefinedContentType ContentType => PredefinedContentType.FaqPlanExpiry;

            public override string GetModalTitle() => Application.Context.GetString(Resource.String.help_faq_plan_expiry_static);
        }

        /// <summary>
        /// Uses ad-free display, and no URL lookup is needed because the page is a fixed asset
        /// path. Nothing beyond the union tag is saved.
        /// </summary>
        [MessagePackObject]
        public class UpdateInfoContents : WebContents
        {
            [IgnoreMember]
            public override bool IsAdHidden => true;

            public override string GetModalTitle() => Application.Context.GetString(Resource.String.help_update_info_static);

            /// <summary>
            /// Bundled asset page, so it needs no network or app reinitialization.
            /// </summary>
            public override string GetRequestUrl() => "file:///android_asset/UpdateInfo/index.html";
        }

        /// <summary>
        /// Same shape and keys as GenericWebViewContents but a separate union tag, so restored
        /// state keeps its own type and flags.
        /// </summary>
        [MessagePackObject]
        public class ShopBannerContents : WebContents
        {
            [Key(1)]
            public string ModalTitle { [UsedImplicitly] get; [UsedImplicitly] set; }

            [Key(2)]
            public string RequestUrl { [UsedImplicitly] get; [UsedImplicitly] set; }

            [UsedImplicitly]
            public ShopBannerContents()
            {
            }

            public ShopBannerContents(string modalTitle, string requestUrl)
            {
                ModalTitle = modalTitle;
                RequestUrl = requestUrl;
            }

            public override string GetModalTitle() => ModalTitle;

            public override string GetRequestUrl() => RequestUrl;
        }

        [MessagePackObject]
        public class InquiryContents : PredefinedWebContents
        {
            /// <summary>
            /// Uses the plan-expiry content type, so it opens the same page as
            /// FaqPlanExpiryContents under a different title.
            /// </summary>
            [IgnoreMember]
            protected override PredefinedContentType ContentType => PredefinedContentType.FaqPlanExpiry;

            public override string GetModalTitle() => Application.Context.GetString(Resource.String.help_inquiry_static);
        }

        /// <summary>
        /// The only contents that return to home when the page is left. Only the URL is saved, and
        /// the title comes from a string resource.
        /// </summary>
        [MessagePackObject]
        public class PlanCancelSurveyContents : WebContents
        {
            [IgnoreMember]
            public override bool IsAdHidden => true;

            /// <summary>
            /// Overrides with the same value as the default, so manual closing stays allowed.
            /// </summary>
            [IgnoreMember]
            public override bool CanCloseManually => true;

            [IgnoreMember]
            public override bool IsBackToHome => true;

            [Key(1)]
            public string RequestUrl { [UsedImplicitly] get; [UsedImplicitly] set; }

            [UsedImplicitly]
            public PlanCancelSurveyContents()
            {
            }

            /// <summary>
            /// The URL is kept as given; a null URL is not rejected and would come back from
            /// GetRequestUrl.
            /// </summary>
            public PlanCancelSurveyContents(string url)
            {
                RequestUrl = url;
            }

            public override string GetModalTitle() => Application.Context.GetString(Resource.String.plan_cancel_flow_cancel_survey_title);

            public override string GetRequestUrl() => RequestUrl;
        }

        /// <summary>
        /// Built only through CreateAsync in normal use, since its URL depends on a server response
        /// joined to the API endpoint.
        /// </summary>
        [MessagePackObject]
        public class SmartPassLoginContents : WebContents
        {
            [IgnoreMember]
            public override bool IsAdHidden => true;

            [IgnoreMember]
            public override bool CanCloseManually => true;

            [IgnoreMember]
            public override bool IsBackToHome => false;

            /// <summary>
            /// Key 0, unlike the other contents, which start their keys at 1; keys must stay fixed
            /// for saved state to restore.
            /// </summary>
            [Key(0)]
            public string RequestUrl { [UsedImplicitly] get; [UsedImplicitly] set; }

            [UsedImplicitly]
            public SmartPassLoginContents()
            {
            }

            /// <summary>
            /// Returns null on any failure, including an empty URL from the server, so callers must
            /// check before opening.
            /// </summary>
            public static async Task<SmartPassLoginContents> CreateAsync()
            {
                try
                {
                    var request = new GetSmartPassLoginUrlRequest();
                    var result = await new GarvivikApiClient(GarvivikApplication.Current.UserContext).SmartPass.GetSmartPassLoginUrlAsync(request);
                    // One leading slash is dropped before appending, so an endpoint ending in
                    // "api/" with a Url of "/login" gives "api/login", not "api//login". An empty
                    // Url makes the index access throw, and the catch turns that into null.
                    return new SmartPassLoginContents
                    {
                        RequestUrl = GarvivikApplication.Current.ApiEndpoint + (result.Url[0] == '/' ? result.Url.Substring(1) : result.Url)
                    };
                }
                catch (Exception e)
                {
                    // The exception is logged and not rethrown, so callers only see the null
                    // result.
                    Logger.Error(e, "スマパスログインページのURL取得に失敗しました");
                    return null;
                }
            }

            /// <summary>
            /// No title, so the screen shows an empty heading for the login page.
            /// </summary>
            public override string GetModalTitle() => string.Empty;

            public override string GetRequestUrl() => RequestUrl;
        }

        /// <summary>
        /// Its URL is a resource constant, so nothing but the union tag is saved. IsBackToHome
        /// keeps the default false.
        /// </summary>
        [MessagePackObject]
        public class SmartPassAppealContents : WebContents
        {
            [IgnoreMember]
            public override bool IsAdHidden => true;

            [IgnoreMember]
            public override bool CanCloseManually => true;

            [UsedImplicitly]
            public SmartPassAppealContents()
            {
            }

            /// <summary>
            /// Read on every call, not saved, so a restored screen picks up the current resource
            /// value.
            /// </summary>
            public override string GetRequestUrl() => GarvivikResources.SmartPassApeal;

            public override string GetModalTitle() => string.Empty;
        }
    }
}
