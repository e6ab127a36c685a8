// Stands in for the Android host: Android.Webkit of Mono.Android. A WebView keeps the URL or
// content it was asked to load and its clients; there is no browser engine, nothing is fetched.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Webkit
{
    [Register("android/webkit/WebView", DoNotGenerateAcw = true)]
    public class WebView : Android.Widget.AbsoluteLayout
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Url { get; private set; }
        public string OriginalUrl { get; private set; }
        public string LoadedData { get; private set; }

        public virtual void LoadUrl(string url) { Url = OriginalUrl = url; LoadedData = null; }
        public virtual void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders) => LoadUrl(url);
        public virtual void LoadData(string data, string mimeType, string encoding) { LoadedData = data; Url = "about:blank"; }
        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { LoadedData = data; Url = baseUrl; }
        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }
        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public string Title { get; private set; }
        public int Progress { get; private set; }
        public bool CanGoBack() => false;
        public void GoBack() { }
        public void Reload() { }
        public void Destroy() { }
        public void ClearCache(bool includeDiskFiles) { }
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => resultCallback?.OnReceiveValue(null);
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
    }

    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        string Method { get; }
        IDictionary<string, string> RequestHeaders { get; }
    }

    [Register("android/webkit/WebResourceResponse", DoNotGenerateAcw = true)]
    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, System.IO.Stream data) { MimeType = mimeType; Encoding = encoding; Data = data; }
        public WebResourceResponse(string mimeType, string encoding, int statusCode, string reasonPhrase, IDictionary<string, string> responseHeaders, System.IO.Stream data) : this(mimeType, encoding, data) { StatusCode = statusCode; ReasonPhrase = reasonPhrase; ResponseHeaders = responseHeaders; }
        public int StatusCode { get; private set; } = 200;
        public string ReasonPhrase { get; private set; } = "OK";
        public IDictionary<string, string> ResponseHeaders { get; set; }
        public string MimeType { get; set; }
        public string Encoding { get; set; }
        public System.IO.Stream Data { get; set; }
    }
}

namespace Android.Widget
{
    public class AbsoluteLayout : Android.Views.ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
        public AbsoluteLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected AbsoluteLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;
    }

    public abstract class WebResourceError : Java.Lang.Object
    {
        public abstract ClientError ErrorCode { get; }
        public abstract Java.Lang.ICharSequence Description { get; }
    }

    public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8, FailedSslHandshake = -11 }

    public class SslErrorHandler : Java.Lang.Object
    {
        public bool? Proceeded { get; private set; }
        public virtual void Proceed() => Proceeded = true;
        public virtual void Cancel() => Proceeded = false;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool SupportZoom { get; set; }
        public CacheModes CacheMode { get; set; }
    }

    public enum CacheModes { Default = -1, Normal = 0, CacheElseNetwork = 1, NoCache = 2, CacheOnly = 3 }

    public sealed class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();
        readonly Dictionary<string, string> cookies = new();
    }

    public interface IValueCallback : IJavaObject { void OnReceiveValue(Java.Lang.Object value); }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object
    {
        public SslError(int error, string url) { PrimaryError = error; Url = url; }
        public int PrimaryError { get; }
        public string Url { get; }
    }
}
