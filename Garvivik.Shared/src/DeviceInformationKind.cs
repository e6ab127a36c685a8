namespace Garvivik.Shared
{
    /// <summary>
    /// Keys for device metrics; the 100s are iOS and the 200s Android, and each comment gives the
    /// value type and unit.
    /// </summary>
    public enum DeviceInformationKind
    {
		/// <summary>
		/// These two keys hold for both platforms and sit below the per-platform ranges.
		/// </summary>
		ExternalCalendarAuthorized = 1,
		NotificationAuthorized = 2,

		#region iOS

		/// <summary>
		/// スクリーン幅
		/// [Int32]dp
		/// </summary>
		iOSScreenWidth = 101,

		/// <summary>
		/// スクリーン高さ
		/// [Int32]dp
		/// </summary>
		iOSScreenHeight = 102,

		/// <summary>
		/// スクリーンスケール
		/// [float]
		/// </summary>
		iOSScreenScale = 103,

		/// <summary>
		/// スクリーンネイティブスケール
		/// [float]
		/// </summary>
		iOSNativeScale = 104,

		/// <summary>
		/// セーフエリア開始 Y 位置
		/// [Int32]dp
		/// </summary>
		iOSSafeAreaInsetsTop = 106,
		/// <summary>
		/// セーフエリア終了 X 位置
		/// [Int32]dp
		/// </summary>
		iOSSafeAreaInsetsRight = 107,
		/// <summary>
		/// セーフエリア終了 Y 位置
		/// [Int32]dp
		/// </summary>
		iOSSafeAreaInsetsBottom = 108,
		/// <summary>
		/// セーフエリア開始 X 位置
		/// [Int32]dp
		/// </summary>
		iOSSafeAreaInsetsLeft = 109,

		/// <summary>
		/// ステータスバー高さ
		/// [Int32]dp
		/// </summary>
		iOSStatusBarHeight = 110,

		/// <summary>
		/// タイムゾーン ID
		/// 取得に失敗した場合は UTC
		/// [string]
		/// </summary>
		iOSTimeZoneId = 111,

		/// <summary>
		/// タイムゾーンオフセット
		/// [int](minute)
		/// </summary>
		iOSTimeZoneOffset = 112,

		/// <summary>
		/// 推奨システム言語
		/// </summary>
		iOSPreferredLanguages = 113,

		#endregion

		#region Android

		/// <summary>
		/// スクリーン幅
		/// [Int32]dp
		/// </summary>
		AndroidScreenWidthPixels = 201,

		/// <summary>
		/// スクリーン高さ
		/// [Int32]dp
		/// </summary>
		AndroidScreenHeightPixels = 202,

		/// <summary>
		/// ディスプレイ密度（density-independent スケール）
		/// 計算式：density = dpi / 160
		/// 解像度（dpi）計算式：``` (scaleFactorWidth * widthPixels + scaleFactorHeight * heightPixels) / Math.Sqrt((scaleFactorHeight * scaleFactorHeight) + (scaleFactorWidth * scaleFactorWidth)) ``` （Xamarin では `scaleFactorWidth:scaleFactorHeight = 1:1` としている（たぶん絶対値は無関係））
		/// [float]
		/// </summary>
		AndroidDisplayDensity = 203,

		/// <summary>
		/// フォントスケール
		/// </summary>
		AndroidFontScale = 204,

		/// <summary>
		/// ステータスバー高さ
		/// [Int32]
		/// </summary>
		AndroidStatusBarHeight = 205,

		/// <summary>
		/// ナビゲーションバー高さ
		/// [Int32]dp
		/// </summary>
		AndroidNavigationBarHeight = 206,

		/// <summary>
		/// カットアウト高さ
		/// [Int32]dp
		/// </summary>
		AndroidTopCutoutHeight = 207,

		/// <summary>
		/// カットアウト高さ（下に付くタイプの奴）
		/// [Int32]dp
		/// </summary>
		AndroidBottomCutoutHeight = 208,

		/// <summary>
		/// タイムゾーン ID
		/// 取得に失敗した場合は UTC
		/// [string]
		/// </summary>
		AndroidTimeZoneId = 209,

		/// <summary>
		/// タイムゾーンオフセット
		/// [int](minute)
		/// </summary>
		AndroidTimeZoneOffset = 210,

		/// <summary>
		/// 表示リソースの言語
		/// </summary>
		AndroidDisplayLanguage = 211,

		/// <summary>
		/// フォーマット言語
		/// </summary>
		AndroidFormatLanguage = 212,

		#endregion
	}
}
