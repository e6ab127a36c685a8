/*
 * Routes an incoming deep link by the second segment of its path. HandleLink first asks
 * GetOutsiderTransitionArgs for arguments that open a screen (theme or stamp shop detail,
 * information contents, or an in-app web page) and starts that transition. If none applies,
 * TryHandleLink tries the routes that open no screen of their own: the store listing, a plain app
 * launch, or a broadcast. The result tells whether either step recognized the link.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using JetBrains.Annotations;
using Garvivik.Client.Droid.BroadcastReceivers;
using static Garvivik.Client.Droid.ViewModels.WebContentsViewModel;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using Application = Android.App.Application;

namespace Garvivik.Client.Droid
{
    /// <summary>
    /// ディープリンク時のリンク先別のトランジット処理を定義するクラスです。
    /// </summary>
    public static class UniversalLinksHandler
    {
        private const string _playStorePackage
            = "com.android.vending";

        private const string _playStoreUrl
            = "https://play.google.com/store/apps/details?id=";

        public static bool HandleLink([NotNull] Uri uri)
        {
            // Splits into at most three non-empty parts, so the third keeps any further slashes:
            // "/x/inappweb/a.garvivik.com/p/q" gives ["x", "inappweb", "a.garvivik.com/p/q"]; the
            // first segment is never examined.
            var path = uri.LocalPath.Split('/', 3, StringSplitOptions.RemoveEmptyEntries);
            var args = GetOutsiderTransitionArgs(path);
            var handled = args != null;
            // handled is true as soon as arguments were built, whatever TransitIfPossible then
            // does.
            if (handled)
                args.TransitIfPossible(Application.Context);
            else
                handled = TryHandleLink(path);
            return handled;
        }

        [CanBeNull]
        public static OutsiderTransitionArgs GetOutsiderTransitionArgs([NotNull] IReadOnlyList<string> args)
        {
            // With fewer than two segments there is no route name at index 1.
            if (args.Count < 2)
                return null;
            switch (args[1])
            {
                case "theme":
                    // A missing or non-integer id breaks to the final null, and TryHandleLink has
                    // no case for "theme", so such a link is reported as not handled; "stamp"
                    // behaves the same way.
                    if (args.Count > 2
                        && int.TryParse(args[2], out var themeId))
                    {
                        var themeArgs = new ThemeShopDetailActivity.Args(new ThemeCommodityId(themeId), true);
                        return OutsiderTransitionArgs.Create(themeArgs);
                    }
                    break;

                case "stamp":
                    if (args.Count > 2
                        && int.TryParse(args[2], out int stampSetId))
                    {
                        var stampArgs = new StampShopDetailActivity.Args(new StampSetCommodityId(stampSetId), true);
                        return OutsiderTransitionArgs.Create(stampArgs);
                    }
                    break;

                case "info":
                    // "info" needs no id; any third segment is ignored.
                    var infoArgs = new WebContentsActivity.Args(new InformationContents());
                    return OutsiderTransitionArgs.Create(infoArgs);

                case "inappweb":
                    if (args.Count > 2 && Regex.IsMatch(args[2], @"^(?:[A-Za-z0-9_-]+\.)+garvivik\.(com|io)/.*"))
                    {
                        // The https scheme is always prepended, so the path segment carries the
                        // host and path without a scheme.
                        var contents = new GenericWebViewContents("https://" + args[2]);
                        var webArgs = new WebContentsActivity.Args(contents);
                        return OutsiderTransitionArgs.Create(webArgs);
                    }
                    break;
            }
            return null;
        }

        private static bool TryHandleLink(IReadOnlyList<string> args)
        {
            if (args.Count < 2)
                return false;
            switch (args[1])
            {
                case "write-review":
                    // NewTask is required because the activity is started from
                    // Application.Context, which is not an activity context.
                    var writeReviewIntent = new Intent(Intent.ActionView);
                    writeReviewIntent.SetPackage(_playStorePackage);
                    writeReviewIntent.AddFlags(ActivityFlags.NewTask);
                    // The running app's own package name becomes the id query value, so the store
                    // opens this app's listing.
                    writeReviewIntent.SetData(Android.Net.Uri.Parse(_playStoreUrl + Application.Context.PackageName));
                    Application.Context.StartActivity(writeReviewIntent);
                    return true;

                case "request-review":
                    // 何もしないでアプリを開く
                    return true;

                case "inapp_share":
                    // An explicit broadcast addressed by component to the BringToFrontTransit
                    // class.
                    var inappReviewIntent = new Intent().SetComponent(new ComponentName(Application.Context, Java.Lang.Class.FromType(typeof(BringToFrontTransit))));
                    // intentじゃなくBroadCastで開く
                    Application.Context.SendBroadcast(inappReviewIntent);
                    return true;
            }
            return false;
        }
    }
}
