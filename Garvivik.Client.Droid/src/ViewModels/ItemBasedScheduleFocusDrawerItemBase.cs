using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// 元になる項目を持つ、スケジュール選択ドロワーのアイテムの基底クラスです。
/// </summary>
/// <typeparam name="T"> 元になる項目の型。 </typeparam>
public abstract class ItemBasedScheduleFocusDrawerItemBase<T> : ScheduleFocusDrawerItemBase
	where T : class
{
	/// <summary>
	/// 元になる項目を取得します。
	/// </summary>
	public T Item { get; }

	/// <summary>
	/// Item is stored without checks, and the date goes to the base item.
	/// </summary>
	protected ItemBasedScheduleFocusDrawerItemBase(T item, UserDate date)
		: base(date)
	{
		Item = item;
	}
}
