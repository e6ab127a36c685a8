/*
 * Wraps the server's HTTP API in one client class, with nested interfaces that each group the
 * calls of one area, such as sync, commerce or migration. Nearly every call is an explicit
 * interface member that posts a request to a fixed relative path through the one shared
 * GarvivikHttpClient, with a timeout chosen by call category, and passes the response to
 * OnRespondedAsync. That hook first runs and publishes any server directives found in the
 * X-Garvivik-Directive header. It then turns a flagged error body into a GarvivikApiException, and
 * last checks the status code. Authentication is read once in the constructor and attached to
 * every later request as a bearer header, while asset downloads skip the hook and return raw
 * bytes.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Requests.Commerce;
using Garvivik.Shared.Requests.Migration.Android;
using Garvivik.Shared.Requests.Synchronization;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Commerce;
using Garvivik.Shared.Responses.Migration;
using Garvivik.Shared.Responses.Migration.Android;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Shared.Serialization;
using Newtonsoft.Json;

namespace Garvivik.Client.Infrastructures
{
    /// <summary>
    /// One instance implements every API area. The properties below expose each area as its own
    /// interface view of this same object, so all of them share one HTTP client and one
    /// authentication state.
    /// </summary>
    public class GarvivikApiClient :
        GarvivikApiClient.IApplication,
        GarvivikApiClient.IAsset,
        GarvivikApiClient.IAttachment,
        GarvivikApiClient.IUser,
        GarvivikApiClient.IUserAuthentication,
        GarvivikApiClient.ISync,
        GarvivikApiClient.ICommerce,
        GarvivikApiClient.ICommerceApple,
        GarvivikApiClient.ICommerceGoogle,
        GarvivikApiClient.IV1ToV4Migration,
        GarvivikApiClient.ISmartPass
    {

        // GARVIVIK_API_ENDPOINT points the client at another server (e.g. stubs/GarvivikApi on 127.0.0.1).
        public static string DefaultApiEndpoint { get; } = Environment.GetEnvironmentVariable("GARVIVIK_API_ENDPOINT") ?? @"https://api-v4.service.example/";

        /// <summary>
        /// Static stream shared by every client instance. Subscribers receive directives from any
        /// response, on the thread that completed the request.
        /// </summary>
        public static IObservable<ServerDirective> ServerDirectiveReceived => _serverDirectiveReceived;

        /// <summary>
        /// The single HTTP client behind every interface view. Its user agent and OnRequest handler
        /// are set once in the constructor and never changed afterwards, and the field is readonly,
        /// so one instance keeps the same authentication for its whole life.
        /// </summary>
        private readonly GarvivikHttpClient _client;

        /// <summary>
        /// Never completed or errored. OnNext runs inside the response handling, so a subscriber
        /// that throws is caught by the per-value handler, and the rest of that value's directives
        /// are skipped.
        /// </summary>
        private static readonly Subject<ServerDirective> _serverDirectiveReceived = new Subject<ServerDirective>();

        /// <summary>
        /// Anonymous client: the provider returns UserAuthentication.None, and the constructor does
        /// not add an Authorization header when ClientToken is null.
        /// </summary>
        public GarvivikApiClient(IProfilerSession profilerSession = null) :
            this(new AnonymousAuthenticationProvider(), profilerSession)
        {
        }

        /// <summary>
        /// Reads the authentication once, at construction. A client built before sign-in stays
        /// anonymous, so a new instance is needed after the token changes.
        /// </summary>
        public GarvivikApiClient(IUserAuthenticationProvider userAuthenticationProvider, IProfilerSession profilerSession = null)
        {
            // This is the only call to the provider. The result is captured by the OnRequest
            // lambda below, so a later change in what the provider would return has no effect on
            // this instance.
            var auth = userAuthenticationProvider.GetUserAuthentication();

            // The endpoint comes from the current application settings, not from
            // DefaultApiEndpoint.
            _client = new GarvivikHttpClient(GarvivikApplication.Current.ApiEndpoint, profilerSession);

            // Without a client token, no Authorization header is sent and the user agent stays
            // unchanged. This is the anonymous path.
            if (auth.ClientToken.HasValue)
            {
                // Appends the client id to the existing user agent so that requests can be
                // attributed to a client on the server side.
                _client.UserAgent = $@"{_client.UserAgent} (UserClientId={UserClientId.UnsafeGetValue(auth.UserClientId)})";
                // The handler runs for every request sent through this client and sets a bearer
                // token taken from the token captured at construction.
                _client.OnRequest += (_, req) => req.Headers.Authorization = new AuthenticationHeaderValue(@"Bearer", PlainAuthenticationToken.UnsafeGetValue(auth.ClientToken));
            }
        }

        /// <summary>
        /// Provider used by the parameterless constructor. It always reports no authentication.
        /// </summary>
        private class AnonymousAuthenticationProvider : IUserAuthenticationProvider
        {
            /// <summary>
            /// Ignores all state and returns the same value on every call, so a client built
            /// through the parameterless constructor never sends a client token.
            /// </summary>
            public UserAuthentication GetUserAuthentication()
            {
                // The namespace is spelled out because, inside this class, the simple name
                // UserAuthentication binds to the property of that name rather than to the type.
                return Garvivik.Client.Infrastructures.UserAuthentication.None;
            }
        }

        /// <summary>
        /// These timeouts are tiers per call category. Where a call passes no timeout, the value is
        /// left to GarvivikHttpClient's own default.
        /// </summary>
        public static readonly TimeSpan AssetTimeout = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Also used for non-purchase calls such as the cancel survey page and migration
        /// preparation.
        /// </summary>
        public static readonly TimeSpan PurchaseTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// 60 seconds for large uploads the user waits on, such as an inquiry with an archive
        /// attached.
        /// </summary>
        private static readonly TimeSpan _blockingLargeDataTimeout = TimeSpan.FromSeconds(60);
        /// <summary>
        /// 180 seconds for large background transfers, such as sync packs, update queries and log
        /// or data uploads.
        /// </summary>
        private static readonly TimeSpan _nonblockingLargeDataTimeout = TimeSpan.FromSeconds(180);
        /// <summary>
        /// 30 seconds for small background calls that nothing waits on directly, such as push token
        /// registration, upload negotiation, alerts, announcements and every sync control call.
        /// </summary>
        private static readonly TimeSpan _nonblockingSmallDataTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// 180 seconds for large transfers a flow cannot proceed without, such as master data and
        /// the migration invoke, result and error-report calls.
        /// </summary>
        private static readonly TimeSpan _requiredLargeDataTimeout = TimeSpan.FromSeconds(180);
        /// <summary>
        /// 30 seconds for small calls a flow depends on, such as login, user creation and migration
        /// polling.
        /// </summary>
        private static readonly TimeSpan _requiredSmallDataTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// 30 seconds for plain inquiries, used both by InquireAsync and by the migration
        /// MakeInquiryAsync. Archive inquiries use the 60-second blocking tier instead.
        /// </summary>
        private static readonly TimeSpan _inquiryTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Runs after every JSON or multipart call. Server directives are applied before the error
        /// check, so a directive is still handled when the same response carries an error. Only
        /// then does the status code decide whether the call throws.
        /// </summary>
        private static async Task OnRespondedAsync<TResponse>(HttpResponseMessage response)
        {
            // TryGetValues returns false when the header is absent, so a response without
            // directives skips straight to the error check. Matching of the header name is
            // case-insensitive in HttpHeaders.
            if (response.Headers.TryGetValues(@"X-Garvivik-Directive", out var values))
            {
                // A header may repeat, and each value may hold several comma-separated directives.
                // For example, "a, ,b" yields the two directives "a" and "b", because blank
                // entries are dropped after trimming.
                foreach (var value in values)
                {
                    // The try covers one header value. A failure in one directive stops the
                    // remaining directives of that value, but other header values are still
                    // processed, and the request itself never fails because of a directive.
                    try
                    {
                        // The raw value is logged before it is split, so the log holds it even
                        // when parsing or handling of one of its directives later fails.
                        Logger.Info(@"Server Directive: " + value);

                        // ToArray builds the whole list before any directive runs. A value made
                        // only of commas and spaces, such as " , ", gives an empty array, and only
                        // the log line above comes out of it.
                        var directives = value
                            .Split(',')
                            .Select(x => x.Trim())
                            .Where(x => !string.IsNullOrEmpty(x))
                            .ToArray();

                        // Directives in one value run in the order they were written. A directive
                        // that appears twice is resolved, handled and published twice, since
                        // nothing here removes duplicates.
                        foreach (var directive in directives)
                        {
                            // Any exception thrown while parsing goes to the per-value catch
                            // below, which drops this directive and every directive after it in
                            // the same header value.
                            var directiveDef = ServerDirectiveDefinition.Parse(directive);

                            // Unrecognised directives are logged and skipped rather than thrown,
                            // so the server can send directives that this client does not know
                            // about.
                            if (directiveDef is UnknownServerDirectiveDefinition unknownDef)
                            {
                                // Only the directive text is logged. The loop then moves on to the
                                // next directive in the same value, so one unknown entry does not
                                // block the known ones around it.
                                Logger.Warn($@"Unknown server directive: '{unknownDef.Directive}'");
                                continue;
                            }

                            // Each directive is resolved and handled before it is published, so
                            // subscribers only see directives that have already taken effect.
                            // Directives run one after another, in header order.
                            var serverDirective = await ServerDirective.ResolveAsync(directiveDef);
                            // Awaited in sequence, so OnRespondedAsync does not finish until every
                            // handler has finished. A slow handler delays the whole response
                            // handling, and with it the error check and the status check that come
                            // after.
                            await serverDirective.HandleAsync();
                            // OnNext calls each subscriber synchronously before the next directive
                            // is handled. If a subscriber throws, the exception reaches the catch
                            // below like any handler failure.
                            _serverDirectiveReceived.OnNext(serverDirective);
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is logged with the whole header value rather than with the
                        // single directive, because a value can hold several directives and the
                        // failing one is not tracked separately.
                        Logger.Warn($@"Error in operation for server directive '{value}': {e}");
                    }
                }
            }

            // A response flagged as an error in this header is turned into a typed
            // GarvivikApiException here, before EnsureSuccessStatusCode runs, so callers get the
            // server's error type and code rather than a bare HttpRequestException. Any header
            // value equal to ErrorResponse triggers this, whatever the status code.
            if (response.Headers.TryGetValues(@"X-Garvivik-Result", out var results) &&
                results.Any(x => x == @"ErrorResponse"))
            {
                // The try covers reading the body, deserializing it and building the exception.
                // The typed exception is the only thing meant to leave this block.
                try
                {
                    // The body is read as a string here, so this step only runs for responses that
                    // carry the ErrorResponse result header.
                    var content = await response.Content.ReadAsStringAsync();
                    // A body that deserializes to null is replaced by an Critical response
                    // with no code, so the caller still receives a typed exception instead of a
                    // null reference.
                    var errorResponse = Serializer.Deserialize<ErrorResponse<TResponse>>(content) ?? new ErrorResponse
                    {
                        ErrorType = ErrorResponseType.Critical,
                        ErrorMessage = @"ErrorResponse が空です。",
                        ErrorCode = null,
                    };
                    // The HttpRequestException carries the status code and reason phrase, for
                    // example "NotFound (Not Found)", so the HTTP-level cause travels with the
                    // typed exception.
                    throw GarvivikApiException.FromResponse(response.RequestMessage.RequestUri, errorResponse,
                        new HttpRequestException($@"{response.StatusCode} ({response.ReasonPhrase})"));
                }
                catch (GarvivikApiException)
                {
                    // Rethrows the typed exception built above unchanged. Without this clause the
                    // bare catch that follows would swallow it. Any other failure, such as a body
                    // that cannot be read or parsed, is discarded, and control falls through to
                    // the status check.
                    throw;
                }
                catch
                {
                }
            }

            // Throws HttpRequestException for any status outside 200–299. For example, a 500
            // response whose error body could not be parsed ends here with a plain
            // HttpRequestException. A 2xx response that got this far returns normally.
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Each area property returns this instance, cast to its interface. No separate objects are
        /// created.
        /// </summary>
        public IApplication Application => this;

        /// <summary>
        /// Like the other area properties, this returns a view of the same object, so reference
        /// equality holds between the view and the client.
        /// </summary>
        public IAsset Asset => this;

        public IAttachment Attachment => this;

        public IUser User => this;

        /// <summary>
        /// The property has the same name as the type UserAuthentication, which is why
        /// AnonymousAuthenticationProvider names that type with its full namespace.
        /// </summary>
        public IUserAuthentication UserAuthentication => this;

        public ISync Sync => this;

        public ICommerce Commerce => this;

        public ICommerceApple CommerceApple => this;

        public ICommerceGoogle CommerceGoogle => this;

        public IV1ToV4Migration V1ToV4Migration => this;

        /// <summary>
        /// These views are the only way to reach the explicitly implemented members, for example
        /// client.Sync.QueryUpdatesAsync, since explicit interface members are not visible on the
        /// class itself.
        /// </summary>
        public ISmartPass SmartPass => this;

        /// <summary>
        /// Passes no timeout, so GarvivikHttpClient's default applies. The response type parameter
        /// given to OnRespondedAsync matches the call's response type, which is the type used to
        /// deserialize an error body.
        /// </summary>
        Task<GetEmailAddressAvailabilityResponse> IUser.GetEmailAddressAvailabilityAsync(GetEmailAddressAvailabilityRequest request)
            => _client.PostAsync<GetEmailAddressAvailabilityRequest, GetEmailAddressAvailabilityResponse>("User/GetEmailAddressAvailability", request, x => OnRespondedAsync<GetEmailAddressAvailabilityResponse>(x));

        /// <summary>
        /// Uses the default timeout and no cancellation token, like the other IUser calls.
        /// </summary>
        Task<ChangeEmailAddressResponse> IUser.ChangeEmailAddressAsync(ChangeEmailAddressRequest request)
            => _client.PostAsync<ChangeEmailAddressRequest, ChangeEmailAddressResponse>("User/ChangeEmailAddress", request, x => OnRespondedAsync<ChangeEmailAddressResponse>(x));

        /// <summary>
        /// Plain JSON post to User/ChangeScreenName with the default timeout.
        /// </summary>
        Task<ChangeScreenNameResponse> IUser.ChangeScreenNameAsync(ChangeScreenNameRequest request)
            => _client.PostAsync<ChangeScreenNameRequest, ChangeScreenNameResponse>("User/ChangeScreenName", request, x => OnRespondedAsync<ChangeScreenNameResponse>(x));

        /// <summary>
        /// Uses the 30-second required tier, because account creation blocks the flow that
        /// triggered it.
        /// </summary>
        Task<CreateUserResponse> IUserAuthentication.CreateUserAsync(CreateUserRequest request)
            => _client.PostAsync<CreateUserRequest, CreateUserResponse>("UserAuthentication/CreateUser", request, x => OnRespondedAsync<CreateUserResponse>(x), _requiredSmallDataTimeout);

        /// <summary>
        /// Leaves the timeout to the HTTP client's default, unlike CreateUser and Login in the same
        /// interface.
        /// </summary>
        Task<ChangePasswordResponse> IUserAuthentication.ChangePasswordAsync(ChangePasswordRequest request)
            => _client.PostAsync<ChangePasswordRequest, ChangePasswordResponse>("UserAuthentication/ChangePassword", request, x => OnRespondedAsync<ChangePasswordResponse>(x));

        /// <summary>
        /// The login response does not change this instance: the Authorization header comes from
        /// the handler fixed at construction, so signed-in calls need a client built afterwards.
        /// </summary>
        Task<LoginResponse> IUserAuthentication.LoginAsync(LoginRequest request)
            => _client.PostAsync<LoginRequest, LoginResponse>("UserAuthentication/Login", request, x => OnRespondedAsync<LoginResponse>(x), _requiredSmallDataTimeout);

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<CheckPasswordResponse> IUserAuthentication.CheckPasswordAsync(CheckPasswordRequest request)
            => _client.PostAsync<CheckPasswordRequest, CheckPasswordResponse>("UserAuthentication/CheckPassword", request, x => OnRespondedAsync<CheckPasswordResponse>(x));

        /// <summary>
        /// Default timeout. Like every call here, an error flagged by the server surfaces as
        /// GarvivikApiException rather than in the returned task's result.
        /// </summary>
        Task<SendPasswordResetMailResponse> IUserAuthentication.SendPasswordResetMailAsync(SendPasswordResetMailRequest request)
            => _client.PostAsync<SendPasswordResetMailRequest, SendPasswordResetMailResponse>("UserAuthentication/SendPasswordResetMail", request, x => OnRespondedAsync<SendPasswordResetMailResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<RegisterAccountInfoResponse> IUserAuthentication.RegisterAccountInfoAsync(RegisterAccountInfoRequest request)
            => _client.PostAsync<RegisterAccountInfoRequest, RegisterAccountInfoResponse>("UserAuthentication/RegisterAccountInfo", request, x => OnRespondedAsync<RegisterAccountInfoResponse>(x));

        /// <summary>
        /// Nothing here removes the OnRequest handler, so after this call the same instance still
        /// attaches the token captured at construction.
        /// </summary>
        Task<LogoutResponse> IUserAuthentication.LogoutAsync(LogoutRequest request)
            => _client.PostAsync<LogoutRequest, LogoutResponse>("UserAuthentication/Logout", request, x => OnRespondedAsync<LogoutResponse>(x));

        /// <summary>
        /// Takes a cancellation token, unlike the other authentication calls, and passes no
        /// timeout.
        /// </summary>
        Task<RenewClientResponse> IUserAuthentication.RenewClientAsync(RenewClientRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<RenewClientRequest, RenewClientResponse>("UserAuthentication/RenewClient", request, x => OnRespondedAsync<RenewClientResponse>(x), cancellationToken: cancellationToken);

        /// <summary>
        /// Uses the 30-second background tier, since registering a push token is not something a
        /// screen waits on.
        /// </summary>
        Task<RegisterPushNotificationTokenResponse> IUserAuthentication.RegisterPushNotificationTokenAsync(RegisterPushNotificationTokenRequest request)
            => _client.PostAsync<RegisterPushNotificationTokenRequest, RegisterPushNotificationTokenResponse>("UserAuthentication/RegisterPushNotificationToken", request, x => OnRespondedAsync<RegisterPushNotificationTokenResponse>(x), _nonblockingSmallDataTimeout);

        /// <summary>
        /// Every sync call accepts a cancellation token. Control calls use the 30-second tier, and
        /// pack or update transfers use the 180-second tier.
        /// </summary>
        Task<OpenInboundSessionResponse> ISync.OpenInboundSessionAsync(OpenInboundSessionRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<OpenInboundSessionRequest, OpenInboundSessionResponse>("Sync/OpenInboundSession", request, x => OnRespondedAsync<OpenInboundSessionResponse>(x), _nonblockingSmallDataTimeout, cancellationToken);

        /// <summary>
        /// Small control call on the 30-second tier. The cancellation token is passed by name-free
        /// position after the timeout.
        /// </summary>
        Task<DemandIdsResponse> ISync.DemandIdsAsync(DemandIdsRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<DemandIdsRequest, DemandIdsResponse>("Sync/DemandIds", request, x => OnRespondedAsync<DemandIdsResponse>(x), _nonblockingSmallDataTimeout, cancellationToken);

        /// <summary>
        /// Carries a pack of data, so it uses the 180-second background tier.
        /// </summary>
        Task<SendRequestPackResponse> ISync.SendRequestPackAsync(SendRequestPackRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<SendRequestPackRequest, SendRequestPackResponse>("Sync/SendRequestPack", request, x => OnRespondedAsync<SendRequestPackResponse>(x), _nonblockingLargeDataTimeout, cancellationToken);

        /// <summary>
        /// Starts the server-side inbound sync and returns without the result, on the 30-second
        /// tier. Progress is then read through PollInboundSyncProgressAsync.
        /// </summary>
        Task<InvokeInboundSyncResponse> ISync.InvokeInboundSyncAsync(InvokeInboundSyncRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<InvokeInboundSyncRequest, InvokeInboundSyncResponse>("Sync/InvokeInboundSync", request, x => OnRespondedAsync<InvokeInboundSyncResponse>(x), _nonblockingSmallDataTimeout, cancellationToken);

        /// <summary>
        /// Small request repeated by a polling loop, so the cancellation token is what lets that
        /// loop stop while a request is still in flight.
        /// </summary>
        Task<PollInboundSyncProgressResponse> ISync.PollInboundSyncProgressAsync(PollInboundSyncProgressRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<PollInboundSyncProgressRequest, PollInboundSyncProgressResponse>("Sync/PollInboundSyncProgress", request, x => OnRespondedAsync<PollInboundSyncProgressResponse>(x), _nonblockingSmallDataTimeout, cancellationToken);

        /// <summary>
        /// Small control call on the 30-second tier, closing an inbound session on the server.
        /// </summary>
        Task<ForceCloseInboundSessionResponse> ISync.ForceCloseInboundSessionAsync(ForceCloseInboundSessionRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<ForceCloseInboundSessionRequest, ForceCloseInboundSessionResponse>("Sync/ForceCloseInboundSession", request, x => OnRespondedAsync<ForceCloseInboundSessionResponse>(x), _nonblockingSmallDataTimeout, cancellationToken);

        /// <summary>
        /// Small control call on the 30-second tier that opens the outbound side of a sync.
        /// </summary>
        Task<OpenOutboundSessionResponse> ISync.OpenOutboundSessionAsync(OpenOutboundSessionRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<OpenOutboundSessionRequest, OpenOutboundSessionResponse>("Sync/OpenOutboundSession", request, x => OnRespondedAsync<OpenOutboundSessionResponse>(x), _nonblockingSmallDataTimeout, cancellationToken);

        /// <summary>
        /// The response can carry many updates, so this call gets the 180-second background tier
        /// rather than the control-call tier.
        /// </summary>
        Task<QueryUpdatesResponse> ISync.QueryUpdatesAsync(QueryUpdatesRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<QueryUpdatesRequest, QueryUpdatesResponse>("Sync/QueryUpdates", request, x => OnRespondedAsync<QueryUpdatesResponse>(x), _nonblockingLargeDataTimeout, cancellationToken);

        /// <summary>
        /// Downloads a response pack, so it also uses the 180-second tier.
        /// </summary>
        Task<ReceiveResponsePackResponse> ISync.ReceiveResponsePackAsync(ReceiveResponsePackRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<ReceiveResponsePackRequest, ReceiveResponsePackResponse>("Sync/ReceiveResponsePack", request, x => OnRespondedAsync<ReceiveResponsePackResponse>(x), _nonblockingLargeDataTimeout, cancellationToken);

        /// <summary>
        /// Small control call on the 30-second tier that closes the outbound session.
        /// </summary>
        Task<CloseOutboundSessionResponse> ISync.CloseOutboundSessionAsync(CloseOutboundSessionRequest request, CancellationToken cancellationToken)
            => _client.PostAsync<CloseOutboundSessionRequest, CloseOutboundSessionResponse>("Sync/CloseOutboundSession", request, x => OnRespondedAsync<CloseOutboundSessionResponse>(x), _nonblockingSmallDataTimeout, cancellationToken);

        /// <summary>
        /// Asset downloads return raw bytes and do not pass through OnRespondedAsync, so directives
        /// and error headers are not processed on these calls. The version goes in the query
        /// string, so each asset version is a distinct URL.
        /// </summary>
        Task<byte[]> IAsset.GetPackageAsync(ThemeId id, int assetVersion)
            => _client.GetByteArrayAsync($@"Asset/Packages/Theme/{ThemeId.UnsafeGetValue(id)}?version={assetVersion}", timeout: AssetTimeout);

        /// <summary>
        /// Same pattern as the theme package call: the id is unwrapped with UnsafeGetValue into the
        /// path and the version goes in the query string. No cancellation token is taken.
        /// </summary>
        Task<byte[]> IAsset.GetStampAsync(StampId id, int assetVersion)
            => _client.GetByteArrayAsync($@"Asset/Stamps/{StampId.UnsafeGetValue(id)}?version={assetVersion}", timeout: AssetTimeout);

        /// <summary>
        /// Third asset path, for stamp set tab images, again with a 60-second timeout and the
        /// version as a query parameter.
        /// </summary>
        Task<byte[]> IAsset.GetStampSetTabImageAsync(StampSetId id, int assetVersion)
            => _client.GetByteArrayAsync($@"Asset/StampSetTab/{StampSetId.UnsafeGetValue(id)}?version={assetVersion}", timeout: AssetTimeout);

        /// <summary>
        /// The path is appended as given, without escaping, so the caller must pass an already
        /// URL-safe relative path.
        /// </summary>
        Task<byte[]> IAsset.GetInShopAsync(string path)
            => _client.GetByteArrayAsync(@"Asset/Shop/" + path, timeout: AssetTimeout);

        /// <summary>
        /// Small negotiation call on the 30-second background tier. The upload payload itself does
        /// not pass through this client here.
        /// </summary>
        Task<DemandUploadResponse> IAttachment.DemandUploadAsync(DemandUploadRequest request)
            => _client.PostAsync<DemandUploadRequest, DemandUploadResponse>("Attachment/DemandUpload", request, x => OnRespondedAsync<DemandUploadResponse>(x), _nonblockingSmallDataTimeout);

        /// <summary>
        /// Same 30-second background tier as DemandUpload, for the follow-up notice after an
        /// upload.
        /// </summary>
        Task<NotifyUploadCompletedResponse> IAttachment.NotifyUploadCompletedAsync(NotifyUploadCompletedRequest request)
            => _client.PostAsync<NotifyUploadCompletedRequest, NotifyUploadCompletedResponse>("Attachment/NotifyUploadCompleted", request, x => OnRespondedAsync<NotifyUploadCompletedResponse>(x), _nonblockingSmallDataTimeout);

        /// <summary>
        /// Unlike the two upload calls, passes no timeout, so the HTTP client's default applies.
        /// </summary>
        Task<DemandDownloadResponse> IAttachment.DemandDownloadAsync(DemandDownloadRequest request)
            => _client.PostAsync<DemandDownloadRequest, DemandDownloadResponse>("Attachment/DemandDownload", request, x => OnRespondedAsync<DemandDownloadResponse>(x));

        /// <summary>
        /// Every ICommerce call below posts to a Commerce/ path with no timeout and no cancellation
        /// token, leaving the limit to the HTTP client's default.
        /// </summary>
        Task<GetAdRemovalCommoditiesResponse> ICommerce.GetAdRemovalCommoditiesAsync(GetAdRemovalCommoditiesRequest request)
            => _client.PostAsync<GetAdRemovalCommoditiesRequest, GetAdRemovalCommoditiesResponse>("Commerce/GetAdRemovalCommodities", request, x => OnRespondedAsync<GetAdRemovalCommoditiesResponse>(x));

        /// <summary>
        /// Default timeout, like the rest of the catalogue calls.
        /// </summary>
        Task<GetPlanCommoditiesResponse> ICommerce.GetPlanCommoditiesAsync(GetPlanCommoditiesRequest request)
            => _client.PostAsync<GetPlanCommoditiesRequest, GetPlanCommoditiesResponse>("Commerce/GetPlanCommodities", request, x => OnRespondedAsync<GetPlanCommoditiesResponse>(x));

        /// <summary>
        /// Returns a single commodity rather than a list, judging by the response type name;
        /// default timeout.
        /// </summary>
        Task<GetContinuousPlanCommodityResponse> ICommerce.GetContinuousPlanCommodityAsync(GetContinuousPlanCommodityRequest request)
            => _client.PostAsync<GetContinuousPlanCommodityRequest, GetContinuousPlanCommodityResponse>("Commerce/GetContinuousPlanCommodity", request, x => OnRespondedAsync<GetContinuousPlanCommodityResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<GetCurrentPlansResponse> ICommerce.GetCurrentPlansAsync(GetCurrentPlansRequest request)
            => _client.PostAsync<GetCurrentPlansRequest, GetCurrentPlansResponse>("Commerce/GetCurrentPlans", request, x => OnRespondedAsync<GetCurrentPlansResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<GetBillingPlatformsResponse> ICommerce.GetBillingPlatformsAsync(GetBillingPlatformsRequest request)
            => _client.PostAsync<GetBillingPlatformsRequest, GetBillingPlatformsResponse>("Commerce/GetBillingPlatforms", request, x => OnRespondedAsync<GetBillingPlatformsResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<GetStampSetCommoditiesResponse> ICommerce.GetStampSetCommoditiesAsync(GetStampSetCommoditiesRequest request)
            => _client.PostAsync<GetStampSetCommoditiesRequest, GetStampSetCommoditiesResponse>("Commerce/GetStampSetCommodities", request, x => OnRespondedAsync<GetStampSetCommoditiesResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<GetStampShopBannerResponse> ICommerce.GetStampShopBannerAsync(GetStampShopBannerRequest request)
            => _client.PostAsync<GetStampShopBannerRequest, GetStampShopBannerResponse>("Commerce/GetStampShopBanner", request, x => OnRespondedAsync<GetStampShopBannerResponse>(x));

        /// <summary>
        /// Looks details up by the request's own key. The BySKU variant below returns the same
        /// response type.
        /// </summary>
        Task<GetStampSetCommodityDetailsResponse> ICommerce.GetStampSetCommodityDetailsAsync(GetStampSetCommodityDetailsRequest request)
            => _client.PostAsync<GetStampSetCommodityDetailsRequest, GetStampSetCommodityDetailsResponse>("Commerce/GetStampSetCommodityDetails", request, x => OnRespondedAsync<GetStampSetCommodityDetailsResponse>(x));

        /// <summary>
        /// Shares its response type with GetStampSetCommodityDetailsAsync and differs only in
        /// request type and path.
        /// </summary>
        Task<GetStampSetCommodityDetailsResponse> ICommerce.GetStampSetCommodityDetailsBySKUAsync(GetStampSetCommodityDetailsBySKURequest request)
            => _client.PostAsync<GetStampSetCommodityDetailsBySKURequest, GetStampSetCommodityDetailsResponse>("Commerce/GetStampSetCommodityDetailsBySKU", request, x => OnRespondedAsync<GetStampSetCommodityDetailsResponse>(x));

        /// <summary>
        /// Public on the class as well as being part of ICommerce, so it can be called without
        /// going through the Commerce view.
        /// </summary>
        public Task<GetBuiltinStampSetDetailsResponse> GetBuiltinStampSetDetailsAsync(GetBuiltinStampSetDetailsRequest request)
            => _client.PostAsync<GetBuiltinStampSetDetailsRequest, GetBuiltinStampSetDetailsResponse>("Commerce/GetBuiltinStampSetDetails", request, x => OnRespondedAsync<GetBuiltinStampSetDetailsResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<GetStampSetStatusesResponse> ICommerce.GetStampSetStatusesAsync(GetStampSetStatusesRequest request)
            => _client.PostAsync<GetStampSetStatusesRequest, GetStampSetStatusesResponse>("Commerce/GetStampSetStatuses", request, x => OnRespondedAsync<GetStampSetStatusesResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<GetAvailableThemeShopsResponse> ICommerce.GetAvailableThemeShopsAsync(GetAvailableThemeShopsRequest request)
            => _client.PostAsync<GetAvailableThemeShopsRequest, GetAvailableThemeShopsResponse>("Commerce/GetAvailableThemeShops", request, x => OnRespondedAsync<GetAvailableThemeShopsResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<GetThemeCommoditiesResponse> ICommerce.GetThemeCommoditiesAsync(GetThemeCommoditiesRequest request)
            => _client.PostAsync<GetThemeCommoditiesRequest, GetThemeCommoditiesResponse>("Commerce/GetThemeCommodities", request, x => OnRespondedAsync<GetThemeCommoditiesResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<GetThemeShopBannerResponse> ICommerce.GetThemeShopBannerAsync(GetThemeShopBannerRequest request)
            => _client.PostAsync<GetThemeShopBannerRequest, GetThemeShopBannerResponse>("Commerce/GetThemeShopBanner", request, x => OnRespondedAsync<GetThemeShopBannerResponse>(x));

        /// <summary>
        /// Theme counterpart of the stamp set details call. The BySKU variant below returns the
        /// same response type.
        /// </summary>
        Task<GetThemeCommodityDetailsResponse> ICommerce.GetThemeCommodityDetailsAsync(GetThemeCommodityDetailsRequest request)
            => _client.PostAsync<GetThemeCommodityDetailsRequest, GetThemeCommodityDetailsResponse>("Commerce/GetThemeCommodityDetails", request, x => OnRespondedAsync<GetThemeCommodityDetailsResponse>(x));

        /// <summary>
        /// Shares GetThemeCommodityDetailsResponse with the call above and differs only in request
        /// type and path.
        /// </summary>
        Task<GetThemeCommodityDetailsResponse> ICommerce.GetThemeCommodityDetailsBySKUAsync(GetThemeCommodityDetailsBySKURequest request)
            => _client.PostAsync<GetThemeCommodityDetailsBySKURequest, GetThemeCommodityDetailsResponse>("Commerce/GetThemeCommodityDetailsBySKU", request, x => OnRespondedAsync<GetThemeCommodityDetailsResponse>(x));

        /// <summary>
        /// Last ICommerce call. It also uses the default timeout.
        /// </summary>
        Task<GetThemeStatusesResponse> ICommerce.GetThemeStatusesAsync(GetThemeStatusesRequest request)
            => _client.PostAsync<GetThemeStatusesRequest, GetThemeStatusesResponse>("Commerce/GetThemeStatuses", request, x => OnRespondedAsync<GetThemeStatusesResponse>(x));

        /// <summary>
        /// Passes no timeout, unlike the log and data uploads, so the HTTP client's default
        /// applies.
        /// </summary>
        Task<ReportErrorsResponse> IApplication.ReportErrorsAsync(ReportErrorsRequest request)
            => _client.PostAsync<ReportErrorsRequest, ReportErrorsResponse>("Application/ReportErrors", request, x => OnRespondedAsync<ReportErrorsResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<ReportProblemResponse> IApplication.ReportProblemAsync(ReportProblemRequest request)
            => _client.PostAsync<ReportProblemRequest, ReportProblemResponse>("Application/ReportProblem", request, x => OnRespondedAsync<ReportProblemResponse>(x));

        /// <summary>
        /// Uses the 30-second inquiry tier. The archive variant below is multipart and gets 60
        /// seconds.
        /// </summary>
        Task<InquireResponse> IApplication.InquireAsync(InquireRequest request)
            => _client.PostAsync<InquireRequest, InquireResponse>("Application/Inquire", request, x => OnRespondedAsync<InquireResponse>(x), _inquiryTimeout);

        /// <summary>
        /// Multipart bodies are built by the caller. The client only posts them and applies the
        /// same response handling as the JSON calls.
        /// </summary>
        Task<InquireResponse> IApplication.InquireWithArchiveAsync(MultipartFormDataContent request)
            => _client.PostMultipartAsync<InquireResponse>("Application/InquireWithArchive", request, x => OnRespondedAsync<InquireResponse>(x), _blockingLargeDataTimeout);

        /// <summary>
        /// Master data can be large and a flow needs it to go on, so it uses the 180-second
        /// required tier.
        /// </summary>
        Task<MasterDataResponse> IApplication.GetMasterDataAsync(GetMasterDataRequest request)
            => _client.PostAsync<GetMasterDataRequest, MasterDataResponse>("Application/GetMasterData", request, x => OnRespondedAsync<MasterDataResponse>(x), _requiredLargeDataTimeout);

        /// <summary>
        /// Alert lookups use the 30-second background tier, by id here and by token in the next
        /// call.
        /// </summary>
        Task<GetGenericAlertByIdResponse> IApplication.GetGenericAlertByIdAsync(GetGenericAlertByIdRequest request)
            => _client.PostAsync<GetGenericAlertByIdRequest, GetGenericAlertByIdResponse>("Application/GetGenericAlertById", request, x => OnRespondedAsync<GetGenericAlertByIdResponse>(x), _nonblockingSmallDataTimeout);

        /// <summary>
        /// Same 30-second tier as the lookup by id.
        /// </summary>
        Task<GetGenericAlertByTokenResponse> IApplication.GetGenericAlertByTokenAsync(GetGenericAlertByTokenRequest request)
            => _client.PostAsync<GetGenericAlertByTokenRequest, GetGenericAlertByTokenResponse>("Application/GetGenericAlertByToken", request, x => OnRespondedAsync<GetGenericAlertByTokenResponse>(x), _nonblockingSmallDataTimeout);

        /// <summary>
        /// Log uploads are JSON rather than multipart, but share the 180-second background tier
        /// with UploadData.
        /// </summary>
        Task<UploadLogsResponse> IApplication.UploadLogsAsync(UploadLogsRequest request)
            => _client.PostAsync<UploadLogsRequest, UploadLogsResponse>("Application/UploadLogs", request, x => OnRespondedAsync<UploadLogsResponse>(x), _nonblockingLargeDataTimeout);

        /// <summary>
        /// Multipart like InquireWithArchive, but on the 180-second background tier, because the
        /// user does not wait on it.
        /// </summary>
        Task<UploadDataResponse> IApplication.UploadDataAsync(MultipartFormDataContent request)
            => _client.PostMultipartAsync<UploadDataResponse>("Application/UploadData", request, x => OnRespondedAsync<UploadDataResponse>(x), _nonblockingLargeDataTimeout);

        /// <summary>
        /// Uses the 30-second required tier, since the caller waits on the directions returned
        /// here.
        /// </summary>
        Task<PleaseDirectionResponse> IApplication.PleaseDirectionAsync(PleaseDirectionRequest request)
            => _client.PostAsync<PleaseDirectionRequest, PleaseDirectionResponse>("Application/PleaseDirection", request, x => OnRespondedAsync<PleaseDirectionResponse>(x), _requiredSmallDataTimeout);

        /// <summary>
        /// Reuses the purchase tier, 30 seconds, though it only fetches a page.
        /// </summary>
        Task<GetPlanCancelSurveyPageResponse> IApplication.GetPlanCancelSurveyPageAsync(GetPlanCancelSurveyPageRequest request)
            => _client.PostAsync<GetPlanCancelSurveyPageRequest, GetPlanCancelSurveyPageResponse>("Application/GetPlanCancelSurveyPage", request, x => OnRespondedAsync<GetPlanCancelSurveyPageResponse>(x), PurchaseTimeout);

        /// <summary>
        /// Announcements use the 30-second background tier.
        /// </summary>
        Task<GetAnnouncementResponse> IApplication.GetAnnouncementAsync(GetAnnouncementRequest request)
            => _client.PostAsync<GetAnnouncementRequest, GetAnnouncementResponse>("Application/GetAnnouncement", request, x => OnRespondedAsync<GetAnnouncementResponse>(x), _nonblockingSmallDataTimeout);

        /// <summary>
        /// The only Apple call. It uses the 30-second purchase tier.
        /// </summary>
        Task<AppleChangePlanResponse> ICommerceApple.ChangePlanAsync(AppleChangePlanRequest request)
            => _client.PostAsync<AppleChangePlanRequest, AppleChangePlanResponse>("Commerce/Apple/ChangePlan", request, x => OnRespondedAsync<AppleChangePlanResponse>(x), PurchaseTimeout);

        /// <summary>
        /// Each Google purchase report below uses the 30-second purchase tier and takes no
        /// cancellation token.
        /// </summary>
        Task<GooglePlanCommodityPurchasedResponse> ICommerceGoogle.PlanCommodityPurchasedAsync(GooglePlanCommodityPurchasedRequest request)
            => _client.PostAsync<GooglePlanCommodityPurchasedRequest, GooglePlanCommodityPurchasedResponse>("Commerce/Google/PlanCommodityPurchased", request, x => OnRespondedAsync<GooglePlanCommodityPurchasedResponse>(x), PurchaseTimeout);

        /// <summary>
        /// Purchase report on the 30-second purchase tier.
        /// </summary>
        Task<GoogleAdRemovalCommodityPurchasedResponse> ICommerceGoogle.AdRemovalCommodityPurchasedAsync(GoogleAdRemovalCommodityPurchasedRequest request)
            => _client.PostAsync<GoogleAdRemovalCommodityPurchasedRequest, GoogleAdRemovalCommodityPurchasedResponse>("Commerce/Google/AdRemovalCommodityPurchased", request, x => OnRespondedAsync<GoogleAdRemovalCommodityPurchasedResponse>(x), PurchaseTimeout);

        /// <summary>
        /// Purchase restore on the 30-second purchase tier.
        /// </summary>
        Task<GoogleRestorePurchasesResponse> ICommerceGoogle.RestorePurchasesAsync(GoogleRestorePurchasesRequest request)
            => _client.PostAsync<GoogleRestorePurchasesRequest, GoogleRestorePurchasesResponse>("Commerce/Google/RestorePurchases", request, x => OnRespondedAsync<GoogleRestorePurchasesResponse>(x), PurchaseTimeout);

        /// <summary>
        /// Purchase report on the 30-second purchase tier.
        /// </summary>
        Task<GoogleStampSetCommodityPurchasedResponse> ICommerceGoogle.StampSetCommodityPurchasedAsync(GoogleStampSetCommodityPurchasedRequest request)
            => _client.PostAsync<GoogleStampSetCommodityPurchasedRequest, GoogleStampSetCommodityPurchasedResponse>("Commerce/Google/StampSetCommodityPurchased", request, x => OnRespondedAsync<GoogleStampSetCommodityPurchasedResponse>(x), PurchaseTimeout);

        /// <summary>
        /// Purchase report on the 30-second purchase tier.
        /// </summary>
        Task<GoogleThemeCommodityPurchasedResponse> ICommerceGoogle.ThemeCommodityPurchasedAsync(GoogleThemeCommodityPurchasedRequest request)
            => _client.PostAsync<GoogleThemeCommodityPurchasedRequest, GoogleThemeCommodityPurchasedResponse>("Commerce/Google/ThemeCommodityPurchased", request, x => OnRespondedAsync<GoogleThemeCommodityPurchasedResponse>(x), PurchaseTimeout);

        /// <summary>
        /// The only ICommerceGoogle call without a timeout argument, so it uses the HTTP client's
        /// default rather than PurchaseTimeout.
        /// </summary>
        Task<GetPlanGuidancePageResponse> ICommerceGoogle.GetPlanGuidancePageAsync(GoogleGetPlanGuidancePageRequest request)
            => _client.PostAsync<GoogleGetPlanGuidancePageRequest, GetPlanGuidancePageResponse>("Commerce/Google/GetPlanGuidancePage", request, x => OnRespondedAsync<GetPlanGuidancePageResponse>(x));

        /// <summary>
        /// Preparation borrows the 30-second purchase tier.
        /// </summary>
        Task<AndroidV1ToV4MigrationPreparationResponse> IV1ToV4Migration.PrepareAsync(AndroidV1ToV4MigrationPreparationRequest request)
            => _client.PostAsync<AndroidV1ToV4MigrationPreparationRequest, AndroidV1ToV4MigrationPreparationResponse>("Migration/Android/V1ToV4/Prepare", request, x => OnRespondedAsync<AndroidV1ToV4MigrationPreparationResponse>(x), PurchaseTimeout);

        /// <summary>
        /// The caller builds the multipart body. It is posted on the 180-second required tier
        /// because it carries the data being migrated.
        /// </summary>
        Task<AndroidV1ToV4MigrationInvokeResponse> IV1ToV4Migration.InvokeAsync(MultipartFormDataContent request)
            => _client.PostMultipartAsync<AndroidV1ToV4MigrationInvokeResponse>("Migration/Android/V1ToV4/Invoke", request, x => OnRespondedAsync<AndroidV1ToV4MigrationInvokeResponse>(x), _requiredLargeDataTimeout);

        /// <summary>
        /// Small polling call on the 30-second required tier. It takes no cancellation token,
        /// unlike the sync polling call.
        /// </summary>
        Task<AndroidV1ToV4MigrationPollingResponse> IV1ToV4Migration.PollStatusAsync(AndroidV1ToV4MigrationPollingRequest request)
            => _client.PostAsync<AndroidV1ToV4MigrationPollingRequest, AndroidV1ToV4MigrationPollingResponse>("Migration/Android/V1ToV4/PollStatus", request, x => OnRespondedAsync<AndroidV1ToV4MigrationPollingResponse>(x), _requiredSmallDataTimeout);

        /// <summary>
        /// Results can be large, so this uses the 180-second required tier.
        /// </summary>
        Task<AndroidV1ToV4MigrationGetResultResponse> IV1ToV4Migration.GetResultAsync(AndroidV1ToV4MigrationGetResultRequest request)
            => _client.PostAsync<AndroidV1ToV4MigrationGetResultRequest, AndroidV1ToV4MigrationGetResultResponse>("Migration/Android/V1ToV4/GetResult", request, x => OnRespondedAsync<AndroidV1ToV4MigrationGetResultResponse>(x), _requiredLargeDataTimeout);

        /// <summary>
        /// Small lookup on the 30-second required tier.
        /// </summary>
        Task<AndroidV1ToV4MigrationGetEmailAddressResponse> IV1ToV4Migration.GetEmailAddressAsync(AndroidV1ToV4MigrationGetEmailAddressRequest request)
            => _client.PostAsync<AndroidV1ToV4MigrationGetEmailAddressRequest, AndroidV1ToV4MigrationGetEmailAddressResponse>("Migration/Android/V1ToV4/GetEmailAddress", request, x => OnRespondedAsync<AndroidV1ToV4MigrationGetEmailAddressResponse>(x), _requiredSmallDataTimeout);

        /// <summary>
        /// Error reports may carry large detail, so this uses the 180-second required tier.
        /// </summary>
        Task<AndroidV1ToV4MigrationErrorResponse> IV1ToV4Migration.ReportErrorAsync(AndroidV1ToV4MigrationErrorRequest request)
            => _client.PostAsync<AndroidV1ToV4MigrationErrorRequest, AndroidV1ToV4MigrationErrorResponse>("Migration/Android/V1ToV4/ReportError", request, x => OnRespondedAsync<AndroidV1ToV4MigrationErrorResponse>(x), _requiredLargeDataTimeout);

        /// <summary>
        /// Shares the 30-second inquiry tier with InquireAsync.
        /// </summary>
        Task<AndroidV1ToV4MigrationInquiryResponse> IV1ToV4Migration.MakeInquiryAsync(AndroidV1ToV4MigrationInquiryRequest request)
            => _client.PostAsync<AndroidV1ToV4MigrationInquiryRequest, AndroidV1ToV4MigrationInquiryResponse>("Migration/Android/V1ToV4/MakeInquiry", request, x => OnRespondedAsync<AndroidV1ToV4MigrationInquiryResponse>(x), _inquiryTimeout);

        /// <summary>
        /// SmartPass calls pass no timeout, so the HTTP client's default applies.
        /// </summary>
        Task<GetSmartPassLoginUrlResponse> ISmartPass.GetSmartPassLoginUrlAsync(GetSmartPassLoginUrlRequest request)
            => _client.PostAsync<GetSmartPassLoginUrlRequest, GetSmartPassLoginUrlResponse>("SmartPass/GetSmartPassLoginUrl", request, x => OnRespondedAsync<GetSmartPassLoginUrlResponse>(x));

        /// <summary>
        /// Default timeout, no cancellation token.
        /// </summary>
        Task<GetSmartPassCurrentStatusResponse> ISmartPass.GetCurrentStatusAsync(GetSmartPassCurrentStatusRequest request)
            => _client.PostAsync<GetSmartPassCurrentStatusRequest, GetSmartPassCurrentStatusResponse>("SmartPass/GetCurrentStatus", request, x => OnRespondedAsync<GetSmartPassCurrentStatusResponse>(x));

        /// <summary>
        /// The name has no Async suffix, unlike the other members, but it still returns a task.
        /// </summary>
        Task<DisableMemberBenefitResponse> ISmartPass.DisableMemberBenefit(DisableMemberBenefitRequest request)
            => _client.PostAsync<DisableMemberBenefitRequest, DisableMemberBenefitResponse>("SmartPass/DisableMemberBenefit", request, x => OnRespondedAsync<DisableMemberBenefitResponse>(x));

        /// <summary>
        /// Application-level calls: error and problem reports, inquiries, master data, alerts,
        /// uploads, directions and announcements.
        /// </summary>
        public interface IApplication
        {
            /// <summary>
            /// Each member is implemented explicitly above and reached through the Application
            /// property.
            /// </summary>
            Task<ReportErrorsResponse> ReportErrorsAsync(ReportErrorsRequest request);
            Task<ReportProblemResponse> ReportProblemAsync(ReportProblemRequest request);
            Task<InquireResponse> InquireAsync(InquireRequest request);
            /// <summary>
            /// Takes a ready MultipartFormDataContent. Building the parts is left entirely to the
            /// caller.
            /// </summary>
            Task<InquireResponse> InquireWithArchiveAsync(MultipartFormDataContent request);
            Task<MasterDataResponse> GetMasterDataAsync(GetMasterDataRequest request);
            Task<GetGenericAlertByIdResponse> GetGenericAlertByIdAsync(GetGenericAlertByIdRequest request);
            Task<GetGenericAlertByTokenResponse> GetGenericAlertByTokenAsync(GetGenericAlertByTokenRequest request);
            Task<UploadLogsResponse> UploadLogsAsync(UploadLogsRequest request);
            /// <summary>
            /// Also multipart, returning UploadDataResponse.
            /// </summary>
            Task<UploadDataResponse> UploadDataAsync(MultipartFormDataContent request);
            Task<PleaseDirectionResponse> PleaseDirectionAsync(PleaseDirectionRequest request);
            Task<GetPlanCancelSurveyPageResponse> GetPlanCancelSurveyPageAsync(GetPlanCancelSurveyPageRequest request);
            Task<GetAnnouncementResponse> GetAnnouncementAsync(GetAnnouncementRequest request);
        }

        /// <summary>
        /// Byte downloads for theme packages, stamps, stamp set tab images and shop assets.
        /// </summary>
        public interface IAsset
        {
            /// <summary>
            /// assetVersion is placed in the query string, so a different version produces a
            /// different URL.
            /// </summary>
            Task<byte[]> GetPackageAsync(ThemeId id, int assetVersion);
            Task<byte[]> GetStampAsync(StampId id, int assetVersion);
            Task<byte[]> GetStampSetTabImageAsync(StampSetId id, int assetVersion);
            /// <summary>
            /// The only asset call without a version. The path is appended to Asset/Shop/ as given.
            /// </summary>
            Task<byte[]> GetInShopAsync(string path);
        }

        /// <summary>
        /// Upload and download negotiation for attachments. All three calls return JSON responses
        /// through OnRespondedAsync.
        /// </summary>
        public interface IAttachment
        {
            Task<DemandUploadResponse> DemandUploadAsync(DemandUploadRequest request);
            Task<NotifyUploadCompletedResponse> NotifyUploadCompletedAsync(NotifyUploadCompletedRequest request);
            Task<DemandDownloadResponse> DemandDownloadAsync(DemandDownloadRequest request);
        }

        /// <summary>
        /// Catalogue, status and plan lookups. Every member uses the default timeout.
        /// </summary>
        public interface ICommerce
        {
            Task<GetCurrentPlansResponse> GetCurrentPlansAsync(GetCurrentPlansRequest request);
            Task<GetBillingPlatformsResponse> GetBillingPlatformsAsync(GetBillingPlatformsRequest request);
            Task<GetPlanCommoditiesResponse> GetPlanCommoditiesAsync(GetPlanCommoditiesRequest request);
            Task<GetContinuousPlanCommodityResponse> GetContinuousPlanCommodityAsync(GetContinuousPlanCommodityRequest request);
            Task<GetAdRemovalCommoditiesResponse> GetAdRemovalCommoditiesAsync(GetAdRemovalCommoditiesRequest request);
            Task<GetStampSetCommoditiesResponse> GetStampSetCommoditiesAsync(GetStampSetCommoditiesRequest request);
            Task<GetStampShopBannerResponse> GetStampShopBannerAsync(GetStampShopBannerRequest request);
            Task<GetStampSetCommodityDetailsResponse> GetStampSetCommodityDetailsAsync(GetStampSetCommodityDetailsRequest request);
            /// <summary>
            /// Returns the same response type as GetStampSetCommodityDetailsAsync.
            /// </summary>
            Task<GetStampSetCommodityDetailsResponse> GetStampSetCommodityDetailsBySKUAsync(GetStampSetCommodityDetailsBySKURequest request);
            /// <summary>
            /// The only member also declared public on the class, so it works without the Commerce
            /// view.
            /// </summary>
            Task<GetBuiltinStampSetDetailsResponse> GetBuiltinStampSetDetailsAsync(GetBuiltinStampSetDetailsRequest request);
            Task<GetStampSetStatusesResponse> GetStampSetStatusesAsync(GetStampSetStatusesRequest request);
            Task<GetAvailableThemeShopsResponse> GetAvailableThemeShopsAsync(GetAvailableThemeShopsRequest request);
            Task<GetThemeCommoditiesResponse> GetThemeCommoditiesAsync(GetThemeCommoditiesRequest request);
            Task<GetThemeShopBannerResponse> GetThemeShopBannerAsync(GetThemeShopBannerRequest request);
            Task<GetThemeCommodityDetailsResponse> GetThemeCommodityDetailsAsync(GetThemeCommodityDetailsRequest request);
            Task<GetThemeCommodityDetailsResponse> GetThemeCommodityDetailsBySKUAsync(GetThemeCommodityDetailsBySKURequest request);
            Task<GetThemeStatusesResponse> GetThemeStatusesAsync(GetThemeStatusesRequest request);
        }

        /// <summary>
        /// Holds a single Apple plan change call.
        /// </summary>
        public interface ICommerceApple
        {
            Task<AppleChangePlanResponse> ChangePlanAsync(AppleChangePlanRequest request);
        }

        /// <summary>
        /// Google purchase reports and restore, plus the plan guidance page.
        /// </summary>
        public interface ICommerceGoogle
        {
            Task<GooglePlanCommodityPurchasedResponse> PlanCommodityPurchasedAsync(GooglePlanCommodityPurchasedRequest request);
            Task<GoogleAdRemovalCommodityPurchasedResponse> AdRemovalCommodityPurchasedAsync(GoogleAdRemovalCommodityPurchasedRequest request);
            Task<GoogleRestorePurchasesResponse> RestorePurchasesAsync(GoogleRestorePurchasesRequest request);
            Task<GoogleStampSetCommodityPurchasedResponse> StampSetCommodityPurchasedAsync(GoogleStampSetCommodityPurchasedRequest request);
            Task<GoogleThemeCommodityPurchasedResponse> ThemeCommodityPurchasedAsync(GoogleThemeCommodityPurchasedRequest request);
            Task<GetPlanGuidancePageResponse> GetPlanGuidancePageAsync(GoogleGetPlanGuidancePageRequest request);
        }

        /// <summary>
        /// SmartPass calls: login URL, status and disabling a member benefit.
        /// </summary>
        public interface ISmartPass
        {
            Task<GetSmartPassLoginUrlResponse> GetSmartPassLoginUrlAsync(GetSmartPassLoginUrlRequest request);
            Task<GetSmartPassCurrentStatusResponse> GetCurrentStatusAsync(GetSmartPassCurrentStatusRequest request);
            Task<DisableMemberBenefitResponse> DisableMemberBenefit(DisableMemberBenefitRequest request);
        }

        /// <summary>
        /// Calls that drive inbound and outbound sync sessions. All of them take a cancellation
        /// token.
        /// </summary>
        public interface ISync
        {
            /// <summary>
            /// Each sync call takes the cancellation token as a required parameter, with no default
            /// value.
            /// </summary>
            Task<OpenInboundSessionResponse> OpenInboundSessionAsync(OpenInboundSessionRequest request, CancellationToken cancellationToken);
            Task<DemandIdsResponse> DemandIdsAsync(DemandIdsRequest request, CancellationToken cancellationToken);
            Task<SendRequestPackResponse> SendRequestPackAsync(SendRequestPackRequest request, CancellationToken cancellationToken);
            Task<InvokeInboundSyncResponse> InvokeInboundSyncAsync(InvokeInboundSyncRequest request, CancellationToken cancellationToken);
            Task<PollInboundSyncProgressResponse> PollInboundSyncProgressAsync(PollInboundSyncProgressRequest request, CancellationToken cancellationToken);
            Task<ForceCloseInboundSessionResponse> ForceCloseInboundSessionAsync(ForceCloseInboundSessionRequest request, CancellationToken cancellationToken);
            Task<OpenOutboundSessionResponse> OpenOutboundSessionAsync(OpenOutboundSessionRequest request, CancellationToken cancellationToken);
            Task<QueryUpdatesResponse> QueryUpdatesAsync(QueryUpdatesRequest request, CancellationToken cancellationToken);
            Task<ReceiveResponsePackResponse> ReceiveResponsePackAsync(ReceiveResponsePackRequest request, CancellationToken cancellationToken);
            Task<CloseOutboundSessionResponse> CloseOutboundSessionAsync(CloseOutboundSessionRequest request, CancellationToken cancellationToken);
        }

        /// <summary>
        /// Profile changes for the current user: email address and screen name.
        /// </summary>
        public interface IUser
        {
            Task<GetEmailAddressAvailabilityResponse> GetEmailAddressAvailabilityAsync(GetEmailAddressAvailabilityRequest request);
            Task<ChangeEmailAddressResponse> ChangeEmailAddressAsync(ChangeEmailAddressRequest request);
            Task<ChangeScreenNameResponse> ChangeScreenNameAsync(ChangeScreenNameRequest request);
        }

        /// <summary>
        /// Sign-up, sign-in, password and client renewal calls. Only RenewClientAsync takes a
        /// cancellation token.
        /// </summary>
        public interface IUserAuthentication
        {
            Task<CreateUserResponse> CreateUserAsync(CreateUserRequest request);
            Task<ChangePasswordResponse> ChangePasswordAsync(ChangePasswordRequest request);
            Task<LoginResponse> LoginAsync(LoginRequest request);
            Task<CheckPasswordResponse> CheckPasswordAsync(CheckPasswordRequest request);
            Task<RegisterAccountInfoResponse> RegisterAccountInfoAsync(RegisterAccountInfoRequest request);
            Task<LogoutResponse> LogoutAsync(LogoutRequest request);
            Task<SendPasswordResetMailResponse> SendPasswordResetMailAsync(SendPasswordResetMailRequest request);
            /// <summary>
            /// The only IUserAuthentication member with a cancellation token.
            /// </summary>
            Task<RenewClientResponse> RenewClientAsync(RenewClientRequest request, CancellationToken cancellationToken);
            Task<RegisterPushNotificationTokenResponse> RegisterPushNotificationTokenAsync(RegisterPushNotificationTokenRequest request);
        }

        /// <summary>
        /// Steps of the Android V1-to-V4 data migration: prepare, invoke, poll, fetch the result,
        /// plus the email address, error report and inquiry calls.
        /// </summary>
        public interface IV1ToV4Migration
        {
            Task<AndroidV1ToV4MigrationPreparationResponse> PrepareAsync(AndroidV1ToV4MigrationPreparationRequest request);
            /// <summary>
            /// The only migration step with a multipart body.
            /// </summary>
            Task<AndroidV1ToV4MigrationInvokeResponse> InvokeAsync(MultipartFormDataContent request);
            Task<AndroidV1ToV4MigrationPollingResponse> PollStatusAsync(AndroidV1ToV4MigrationPollingRequest request);
            Task<AndroidV1ToV4MigrationGetResultResponse> GetResultAsync(AndroidV1ToV4MigrationGetResultRequest request);
            Task<AndroidV1ToV4MigrationGetEmailAddressResponse> GetEmailAddressAsync(AndroidV1ToV4MigrationGetEmailAddressRequest request);
            Task<AndroidV1ToV4MigrationErrorResponse> ReportErrorAsync(AndroidV1ToV4MigrationErrorRequest request);
            Task<AndroidV1ToV4MigrationInquiryResponse> MakeInquiryAsync(AndroidV1ToV4MigrationInquiryRequest request);
        }
    }
}
