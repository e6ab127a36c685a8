namespace Garvivik.Shared
{
	/// <summary>
	/// The values start at 1, leaving 0 as not yet determined.
	/// </summary>
	public enum CalendarDrawerType
	{
		/// <summary>
		/// 未確定
		/// </summary>
		Undetermined = 0,

		/// <summary>
		/// 継続。カレンダードロワーを開いた時は未指定としてサーバー側の標準値を適用する
		/// </summary>
		ContinueDefault = 1,

		/// <summary>
		/// 予定フォーカス
		/// </summary>
		ScheduleFocus = 2,

		/// <summary>
		/// 日フォーカス
		/// </summary>
		DayFocus = 3,
	}
}
