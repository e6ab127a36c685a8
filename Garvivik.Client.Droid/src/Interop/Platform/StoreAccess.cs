/*
 * Builds intents for an app's store listing. One opens the listing directly in the store app; the
 * other shares a localized message containing this app's listing link.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;

namespace Garvivik.Client.Droid.Interop.Platform
{
    public static class StoreAccess
    {
        private const string _playStorePackage = "com.android.vending";
        private const string _playStoreUrl = "https://play.google.com/store/apps/details?id=";
        private const string _appPassUrl = "mma://app?id=";

        public static Intent GetOpenStoreIntentAsync(string packageName, string? overrideUri = null)
        {
            var intent = new Intent(Intent.ActionView);
            // A non-blank override replaces the whole URL; null or whitespace gives the store URL
            // followed by packageName.
            var url = string.IsNullOrWhiteSpace(overrideUri) ? _playStoreUrl + packageName : overrideUri;
            intent.SetPackage(_playStorePackage);
            intent.SetData(Android.Net.Uri.Parse(url));
            return intent;
        }

        public static Intent GetRecommendToFriendsIntent(Infrastructures.IStringResourceResolver resolver)
        {
            var payload = new SharingPayload(null, string.Format(resolver.Resolve(Resource.String.share_app), _playStoreUrl + Application.Context.PackageName), null);
            return payload.ToIntent();
        }
    }
}
