
/*
 * Divider row above the schedule section. Its item type is set per instance, and IsInset tells the
 * view whether to draw it inset.
 */
namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択ドロワーのスケジュール欄の上部表示用のパーティションコンポーネントです。
/// </summary>
public class ScheduleFocusDrawerDividerItem : ScheduleFocusDrawerItemBase
{
	private readonly int _itemIndex;

	private readonly bool _isInset;

	public override ScheduleFocusDrawerItemType Type { get; }

	/// <summary>
	/// パーティションをインセットで表示するかを取得します。
	/// </summary>
	public bool IsInset => _isInset;
}
