// Stands in for the Android host: Android.Webkit of Mono.Android. A WebView keeps the URL or
// content it was asked to load and its clients; there is no browser engine: an http(s) or asset page,
// or loaded data, is shown as its text and links (child text views, a link's tap goes to the client).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Runtime;

namespace Android.Webkit
{
    /// <summary>Extension and MIME type lookups over a table of the common types.</summary>
    public class MimeTypeMap : Java.Lang.Object
    {
        static readonly Dictionary<string, string> types = new(StringComparer.Ordinal)
        {
            ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["webp"] = "image/webp",
            ["bmp"] = "image/x-ms-bmp", ["heic"] = "image/heic", ["heif"] = "image/heif", ["svg"] = "image/svg+xml",
            ["mp4"] = "video/mp4", ["3gp"] = "video/3gpp", ["webm"] = "video/webm", ["mov"] = "video/quicktime",
            ["mp3"] = "audio/mpeg", ["m4a"] = "audio/mpeg", ["ogg"] = "audio/ogg", ["wav"] = "audio/x-wav", ["aac"] = "audio/aac",
            ["txt"] = "text/plain", ["html"] = "text/html", ["htm"] = "text/html", ["css"] = "text/css", ["csv"] = "text/comma-separated-values",
            ["json"] = "application/json", ["xml"] = "text/xml", ["pdf"] = "application/pdf", ["zip"] = "application/zip",
            ["js"] = "application/javascript", ["ttf"] = "application/x-font-ttf", ["otf"] = "font/otf",
        };

        MimeTypeMap() { }
        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        /// <summary>The extension of the URL's last path segment (query and fragment dropped), or "" when it has none or odd characters.</summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            var end = url.IndexOfAny(new[] { '#', '?' });
            if (end >= 0) url = url.Substring(0, end);
            var name = url.Substring(url.LastIndexOf('/') + 1);
            if (name.Length == 0 || !System.Text.RegularExpressions.Regex.IsMatch(name, @"^[a-zA-Z_0-9\.\-\(\)\%]+$")) return "";
            var dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : "";
        }

        public bool HasExtension(string extension) => !string.IsNullOrEmpty(extension) && types.ContainsKey(extension);
        public string GetMimeTypeFromExtension(string extension) => !string.IsNullOrEmpty(extension) && types.TryGetValue(extension, out var t) ? t : null;
        public bool HasMimeType(string mimeType) => GetExtensionFromMimeType(mimeType) != null;
        public string GetExtensionFromMimeType(string mimeType)
        {
            foreach (var kv in types) if (kv.Value == mimeType) return kv.Key;
            return null;
        }
    }

    [Register("android/webkit/WebView", DoNotGenerateAcw = true)]
    public class WebView : Android.Widget.AbsoluteLayout
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Url { get; private set; }
        public string OriginalUrl { get; private set; }
        public string LoadedData { get; private set; }

        static readonly System.Net.Http.HttpClient http = new() { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>Keeps the URL (the back list gets it); an http(s) or asset page is fetched and shown (the client gets an error when it can't be
        /// had); as the load ends, the client is told the page finished (posted to the main looper).</summary>
        public virtual void LoadUrl(string url)
        {
            if (history.Count == 0 || history[^1] != url) history.Add(url);
            Load(url);
        }

        /// <summary>The URLs loaded, oldest first (the page showing last), as the back list of a WebView.</summary>
        readonly List<string> history = new();

        void Load(string url)
        {
            Url = OriginalUrl = url; LoadedData = null;
            var main = new Android.OS.Handler(Android.OS.Looper.MainLooper);
            const string assets = "file:///android_asset/";
            if (!(url ?? "").StartsWith("http", StringComparison.OrdinalIgnoreCase) && !(url ?? "").StartsWith(assets))
            { main.Post(() => WebViewClient?.OnPageFinished(this, url)); return; }
            System.Threading.Tasks.Task.Run(async () =>
            {
                string html = null;
                try { html = url.StartsWith(assets) ? await new System.IO.StreamReader(Context.Assets.Open(url.Substring(assets.Length))).ReadToEndAsync() : await http.GetStringAsync(url); }
                catch (Exception e) when (e is System.Net.Http.HttpRequestException or System.Threading.Tasks.TaskCanceledException or System.IO.IOException) { }
                main.Post(() =>
                {
                    if (Url == url) Show(html);
                    // Any failed fetch, an HTTP error status included (GetStringAsync throws on
                    // one), reaches OnReceivedError here with the same connect error and
                    // description. Android's WebView instead shows the server's error page and
                    // reports the status through OnReceivedHttpError, keeping OnReceivedError for
                    // loads that fail.
                    if (html == null) WebViewClient?.OnReceivedError(this, new ResourceRequest(url), new LoadError());
                    WebViewClient?.OnPageFinished(this, url);
                });
            });
        }

        /// <summary>The page's body as text views, a block (paragraph, item, heading) each; a link is a view of its own.</summary>
        void Show(string html)
        {
            RemoveAllViews();
            var body = Regex.Replace(html ?? "", @"^.*<body[^>]*>|</body>.*$|<(head|script|style)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            foreach (var part in Regex.Split(body, @"(<a\s[^>]*>.*?</a>)|</?(?:p|div|li|tr|h\d|br)\b[^>]*>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                var text = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(part, "<[^>]+>", " "), @"\s+", " ")).Trim();
                if (text.Length == 0) continue;
                var view = new Android.Widget.TextView(Context) { Text = text };
                if (Regex.Match(part, @"^<a\s[^>]*href=[""']([^""']*)", RegexOptions.IgnoreCase) is { Success: true } link)
                    view.Click += (_, _) => Open(System.Net.WebUtility.HtmlDecode(link.Groups[1].Value));
                AddView(view);
            }
        }

        /// <summary>A tapped link: the client may take it (by the request, as from API 24, where its client has that
        /// form), else the page it names loads.</summary>
        void Open(string href)
        {
            var url = System.Uri.TryCreate(href, UriKind.Absolute, out _) ? href : new System.Uri(new System.Uri(Url), href).ToString();
            var taken = WebViewClient?.ShouldOverrideUrlLoading(this, new ResourceRequest(url)) == true;
            if (!taken) LoadUrl(url);
        }

        /// <summary>A page that could not be had, as a failed connection.</summary>
        sealed class LoadError : WebResourceError
        {
            public override ClientError ErrorCode => ClientError.Connect;
            public override Java.Lang.ICharSequence Description => new Java.Lang.String("net::ERR_CONNECTION_REFUSED");
        }

        sealed class ResourceRequest : Java.Lang.Object, IWebResourceRequest
        {
            public ResourceRequest(string url) => Url = Android.Net.Uri.Parse(url);
            public Android.Net.Uri Url { get; }
            public bool IsForMainFrame => true;
            public string Method => "GET";
            public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
        }
        /// <summary>
        /// The extra headers are dropped here, where Android sends them with the request.
        /// </summary>
        public virtual void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders) => LoadUrl(url);
        /// <summary>
        /// Here the mimeType and encoding are ignored, the back list is left alone and no
        /// OnPageFinished follows. Android's WebView renders the data by its type and tells its
        /// client the load finished.
        /// </summary>
        public virtual void LoadData(string data, string mimeType, string encoding) { LoadedData = data; Url = "about:blank"; Show(data); }
        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { LoadedData = data; Url = baseUrl; Show(data); }
        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }
        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        /// <summary>
        /// This stub never sets Title or Progress, so they stay null and zero. Android's WebView
        /// takes the title from the page and the progress from the load.
        /// </summary>
        public string Title { get; private set; }
        public int Progress { get; private set; }
        public bool CanGoBack() => history.Count > 1;
        public void GoBack() { if (CanGoBack()) { history.RemoveAt(history.Count - 1); Load(history[^1]); } }
        /// <summary>
        /// Reload does nothing in this stub, where Android's reloads the current page.
        /// </summary>
        public void Reload() { }
        public void Destroy() { }
        public void ClearCache(bool includeDiskFiles) { }
        /// <summary>
        /// The callback gets null at once, on the calling thread, and the script never runs.
        /// Android runs the script in the page and later delivers its result on the main thread as
        /// a JSON string.
        /// </summary>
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
        /// <summary>The request form (API 24): by default the URL form decides.</summary>
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url?.ToString());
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
