using System;
using System.Diagnostics;

namespace Garvivik.Shared
{
    /// <summary>
    /// Garvivik のアプリケーションバージョンを表す構造体です。 
    /// </summary>
    [DebuggerDisplay("{Platform} version {VersionString}")]
    public readonly struct AppVersion : IEquatable<AppVersion>, IComparable<AppVersion>
    {
        /// <summary>
        /// 例えば "v3.3.56" や "v3.7" などのバージョン文字列をパースするときに使用するセパレーターです。 
        /// </summary>
        private static readonly char[] _separators = new[] { '.' };

        public DeviceTypes Platform { get; }

        /// <summary>
        /// バージョンの “Major version” を取得します。 
        /// </summary>
        /// <value>
        /// バージョンの “Major version” です。 
        /// </value>
        public ushort Major { get; }

        /// <summary>
        /// バージョンの “Minor version” を取得します。 
        /// </summary>
        /// <value>
        /// バージョンの “Minor version” です。 
        /// </value>
        public ushort Minor { get; }

        /// <summary>
        /// バージョンの “Patch version” を取得します。 
        /// ただし、設定されていないと <c>null</c>です。 
        /// </summary>
        /// <value>
        /// バージョンの “Patch version” です。 
        /// </value>
        public ushort? Patch { get; }

        /// <summary>
        /// バージョンの “Build version” を取得します。 
        /// ただし、設定されていないと <c>null</c>です。 
        /// </summary>
        /// <value>
        /// バージョンの “Build version” です。 
        /// </value>
        public ushort? Build { get; }

        /// <summary>
        /// <see cref="AppVersion"/> に設定されている内容を表す文字列を取得する。
        /// </summary>
        /// <value>
        /// <c>1.0</c> の形式などで表されたバージョン文字列。 
        /// </value>
        public string VersionString => $"{Major}.{Minor}{(Patch != null ? $".{Patch}" + (Build != null ? $".{Build}" : "") : "")}";

        /// <summary>
        /// デバイス種類とバージョン値を指定して初期化します。 
        /// </summary>
        /// <param name="deviceType">デバイス種類です。 
        /// 本クラスではプラットフォーム名のみが使われ、それ以外は無視されます。</param>
        /// <param name="major">バージョンの “Major version” です。</param>
        /// <param name="minor">バージョンの “Minor version” です。</param>
        /// <param name="patch">バージョンの “Patch version” です。 
        /// 使用しないときは省略するか <c>null</c> を指定するものとします。</param>
        /// <param name="build">バージョンの “Build version” です。 
        /// 使用しないときは省略するか <c>null</c> を指定するものとします。</param>
        public AppVersion(
            DeviceTypes deviceType,
            ushort major,
            ushort minor,
            ushort? patch = default,
            ushort? build = default)
        {
            // Only the platform bits of deviceType are kept, so device types on the same platform
            // give equal versions.
            Platform = GetPlatform(deviceType);
            Major = major;
            Minor = minor;
            Patch = patch;
            Build = build;
        }

        /// <summary>
        /// バージョン文字列を指定して初期化します。
        /// </summary>
        /// <param name="deviceType">デバイス種類です。 
        /// 本クラスではプラットフォーム名のみが使われ、それ以外は無視されます。</param>
        /// <param name="version"><c>1.0</c> の形式などで表されたバージョン文字列を指定します。</param>
        /// <exception cref="ArgumentException">指定した文字列がバージョンとして解釈できません。</exception>
        public AppVersion(DeviceTypes deviceType, string version)
        {
            // Parsing runs before any field is assigned, so a bad string throws without building a
            // partial value.
            var ver = TryParse(version);
            if (ver == null)
            {
                throw new ArgumentException($"{version} はバージョンとして識別できない文字列です。");
            }
            Platform = GetPlatform(deviceType);
            (Major, Minor, Patch, Build) = ver.Value;
        }

        /// <summary>
        /// バージョンの値をもつ文字列からインスタンスを生成する。 
        /// 内部処理では <see cref="string.Split(char[], StringSplitOptions)" /> を使っています。 
        /// </summary>
        /// <param name="deviceType">デバイス種類です。 
        /// 本クラスではプラットフォーム名のみが使われ、それ以外は無視されます。</param>
        /// <param name="version"><c>1.0</c> の形式などで表されたバージョン文字列。</param>
        /// <param name="result">解析した結果が格納される<see cref="AppVersion"/>を参照渡しで受け取る変数。</param>
        /// <returns><c>1.0</c>や<c>v3.3.47</c>あるいは<c>v2.1.24.27</c>や<c>1.2-alpha</c> などの文字列を解釈し
        /// <see cref="AppVersion"/>構造体の初期化が成功すると <c>true</c>を、
        /// それ以外の場合は <c>false</c>を返す。 
        /// </returns>
        public static bool TryParse(DeviceTypes deviceType, string version, out AppVersion result)
        {
            // Checked before parsing because Split cannot run on a null string. Empty input also
            // fails here.
            if (string.IsNullOrEmpty(version))
            {
                result = default;
                return false;
            }
            var ver = TryParse(version);
            if (ver == null)
            {
                result = default;
                return false;
            }
            var (major, minor, patch, build) = ver.Value;
            result = new AppVersion(GetPlatform(deviceType), major, minor, patch, build);
            return true;
        }

        /// <summary>
        /// Accepts 2 to 4 dot-separated parts. Each part must parse as a ushort (0 to 65535), so
        /// "70000.1" or "1.2-alpha" fail.
        /// </summary>
        private static (ushort, ushort, ushort?, ushort?)? TryParse(string version)
        {
            // RemoveEmptyEntries drops empty parts, so "1..2" and "1.2." both count as two parts.
            var split = (version.StartsWith("v", StringComparison.Ordinal) ? version.Substring(1) : version)
                .Split(_separators, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length < 2 || 4 < split.Length)
                return null;

            ushort? patch = null, build = null;

            if (!ushort.TryParse(split[0], out var major)) return null;
            if (!ushort.TryParse(split[1], out var minor)) return null;
            if (split.Length >= 3)
            {
                // A part that does not parse fails the whole string rather than leaving Patch or
                // Build null.
                if (ushort.TryParse(split[2], out var tmp)) patch = tmp;
                else return null;
            }
            if (split.Length >= 4)
            {
                if (ushort.TryParse(split[3], out var tmp)) build = tmp;
                else return null;
            }
            return (major, minor, patch, build);
        }

        /// <summary>
        /// 指定した<see cref="AppVersion"/> が表すバージョンが、この<see cref="AppVersion"/> が表すバージョンと等しいかどうかを判断します。 
        /// </summary>
        /// <param name="other">この <see cref="AppVersion"/> と比較する <see cref="AppVersion"/></param>
        /// <returns>指定した <see cref="AppVersion"/> が表すバージョンがこのオブジェクトが表すバージョンと等しい場合は <c>true</c>、等しくない場合は <c>false</c> </returns>
        public bool Equals(AppVersion other)
        {
            // Patch and Build compare with their nullability, so 1.2 and 1.2.0 are not Equal here,
            // although CompareTo returns 0 for them.
            return
                Platform == other.Platform &&
                Major == other.Major &&
                Minor == other.Minor &&
                Patch == other.Patch &&
                Build == other.Build;
        }

        /// <summary>   現在のインスタンスとバージョン値とが同じかどうかを示します。 </summary>
        /// <param name="obj"> バージョン値と比較するオブジェクトを指定します。 </param>
        /// <returns>   指定した<paramref name="obj" />がインスタンスと同じバージョン結果をもつ場合は<c>true</c> 。 それ以外の場合は<c>false</c>を返します。 </returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is AppVersion ver && Equals(ver);
        }

        /// <summary>   指定したアプリケーションバージョンを比較します。 </summary>
        /// <param name="other">   比較される <see cref="AppVersion"/>。 </param>
        /// <returns>   与えられたバージョン間の差異を示す符号付き整数を返します。 
        /// インスタンスと<paramref name="other"/>とが同じ場合は<c>0</c> 。 
        /// 前者が後ろのインスタンスの結果より小さい場合は負の値を返します。 
        /// 前者が後ろのインスタンスの結果より大きい場合は、正の値を返します。 </returns>
        /// <exception cref="InvalidOperationException">Platform が異なります。</exception>
        public int CompareTo(AppVersion other)
        {
            // Comparison is defined only within one platform. Every ordering operator below throws
            // the same exception for mixed platforms.
            if (Platform != other.Platform)
            {
                throw new InvalidOperationException("Platform が異なる AppVersion は比較できません。");
            }
            if (Major != other.Major)
            {
                return Major.CompareTo(other.Major);
            }
            else if (Minor != other.Minor)
            {
                return Minor.CompareTo(other.Minor);
            }
            // A missing Patch or Build counts as 0 when ordering, so 1.2 orders with 1.2.0 and
            // below 1.2.1.
            var x1 = Patch ?? 0;
            var x2 = other.Patch ?? 0;
            if (x1 != x2)
            {
                return x1.CompareTo(x2);
            }
            var y1 = Build ?? 0;
            var y2 = other.Build ?? 0;
            if (y1 != y2)
            {
                return y1.CompareTo(y2);
            }
            return 0;
        }

        /// <summary>   ハッシュ値を計算します。 </summary>
        /// <returns>   このインスタンスのハッシュ値 </returns>
        public override int GetHashCode()
        {
            // unchecked lets the repeated multiplication by 397 wrap around instead of throwing on
            // overflow.
            unchecked
            {
                var hashCode = (int)Platform;
                hashCode = (hashCode * 397) ^ Major.GetHashCode();
                hashCode = (hashCode * 397) ^ Minor.GetHashCode();
                hashCode = (hashCode * 397) ^ Patch.GetHashCode();
                hashCode = (hashCode * 397) ^ Build.GetHashCode();
                return hashCode;
            }
        }

        public override string ToString()
        {
            return $"{Platform} {VersionString}";
        }

        #region operators

        /// <summary>
        /// 2つの<see cref="AppVersion"/>が同じであるかどうかを比較します。 
        /// </summary>
        /// <param name="v1">比較する左辺項</param>
        /// <param name="v2">比較する右辺項</param>
        /// <returns><see cref="Equals(AppVersion)"/>が<c>true</c>なら<c>true</c>、そうでなければ<c>false</c> </returns>
        public static bool operator ==(AppVersion v1, AppVersion v2)
        {
            return v1.Equals(v2);
        }

        /// <summary>   2つの<see cref="AppVersion"/>が同じではないかを比較します。 </summary>
        /// <param name="v1">比較する左辺項</param>
        /// <param name="v2">比較する右辺項</param>
        /// <returns><see cref="Equals(AppVersion)"/>が<c>false</c>なら<c>true</c>、そうでなければ<c>false</c> </returns>
        public static bool operator !=(AppVersion v1, AppVersion v2)
        {
            return !v1.Equals(v2);
        }

        /// <summary>   リリースのバージョンが、指定した値のバージョンより以前であるかを比較します。 </summary>
        /// <param name="v1">比較の基準となるアプリケーションバージョン</param>
        /// <param name="v2">比較する<see cref="AppVersion"/></param>
        /// <returns>リリースのバージョンが、指定した値のバージョンより以前のアプリケーションバージョンならば<c>true</c>;それ以外は <c>false</c> </returns>
        public static bool operator <(AppVersion v1, AppVersion v2)
        {
            return v1.CompareTo(v2) < 0;
        }

        /// <summary>   リリースのバージョンが、指定した値のバージョンより以後であるかを比較します。 </summary>
        /// <param name="v1">比較の基準となるアプリケーションバージョン</param>
        /// <param name="v2">比較する<see cref="AppVersion"/></param>
        /// <returns>リリースのバージョンが、指定した値のバージョンより以後のアプリケーションバージョンならば<c>true</c>;それ以外は <c>false</c> </returns>
        public static bool operator >(AppVersion v1, AppVersion v2)
        {
            return v1.CompareTo(v2) > 0;
        }

        /// <summary>   リリースのバージョンが、指定した値のバージョンと等しいか以前であるかを比較します。 </summary>
        /// <param name="v1">比較の基準となるアプリケーションバージョン</param>
        /// <param name="v2">比較する<see cref="AppVersion"/></param>
        /// <returns>リリースのバージョンが、指定した値のバージョンと等しいか以前のアプリケーションバージョンならば<c>true</c>;それ以外は <c>false</c> </returns>
        public static bool operator <=(AppVersion v1, AppVersion v2)
        {
            return v1.CompareTo(v2) <= 0;
        }

        /// <summary>   リリースのバージョンが、指定した値のバージョンと等しいか以後であるかを比較します。 </summary>
        /// <param name="v1">比較の基準となるアプリケーションバージョン</param>
        /// <param name="v2">比較する<see cref="AppVersion"/></param>
        /// <returns>リリースのバージョンが、指定した値のバージョンと等しいか以後のアプリケーションバージョンならば<c>true</c>;それ以外は <c>false</c> </returns>
        public static bool operator >=(AppVersion v1, AppVersion v2)
        {
            return v1.CompareTo(v2) >= 0;
        }
        #endregion

        /// <summary>
        /// PlatformMask keeps only the platform bits. Every constructor and TryParse route through
        /// this, so Platform never carries other flags.
        /// </summary>
        private static DeviceTypes GetPlatform(DeviceTypes deviceTypes)
        {
            return deviceTypes & DeviceTypes.PlatformMask;
        }
    }
}
