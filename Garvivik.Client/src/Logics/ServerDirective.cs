/*
 * Turns directive definitions sent by the server into client objects. ResolveAsync picks the
 * subclass, first by directive kind and then by definition type; only the generic alert may need
 * an API call first. Directives that need the user carry display text and set HasUserInteraction
 * to true. The others act in HandleAsync: they set preference flags for later work, add one-time
 * sync options, or upload log files or a data archive. Work that needs the signed-in user is
 * skipped when no user context exists yet.
 */
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses;
using Mio;
using Mio.Destructive;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics
{
    public abstract class ServerDirective
    {
        private readonly ServerDirectiveKind _directive;

        /// <summary>
        /// False by default. Subclasses that carry text or a URL to show override this with true.
        /// </summary>
        public virtual bool HasUserInteraction => false;

        protected ServerDirective(ServerDirectiveDefinition definition)
        {
            _directive = definition.Directive;
        }

        /// <summary>
        /// Does nothing by default. Directives that only need to be shown leave this as is.
        /// </summary>
        public virtual Task HandleAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Dispatch has two stages. The six kinds that need no payload are matched on Directive
        /// alone, so their definition's type is never checked. All other directives are matched on
        /// the definition's subtype.
        /// </summary>
        public static async Task<ServerDirective> ResolveAsync(ServerDirectiveDefinition definition)
        {
            switch (definition.Directive)
            {
                case ServerDirectiveKind.CheckPassword: return new CheckPasswordServerDirective(definition);
                case ServerDirectiveKind.RenewClient: return new RenewClientServerDirective(definition);
                case ServerDirectiveKind.ForceSynchronizeAll: return new ForceSynchronizeAllServerDirective(definition);
                case ServerDirectiveKind.ForceOutboundSynchronizeAll: return new ForceOutboundSynchronizeAllServerDirective(definition);
                case ServerDirectiveKind.UploadLogs: return new UploadLogsServerDirective(definition);
                case ServerDirectiveKind.UploadData: return new UploadDataServerDirective(definition);
            }

            switch (definition)
            {
                case ForceLogoutServerDirectiveDefinition x: return new ForceLogoutServerDirective(x);
                case RequestChangeEmailAddressServerDirectiveDefinition x: return new RequestChangeEmailAddressServerDirective(x);
                case RequestChangePasswordServerDirectiveDefinition x: return new RequestChangePasswordServerDirective(x);
                case GenericNotificationServerDirectiveDefinition x: return new GenericNotificationServerDirective(x);
                // This is the only case that awaits, because a common or token alert fetches its
                // text from the server.
                case GenericAlertServerDirectiveDefinition x: return await GenericAlertServerDirective.ResolveAsync(x);
                case GenericWebViewServerDirectiveDefinition x: return new GenericWebViewServerDirective(x);
                case OnetimeOutboundSyncOptionsServerDirectiveDefinition x: return new OnetimeOutboundSyncOptionsServerDirective(x);
                default:
                    // The error names the Directive value, since no subtype matched.
                    throw new ArgumentException("Unknown directive: " + definition.Directive, nameof(definition));
            }
        }
    }

    public class CheckPasswordServerDirective : ServerDirective
    {
        public override bool HasUserInteraction => true;

        public CheckPasswordServerDirective(ServerDirectiveDefinition definition) : base(definition)
        {
        }
    }

    public class ForceLogoutServerDirective : ServerDirective
    {
        public override bool HasUserInteraction => true;

        public string Title { get; }
        public string Content { get; }

        public ForceLogoutServerDirective(ForceLogoutServerDirectiveDefinition definition) : base(definition)
        {
            Title = definition.Title;
            Content = definition.Content;
        }
    }

    public class RenewClientServerDirective : ServerDirective
    {
        public RenewClientServerDirective(ServerDirectiveDefinition definition) : base(definition)
        {
        }

        public override Task HandleAsync()
        {
            // The id is read from the user context, so without one nothing is recorded. Otherwise
            // the id is stored under a preference key for later handling.
            if (!GarvivikApplication.Current.HasUserContextInitialized) return Task.CompletedTask;

            var userClientId = GarvivikApplication.Current.UserContext.UserClientId.UnsafeGetValue();
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.RegisteredToRenewUserClient, userClientId);

            return Task.CompletedTask;
        }
    }

    public class ForceSynchronizeAllServerDirective : ServerDirective
    {
        public ForceSynchronizeAllServerDirective(ServerDirectiveDefinition definition) : base(definition)
        {
        }

        public override Task HandleAsync()
        {
            // Only sets a preference flag. The synchronisation itself happens elsewhere, when that
            // flag is read.
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.ForceSynchronizeAll, true);

            return Task.CompletedTask;
        }
    }

    public class ForceOutboundSynchronizeAllServerDirective : ServerDirective
    {
        public ForceOutboundSynchronizeAllServerDirective(ServerDirectiveDefinition definition) : base(definition)
        {
        }

        public override Task HandleAsync()
        {
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.ForceOutboundSynchronizeAll, true);

            return Task.CompletedTask;
        }
    }

    public class RequestChangeEmailAddressServerDirective : ServerDirective
    {
        public override bool HasUserInteraction => true;

        public RequestChangeEmailAddressType Type { get; }
        public string Title { get; }
        public string Content { get; }

        public RequestChangeEmailAddressServerDirective(RequestChangeEmailAddressServerDirectiveDefinition definition) : base(definition)
        {
            Type = definition.Type;
            Title = definition.Title;
            Content = definition.Content;
        }
    }

    public class RequestChangePasswordServerDirective : ServerDirective
    {
        public override bool HasUserInteraction => true;

        public RequestChangePasswordType Type { get; }
        public string Title { get; }
        public string Content { get; }

        public RequestChangePasswordServerDirective(RequestChangePasswordServerDirectiveDefinition definition) : base(definition)
        {
            Type = definition.Type;
            Title = definition.Title;
            Content = definition.Content;
        }
    }
    
    public class GenericNotificationServerDirective : ServerDirective
    {
        public override bool HasUserInteraction => true;

        public NotificationLevel Level { get; }
        public string Message { get; }

        public GenericNotificationServerDirective(GenericNotificationServerDirectiveDefinition definition) : base(definition)
        {
            Level = definition.Level;
            Message = definition.Message;
        }
    }

    public class GenericAlertServerDirective : ServerDirective
    {
        public override bool HasUserInteraction => true;

        public string Title { get; }
        public string Content { get; }

        public GenericAlertServerDirective(GenericAlertServerDirectiveDefinition definition, string title, string content) : base(definition)
        {
            Title = title;
            Content = content;
        }

        /// <summary>
        /// Uses the user context when one is initialized and the parameterless constructor
        /// otherwise, so alerts can be fetched before a user context exists.
        /// </summary>
        internal static GarvivikApiClient NewApiClient()
        {
            return GarvivikApplication.Current.HasUserContextInitialized
                ? new GarvivikApiClient(GarvivikApplication.Current.UserContext)
                : new GarvivikApiClient();
        }

        public static async Task<GenericAlertServerDirective> ResolveAsync(GenericAlertServerDirectiveDefinition definition)
        {
            switch (definition)
            {
                // All three forms become the same directive. Ad hoc alerts carry their text in the
                // definition, while common and token alerts look it up by id or by token.
                case GenericAlertServerDirectiveDefinition.AdHoc x: return new GenericAlertServerDirective(x, x.Title, x.Content);
                case GenericAlertServerDirectiveDefinition.Common x:
                    {
                        var response = await NewApiClient().Application.GetGenericAlertByIdAsync(new GetGenericAlertByIdRequest { AlertId = x.AlertId });
                        return new GenericAlertServerDirective(x, response.Title, response.Content);
                    }
                case GenericAlertServerDirectiveDefinition.Token x:
                    {
                        var response = await NewApiClient().Application.GetGenericAlertByTokenAsync(new GetGenericAlertByTokenRequest { AlertToken = x.AlertToken });
                        return new GenericAlertServerDirective(x, response.Title, response.Content);
                    }
                default:
                    throw new ArgumentException("Unsupported GenericAlert type: " + definition.GetType(), nameof(definition));
            }
        }
    }

    public class GenericWebViewServerDirective : ServerDirective
    {
        public override bool HasUserInteraction => true;

        public string Title { get; }
        public string Url { get; }

        public GenericWebViewServerDirective(GenericWebViewServerDirectiveDefinition definition) : base(definition)
        {
            Title = definition.Title;
            Url = definition.Url;
        }
    }

    public class UploadLogsServerDirective : ServerDirective
    {
        public UploadLogsServerDirective(ServerDirectiveDefinition definition) : base(definition)
        {
        }

        public override async Task HandleAsync()
        {
            // Flushing happens before the context check, so buffered log output reaches the files
            // even when nothing is uploaded.
            Logger.FlushLog();

            if (!GarvivikApplication.Current.HasUserContextInitialized) return;
            var userContext = GarvivikApplication.Current.UserContext;

            // Each file is read and sent in its own request, named by its file name without the
            // extension.
            foreach (var file in GarvivikApplication.Current.Directories.Logs.EnumerateFiles("*"))
            {
                try
                {
                    var request = new UploadLogsRequest
                    {
                        FileName = file.NameWithoutExtension,
                        Content = await File.ReadAllTextAsync(file.AsDestructive().FullName),
                    };
                    await new GarvivikApiClient(userContext).Application.UploadLogsAsync(request);
                }
                catch (Exception)
                {
                    // A failure reading or uploading one file skips only that file; the rest are
                    // still tried, and no error reaches the caller.
                    continue;
                }
            }
        }
    }

    public class UploadDataServerDirective : ServerDirective
    {
        public UploadDataServerDirective(ServerDirectiveDefinition definition) : base(definition)
        {
        }

        public override async Task HandleAsync()
        {
            // Flushes buffered log output before the archive is built.
            Logger.FlushLog();

            if (!GarvivikApplication.Current.HasUserContextInitialized) return;
            var userContext = GarvivikApplication.Current.UserContext;

            var archive = await GarvivikApplication.Current.CreateApplicationDataArchiveForReportAsync();
            await UploadAsync(userContext, archive);
        }

        private async Task UploadAsync(IUserContext userContext, byte[] archive)
        {
            // The archive is sent as one multipart part named "archive" with the file name
            // "data.zip".
            var content = new MultipartFormDataContent
            {
                { new ByteArrayContent(archive), "archive", "data.zip" },
            };

            await new GarvivikApiClient(userContext).Application.UploadDataAsync(content);
        }
    }

    public class OnetimeOutboundSyncOptionsServerDirective : ServerDirective
    {
        /// <summary>
        /// Set once from the definition and read only by HandleAsync.
        /// </summary>
        private OutboundSyncOptions Options { get; }

        public OnetimeOutboundSyncOptionsServerDirective(OnetimeOutboundSyncOptionsServerDirectiveDefinition definition) : base(definition)
        {
            Options = definition.Options;
        }

        public override Task HandleAsync()
        {
            // Adds the options to the application's preferences storage and does nothing else
            // here.
            PreferencesStorage.AddOnetimeOutboundSyncOptions(GarvivikApplication.Current.PreferencesStorage, Options);
            return Task.CompletedTask;
        }
    }
}
