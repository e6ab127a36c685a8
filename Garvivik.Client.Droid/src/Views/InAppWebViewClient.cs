/*
 * A WebViewClientCompat that holds the web contents, an action handler, and callbacks for network
 * errors, plan purchase, the payload, closing the indicator and closing the web view.
 */
using System;
using Android.Webkit;
using Android.Net;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Views.Components;
using AndroidX.WebKit;


namespace Garvivik.Client.Droid.Views
{
    internal class InAppWebViewClient : WebViewClientCompat
    {
        readonly ViewModels.WebContentsViewModel.IWebContents _content;
        readonly IWebContentsActionHandler _handler;
        readonly Action _networkErrorCallback;
        readonly Action<string> _purchasePlan;
        readonly Func<string> _getPayload;
        readonly Action _closeIndicator;
        readonly Action _closeWebViewCallback;
    }
}
