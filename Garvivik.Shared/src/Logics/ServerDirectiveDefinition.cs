/*
 * Turns a header value of the form "Name arg1 arg2" into a directive object. The first token is
 * parsed as a ServerDirectiveKind, and the remaining tokens are passed to that kind's own Parse
 * method. A name that does not parse becomes an UnknownServerDirectiveDefinition, and a recognised
 * kind without a dedicated parser becomes a SimpleServerDirectiveDefinition that keeps its raw
 * arguments.
 */
using System;
using System.Linq;

using Garvivik.Shared.Linq;

namespace Garvivik.Shared.Logics
{
    public abstract class ServerDirectiveDefinition
    {
        public static ServerDirectiveDefinition Parse(string headerValue)
        {
            // Splits on single spaces. "ForceLogout a b" gives the kind "ForceLogout" and the args
            // ["a", "b"]; doubled spaces yield empty arguments, and an empty header yields one
            // empty token, which fails to parse.
            var split = headerValue.Split(' ');
            var args = split.Skip(1).ToArray();

            if (!Enum.TryParse(split[0], out ServerDirectiveKind directive))
            {
                return new UnknownServerDirectiveDefinition(split[0], args);
            }

            switch (directive)
            {
                case ServerDirectiveKind.ForceLogout:
                    return ForceLogoutServerDirectiveDefinition.Parse(args);

                case ServerDirectiveKind.RequestChangeEmailAddress:
                    return RequestChangeEmailAddressServerDirectiveDefinition.Parse(args);

                case ServerDirectiveKind.RequestChangePassword:
                    return RequestChangePasswordServerDirectiveDefinition.Parse(args);

                case ServerDirectiveKind.GenericNotification:
                    return GenericNotificationServerDirectiveDefinition.Parse(args);

                case ServerDirectiveKind.GenericAlert:
                    // This parser can return null, in which case the result falls back to Unknown
                    // with the original name and args; the cast gives both sides of ?? a common
                    // type.
                    return (ServerDirectiveDefinition)GenericAlertServerDirectiveDefinition.Parse(args)
                            ?? new UnknownServerDirectiveDefinition(split[0], args);

                case ServerDirectiveKind.GenericWebView:
                    return GenericWebViewServerDirectiveDefinition.Parse(args);

                case ServerDirectiveKind.OnetimeOutboundSyncOptions:
                    return OnetimeOutboundSyncOptionsServerDirectiveDefinition.Parse(args);

                default:
                    return new SimpleServerDirectiveDefinition(directive, args);
            }
        }

        public abstract ServerDirectiveKind Directive { get; }
    }

    public class UnknownServerDirectiveDefinition : ServerDirectiveDefinition
    {
        readonly string _directiveName;
        readonly string[] _args;

        /// <summary>
        /// Unknown directives report the enum's zero value, since they have no parsed kind.
        /// </summary>
        public override ServerDirectiveKind Directive => default;

        public UnknownServerDirectiveDefinition(string directive, params string[] args)
        {
            _directiveName = directive;
            _args = args;
        }
    }

    public class SimpleServerDirectiveDefinition : ServerDirectiveDefinition
    {
        readonly string[] _args;

        public override ServerDirectiveKind Directive { get; }

        public SimpleServerDirectiveDefinition(ServerDirectiveKind directive, params string[] args)
        {
            Directive = directive;
            _args = args;
        }
    }

}
