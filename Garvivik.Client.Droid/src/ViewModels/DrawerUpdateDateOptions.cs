/*
 * Bundles three flags that decide how the date selection drawer reacts to a date change: whether
 * it animates, whether it scrolls even when not otherwise needed, and whether it reveals itself
 * when hidden. The three static presets cover drawer scrolling, explicit date moves and indirect
 * updates. The public constructor allows any other combination.
 */
namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// 日付移動ボタンのタップ、もしくは日付選択ドロワーのスクロールによって日付が変更された場合の、
/// 携帯画面の日付選択コンポーネントの挙動を制御するオプションです。
/// </summary>
public readonly partial struct DrawerUpdateDateOptions
{
	/// <summary>
	/// Forces a scroll without animation, so the position is resolved quietly even while the drawer
	/// is hidden. It never reveals the drawer.
	/// </summary>
	private static readonly DrawerUpdateDateOptions _drawerScrolled
		= new(animated: false, forceScroll: true, showIfHidden: false);

	/// <summary>
	/// Animates and reveals a hidden drawer, but does not force a scroll.
	/// </summary>
	private static readonly DrawerUpdateDateOptions _show
		= new(animated: true, forceScroll: false, showIfHidden: true);

	/// <summary>
	/// Animates and forces a scroll, but leaves a hidden drawer hidden.
	/// </summary>
	private static readonly DrawerUpdateDateOptions _forceScrollIfShown
		= new(animated: true, forceScroll: true, showIfHidden: false);

	private readonly bool _animated;

	private readonly bool _forceScroll;

	private readonly bool _showIfHidden;

	public DrawerUpdateDateOptions(bool animated, bool forceScroll, bool showIfHidden)
	{
		_animated = animated;
		_forceScroll = forceScroll;
		_showIfHidden = showIfHidden;
	}

	/// <summary>
	/// 日付選択タブのスクロールによって日付が変更されたときに、ユーザーの視線を邪魔しないで日付を更新するためのオプションです。
	/// このオプションを指定した場合は日付選択タブが非表示だったとしてもスクロール位置を解決し、
	/// アニメーションなしでスクロール位置を更新します。
	/// </summary>
	public static DrawerUpdateDateOptions DrawerScrolled => _drawerScrolled;

	/// <summary>
	/// 画面上の表示が非表示だったとしてもその操作は実行可能な操作であり、
	/// 更新後の結果もユーザーの能動的な操作によって表示されることが保証されるものであることを示します。
	/// 日付移動ボタンでの操作を含め、日付の変更において原則このオプションを指定してください。
	/// </summary>
	public static DrawerUpdateDateOptions Show => _show;

	/// <summary>
	/// 表示されていない場合は表示を行わないが、既に表示されていた場合は画面を動かして表示を更新します。
	/// 招待状への返信結果など、直接的な操作ではないが器里によって表示されていない内容に影響する変更に対して
	/// 表示を更新したいときに使用します。
	/// </summary>
	public static DrawerUpdateDateOptions ForceScrollIfShown => _forceScrollIfShown;

	/// <summary>
	/// スクロール移動によるアニメーションを行います。
	/// </summary>
	public bool Animated => _animated;

	/// <summary>
	/// 強制的に画面のスクロール処理を行います。
	/// </summary>
	public bool ForceScroll => _forceScroll;

	/// <summary>
	/// 表示が非表示の場合でも強制的に表示します。
	/// </summary>
	public bool ShowIfHidden => _showIfHidden;
}
