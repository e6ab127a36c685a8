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
