// Stands in for the Android host: Android.Net of Mono.Android (Uri over System.Uri).
using System;
using Android.Runtime;

namespace Android.Net
{
    [Register("android/net/Uri", DoNotGenerateAcw = true)]
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        public abstract string Scheme { get; }
        public abstract string Host { get; }
        public abstract string Path { get; }
        public abstract string Query { get; }
        public abstract string Fragment { get; }
        public abstract string GetQueryParameter(string key);
        public string SchemeSpecificPart { get { var s = ToString(); var i = s.IndexOf(':'); var r = i < 0 ? s : s.Substring(i + 1); var h = r.IndexOf('#'); return System.Uri.UnescapeDataString(h < 0 ? r : r.Substring(0, h)); } }
        public static Uri FromParts(string scheme, string ssp, string fragment) => Parse(scheme + ":" + System.Uri.EscapeDataString(ssp ?? "") + (fragment == null ? "" : "#" + System.Uri.EscapeDataString(fragment)));
        public Builder BuildUpon() => new Builder(ToString());

        public sealed class Builder : Java.Lang.Object
        {
            string scheme, authority, path = "", fragment;
            readonly System.Collections.Generic.List<string> query = new();
            public Builder() { }
            internal Builder(string uri)
            {
                if (System.Uri.TryCreate(uri, UriKind.Absolute, out var u))
                {
                    scheme = u.Scheme; authority = u.Authority; path = u.AbsolutePath;
                    if (u.Query.Length > 1) query.AddRange(u.Query.Substring(1).Split('&'));
                    if (u.Fragment.Length > 1) fragment = u.Fragment.Substring(1);
                }
                else path = uri;
            }
            public Builder Scheme(string s) { scheme = s; return this; }
            public Builder Authority(string a) { authority = a; return this; }
            public Builder Path(string p) { path = p; return this; }
            public Builder AppendPath(string segment) { path = path.TrimEnd('/') + "/" + System.Uri.EscapeDataString(segment); return this; }
            public Builder AppendQueryParameter(string key, string value) { query.Add(System.Uri.EscapeDataString(key) + "=" + System.Uri.EscapeDataString(value ?? "")); return this; }
            public Builder Fragment(string f) { fragment = f; return this; }
            public Uri Build() => Parse((scheme != null ? scheme + ":" : "") + (authority != null ? "//" + authority : "") + path + (query.Count > 0 ? "?" + string.Join("&", query) : "") + (fragment != null ? "#" + fragment : ""));
        }

        sealed class StringUri : Uri
        {
            readonly string text;
            readonly System.Uri uri;

            public StringUri(string text)
            {
                // A null string becomes empty text here, whereas Android's Uri.Parse throws on
                // null.
                this.text = text ?? "";
                System.Uri.TryCreate(this.text, UriKind.RelativeOrAbsolute, out uri);
            }

            bool Absolute => uri != null && uri.IsAbsoluteUri;
            public override string Scheme => Absolute ? uri.Scheme : null;
            public override string Host => Absolute ? uri.Host : null;
            /// <summary>
            /// For a relative URI this gives the whole text, query and fragment included, while
            /// Android's path ends at '?' or '#'.
            /// </summary>
            public override string Path => Absolute ? System.Uri.UnescapeDataString(uri.AbsolutePath) : text;
            public override string Query => Absolute && uri.Query.Length > 1 ? System.Uri.UnescapeDataString(uri.Query.Substring(1)) : null;
            public override string Fragment => Absolute && uri.Fragment.Length > 1 ? System.Uri.UnescapeDataString(uri.Fragment.Substring(1)) : null;

            public override string GetQueryParameter(string key)
            {
                if (!Absolute || uri.Query.Length <= 1) return null;
                foreach (var part in uri.Query.Substring(1).Split('&'))
                {
                    var kv = part.Split('=', 2);
                    if (System.Uri.UnescapeDataString(kv[0]) == key)
                        return kv.Length > 1 ? System.Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
                }
                return null;
            }

            public override string ToString() => text;
            public override bool Equals(object obj) => obj is StringUri u && u.text == text;
            public override int GetHashCode() => text.GetHashCode();
        }
    }
}
