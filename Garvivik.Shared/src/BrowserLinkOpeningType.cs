namespace Garvivik.Shared
{
	/// <summary>
	/// Where a link opens; 1 is the in-app browser, 2 the external one.
	/// </summary>
	public enum BrowserLinkOpeningType
	{
		/// <summary>
		/// アプリ内ブラウザ
		/// </summary>
		InApp = 1,

		/// <summary>
		/// 外部ブラウザ
		/// </summary>
		External = 2,
	}
}
