// Stands in for the Android host: Java.Util, Java.Util.Regex and Android.OS.LocaleList of
// Mono.Android, over System.Globalization and System.Text.RegularExpressions.
using System;
using System.Globalization;
using Android.Runtime;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language) : this(language, "") { }
        public Locale(string language, string country) { Language = language ?? ""; Country = country ?? ""; }

        public string Language { get; }
        public string Country { get; }
        public string Variant => "";
        public static Locale Default { get; set; } = FromCulture(CultureInfo.CurrentCulture);
        public static Locale Japanese { get; } = new Locale("ja");
        public static Locale Japan { get; } = new Locale("ja", "JP");
        public static Locale Root { get; } = new Locale("");

        public static Locale FromCulture(CultureInfo c)
        {
            var parts = (c?.Name ?? "").Split('-');
            // Only the first and last parts of the culture name are kept, so zh-Hans-CN gives zh
            // and CN and the script is lost, which Java's Locale keeps.
            return new Locale(parts[0], parts.Length > 1 ? parts[^1] : "");
        }

        public string ToLanguageTag() => Country.Length > 0 ? Language + "-" + Country : Language.Length > 0 ? Language : "und";
        public string DisplayName => ToCulture().DisplayName;
        public CultureInfo ToCulture() { try { return CultureInfo.GetCultureInfo(ToLanguageTag() == "und" ? "" : ToLanguageTag()); } catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; } }
        public override string ToString() => Country.Length > 0 ? Language + "_" + Country : Language;
        public override bool Equals(object obj) => obj is Locale l && l.Language == Language && l.Country == Country;
        public override int GetHashCode() => HashCode.Combine(Language, Country);
    }

    public class TimeZone : Java.Lang.Object
    {
        readonly TimeZoneInfo zone;
        TimeZone(TimeZoneInfo zone) { this.zone = zone; }
        /// <summary>
        /// On Windows, TimeZoneInfo ids are Windows zone names, not the IANA ids that Java reports.
        /// </summary>
        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);
        public string ID => zone.Id;
    }

    public class Date : Java.Lang.Object
    {
        public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) { }
        public Date(long date) { Time = date; }
        public long Time { get; set; }
    }
}

namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        public const int CaseInsensitive = 2;
        public const int Multiline = 8;
        public const int Dotall = 32;
        readonly System.Text.RegularExpressions.Regex regex;

        Pattern(string pattern, int flags)
        {
            Pattern_ = pattern;
            var o = System.Text.RegularExpressions.RegexOptions.None;
            if ((flags & CaseInsensitive) != 0) o |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            if ((flags & Multiline) != 0) o |= System.Text.RegularExpressions.RegexOptions.Multiline;
            if ((flags & Dotall) != 0) o |= System.Text.RegularExpressions.RegexOptions.Singleline;
            regex = new System.Text.RegularExpressions.Regex(pattern, o);
        }

        string Pattern_ { get; }
        public static Pattern Compile(string regex) => new Pattern(regex, 0);
        public static Pattern Compile(string regex, int flags) => new Pattern(regex, flags);
        public Matcher Matcher(string input) => new Matcher(regex, input);
        public Matcher Matcher(Java.Lang.ICharSequence input) => new Matcher(regex, input?.ToString());
        /// <summary>
        /// This takes .NET regex syntax, and .NET's $ also matches before a final newline, so
        /// Matches("a", "a\n") is true where Java gives false.
        /// </summary>
        public static bool Matches(string regex, string input) => System.Text.RegularExpressions.Regex.IsMatch(input ?? "", "^(?:" + regex + ")$");
        public string[] Split(string input) => regex.Split(input ?? "");
        public override string ToString() => Pattern_;
    }

    public sealed class Matcher : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        readonly string input;
        System.Text.RegularExpressions.Match match;

        internal Matcher(System.Text.RegularExpressions.Regex regex, string input) { this.regex = regex; this.input = input ?? ""; }

        public bool Find() { match = match == null ? regex.Match(input) : match.NextMatch(); return match.Success; }
        public bool Find(int start) { match = regex.Match(input, start); return match.Success; }
        /// <summary>
        /// Only the first match found from 0 is checked, so "a|ab" on "ab" matches "a" and returns
        /// false, where Java's matches tries the whole input and returns true.
        /// </summary>
        public bool Matches() { var m = regex.Match(input); match = m; return m.Success && m.Index == 0 && m.Length == input.Length; }
        public string Group() => match?.Value;
        public string Group(int group) => match != null && match.Groups[group].Success ? match.Groups[group].Value : null;
        public string Group(string name) => match != null && match.Groups[name].Success ? match.Groups[name].Value : null;
        public int Start() => match.Index;
        public int Start(int group) => match.Groups[group].Success ? match.Groups[group].Index : -1;
        public int End() => match.Index + match.Length;
        public int End(int group) => match.Groups[group].Success ? match.Groups[group].Index + match.Groups[group].Length : -1;
        public Matcher Reset() { match = null; return this; }
    }
}

namespace Android.OS
{
    public sealed class LocaleList : Java.Lang.Object
    {
        readonly Java.Util.Locale[] locales;
        public LocaleList(params Java.Util.Locale[] list) { locales = list ?? Array.Empty<Java.Util.Locale>(); }
        public static LocaleList Default => new LocaleList(Java.Util.Locale.Default);
        public Java.Util.Locale Get(int index) => index < locales.Length ? locales[index] : null;
        public int Size() => locales.Length;
        public bool IsEmpty => locales.Length == 0;
    }
}
