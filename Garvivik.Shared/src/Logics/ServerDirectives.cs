/*
 * Turns the positional string arguments of a server directive into typed, read-only definition
 * objects, one class per directive kind, each reporting its kind through the overridden Directive
 * property. Each class has a static Parse that reads arguments by index, decodes Base64 text
 * fields as UTF-8, and parses enum or integer fields before handing the results to a constructor
 * that only stores them. Generic alerts take two steps: the base Parse picks a nested subclass
 * from the first argument, and that subclass's parser checks the first argument again and reads
 * the rest.
 */
using System;
using System.Text;

using JetBrains.Annotations;

namespace Garvivik.Shared.Logics
{
#pragma warning disable 1591
    /// <summary>
    /// Directive that carries an optional title and content. Both are null when the arguments did
    /// not supply them.
    /// </summary>
    public class ForceLogoutServerDirectiveDefinition : ServerDirectiveDefinition
    {
        public override ServerDirectiveKind Directive => ServerDirectiveKind.ForceLogout;

        public string Title { get; }

        public string Content { get; }

        /// <summary>
        /// The default arguments let Parse build the text-less variant with an empty call. No value
        /// is checked or copied here.
        /// </summary>
        public ForceLogoutServerDirectiveDefinition(string title = null, string content = null)
        {
            Title = title;
            Content = content;
        }

        /// <summary>
        /// The title and content are optional. Both are decoded only when at least two arguments
        /// are present; with zero or one argument, both stay null.
        /// </summary>
        public static ForceLogoutServerDirectiveDefinition Parse(string[] args)
        {
            // Example: one argument gives a definition with null title and content. Three
            // arguments decode only args[0] and args[1], and the third is ignored.
            if (args.Length > 1)
            {
                // Convert.FromBase64String throws FormatException on text that is not valid
                // Base64, so a bad title fails the whole parse before content is read.
                var title = Encoding.UTF8.GetString(Convert.FromBase64String(args[0]));
                var content = Encoding.UTF8.GetString(Convert.FromBase64String(args[1]));
                return new ForceLogoutServerDirectiveDefinition(title, content);
            }
            return new ForceLogoutServerDirectiveDefinition();
        }
    }

    /// <summary>
    /// Holds the request type along with its decoded title and content. All three come from the
    /// positional arguments in Parse.
    /// </summary>
    public class RequestChangeEmailAddressServerDirectiveDefinition : ServerDirectiveDefinition
    {
        public override ServerDirectiveKind Directive => ServerDirectiveKind.RequestChangeEmailAddress;

        public RequestChangeEmailAddressType Type { get; }

        public string Title { get; }

        public string Content { get; }

        /// <summary>
        /// NotNull is only an annotation for analysis tools. Nothing here rejects a null title or
        /// content at runtime.
        /// </summary>
        public RequestChangeEmailAddressServerDirectiveDefinition(RequestChangeEmailAddressType type, [NotNull] string title, [NotNull] string content)
        {
            Type = type;
            Title = title;
            Content = content;
        }

        /// <summary>
        /// Expects three arguments: a type, a Base64 title and a Base64 content. Fewer arguments
        /// throw IndexOutOfRangeException, and bad Base64 throws FormatException.
        /// </summary>
        public static RequestChangeEmailAddressServerDirectiveDefinition Parse(string[] args)
        {
            // An unparseable type falls back to Prohibited instead of failing the whole directive.
            var type = Enum.TryParse(args[0], out RequestChangeEmailAddressType x) ? x : RequestChangeEmailAddressType.Prohibited;
            // Title and content are at fixed positions 1 and 2, after the type at position 0.
            var title = Encoding.UTF8.GetString(Convert.FromBase64String(args[1]));
            var content = Encoding.UTF8.GetString(Convert.FromBase64String(args[2]));

            return new RequestChangeEmailAddressServerDirectiveDefinition(type, title, content);
        }
    }

    public class RequestChangePasswordServerDirectiveDefinition : ServerDirectiveDefinition
    {
        public override ServerDirectiveKind Directive => ServerDirectiveKind.RequestChangePassword;

        public RequestChangePasswordType Type { get; }

        public string Title { get; }

        public string Content { get; }

        public RequestChangePasswordServerDirectiveDefinition(RequestChangePasswordType type, [NotNull] string title, [NotNull] string content)
        {
            Type = type;
            Title = title;
            Content = content;
        }

        /// <summary>
        /// Uses the same argument layout as the email-address request: the type, then the Base64
        /// title, then the Base64 content. Fewer than three arguments throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static RequestChangePasswordServerDirectiveDefinition Parse(string[] args)
        {
            // An unparseable type falls back to Prohibited, as in the email-address request.
            var type = Enum.TryParse(args[0], out RequestChangePasswordType x) ? x : RequestChangePasswordType.Prohibited;
            var title = Encoding.UTF8.GetString(Convert.FromBase64String(args[1]));
            var content = Encoding.UTF8.GetString(Convert.FromBase64String(args[2]));

            return new RequestChangePasswordServerDirectiveDefinition(type, title, content);
        }
    }

    /// <summary>
    /// Notification with a severity level and a single decoded message.
    /// </summary>
    public class GenericNotificationServerDirectiveDefinition : ServerDirectiveDefinition
    {
        public override ServerDirectiveKind Directive => ServerDirectiveKind.GenericNotification;

        public NotificationLevel Level { get; }

        public string Message { get; }

        public GenericNotificationServerDirectiveDefinition(NotificationLevel level, [NotNull] string message)
        {
            Level = level;
            Message = message;
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here, so a level name that differs only in letter case
        /// falls back to Critical.
        /// </summary>
        public static GenericNotificationServerDirectiveDefinition Parse(string[] args)
        {
            // An unknown level is treated as Critical. Two arguments are required, and the message is
            // Base64-encoded UTF-8.
            var level = Enum.TryParse(args[0], out NotificationLevel x) ? x : NotificationLevel.Critical;
            // The message must be the second argument. A missing one throws
            // IndexOutOfRangeException, and invalid Base64 throws FormatException.
            var message = Encoding.UTF8.GetString(Convert.FromBase64String(args[1]));
            return new GenericNotificationServerDirectiveDefinition(level, message);
        }
    }

    /// <summary>
    /// Base class for the alert variants. Each nested subclass inherits the same Directive value,
    /// so callers tell the variants apart by their runtime type, not by Directive.
    /// </summary>
    public abstract class GenericAlertServerDirectiveDefinition : ServerDirectiveDefinition
    {
        public override ServerDirectiveKind Directive => ServerDirectiveKind.GenericAlert;

        /// <summary>
        /// Returns null when args[0] is not a GenericAlertType or has no case below. Each
        /// sub-parser checks args[0] again and throws if it does not match.
        /// </summary>
        public static GenericAlertServerDirectiveDefinition Parse(string[] args)
        {
            // Enum.TryParse also accepts numeric strings. For example, "99" parses even when no
            // member has that value, and it then reaches the default branch below and returns
            // null.
            if (!Enum.TryParse(args[0], out GenericAlertType type))
            {
                return null;
            }

            // Each case passes the whole array, including args[0], so the sub-parsers read their
            // own fields from index 1 onward.
            switch (type)
            {
                case GenericAlertType.AdHoc:
                    return AdHoc.ParseAdHoc(args);

                case GenericAlertType.Common:
                    return Common.ParseCommon(args);

                case GenericAlertType.Token:
                    return Token.ParseToken(args);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Alert whose title and content are sent inline as Base64 text in args[1] and args[2].
        /// </summary>
        public class AdHoc : GenericAlertServerDirectiveDefinition
        {
            public string Title { get; }

            public string Content { get; }

            public AdHoc(string title, string content)
            {
                Title = title;
                Content = content;
            }

            /// <summary>
            /// The repeated type check lets this parser be called directly, without going through
            /// the base Parse, and still reject arguments meant for another variant.
            /// </summary>
            public static AdHoc ParseAdHoc(string[] args)
            {
                if (!Enum.TryParse(args[0], out GenericAlertType type)
                    || type != GenericAlertType.AdHoc)
                {
                    throw new ArgumentException($"1 番目の引数は {GenericAlertType.AdHoc} でなければなりません。", nameof(args));
                }

                var title = Encoding.UTF8.GetString(Convert.FromBase64String(args[1]));
                var content = Encoding.UTF8.GetString(Convert.FromBase64String(args[2]));

                return new AdHoc(title, content);
            }
        }

        /// <summary>
        /// Alert identified only by a number, which is wrapped in GenericAlertId.
        /// </summary>
        public class Common : GenericAlertServerDirectiveDefinition
        {
            public GenericAlertId AlertId { get; }

            public Common(GenericAlertId alertId)
            {
                AlertId = alertId;
            }

            /// <summary>
            /// Expects exactly the layout "Common", then a decimal id. Text in args[1] that is not
            /// a valid int throws FormatException or OverflowException.
            /// </summary>
            public static Common ParseCommon(string[] args)
            {
                if (!Enum.TryParse(args[0], out GenericAlertType type)
                    || type != GenericAlertType.Common)
                {
                    throw new ArgumentException($"1 番目の引数は {GenericAlertType.Common} でなければなりません。", nameof(args));
                }

                // int.Parse throws on text that is not a number, so a malformed id fails the whole
                // directive.
                var alertId = new GenericAlertId(int.Parse(args[1]));

                return new Common(alertId);
            }
        }

        /// <summary>
        /// Alert that carries a single token built from the second argument.
        /// </summary>
        public class Token : GenericAlertServerDirectiveDefinition
        {
            public GenericAlertToken AlertToken { get; }

            public Token(GenericAlertToken alertToken)
            {
                AlertToken = alertToken;
            }

            /// <summary>
            /// Like the other sub-parsers, this throws ArgumentException when args[0] names a
            /// different alert type, and IndexOutOfRangeException when args[1] is missing.
            /// </summary>
            public static Token ParseToken(string[] args)
            {
                if (!Enum.TryParse(args[0], out GenericAlertType type)
                    || type != GenericAlertType.Token)
                {
                    throw new ArgumentException($"1 番目の引数は {GenericAlertType.Token} でなければなりません。", nameof(args));
                }

                // The token is taken as plain text, without Base64 decoding.
                var alertToken = new GenericAlertToken(args[1]);

                return new Token(alertToken);
            }
        }
    }

    /// <summary>
    /// Directive that asks for a titled web view of a given address.
    /// </summary>
    public class GenericWebViewServerDirectiveDefinition : ServerDirectiveDefinition
    {
        public override ServerDirectiveKind Directive => ServerDirectiveKind.GenericWebView;

        public string Title { get; }

        public string Url { get; }

        /// <summary>
        /// Stores both values without any checks. Parse always supplies a decoded title and the raw
        /// second argument.
        /// </summary>
        public GenericWebViewServerDirectiveDefinition(string title, string url)
        {
            Title = title;
            Url = url;
        }

        /// <summary>
        /// Only the title is Base64-encoded. The URL is used verbatim, because a URL carries no
        /// spaces.
        /// </summary>
        public static GenericWebViewServerDirectiveDefinition Parse(string[] args)
        {
            var title = Encoding.UTF8.GetString(Convert.FromBase64String(args[0]));
            // No Uri parsing happens here, so any string in args[1] becomes the Url.
            var url = args[1];
            return new GenericWebViewServerDirectiveDefinition(title, url);
        }
    }

    /// <summary>
    /// Directive that carries one set of outbound sync options.
    /// </summary>
    public class OnetimeOutboundSyncOptionsServerDirectiveDefinition : ServerDirectiveDefinition
    {
        public override ServerDirectiveKind Directive => ServerDirectiveKind.OnetimeOutboundSyncOptions;

        public OutboundSyncOptions Options { get; }

        public OnetimeOutboundSyncOptionsServerDirectiveDefinition(OutboundSyncOptions options)
        {
            Options = options;
        }

        /// <summary>
        /// args[0] must be a decimal integer. For example, "3" yields an OutboundSyncOptions whose
        /// underlying value is 3, while "abc" throws FormatException.
        /// </summary>
        public static OnetimeOutboundSyncOptionsServerDirectiveDefinition Parse(string[] args)
        {
            // The integer is cast straight to the enum, so values that match no member, or
            // combinations of members, pass through unchecked.
            var options = (OutboundSyncOptions)int.Parse(args[0]);
            return new OnetimeOutboundSyncOptionsServerDirectiveDefinition(options);
        }
    }
#pragma warning restore 1591
}
