// Stands in for the Android host: Android.Net of Mono.Android (Uri over System.Uri).
using System;
using Android.Runtime;

namespace Android.Net
{
    [Register("android/net/Uri", DoNotGenerateAcw = true)]
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public static Uri FromFile(Java.IO.File file) => new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public abstract string Scheme { get; }
        public abstract string Host { get; }
        public abstract string Path { get; }
        public abstract string Query { get; }
        public abstract string Fragment { get; }
        public abstract string GetQueryParameter(string key);

        sealed class StringUri : Uri
        {
            readonly string text;
            readonly System.Uri uri;

            public StringUri(string text)
            {
                this.text = text ?? "";
                System.Uri.TryCreate(this.text, UriKind.RelativeOrAbsolute, out uri);
            }

            bool Absolute => uri != null && uri.IsAbsoluteUri;
            public override string Scheme => Absolute ? uri.Scheme : null;
            public override string Host => Absolute ? uri.Host : null;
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
