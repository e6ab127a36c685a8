using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Collections;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using AndroidX.Annotations;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール項目の区分登録を行うためのクラスです。携帯用アプリケーションにしか利用できません。
/// </summary>
public partial class CalendarItemSourceSelectionViewModel : JsonViewModelBase<CalendarItemSourceSelectionViewModel.SerializableData>
{
	/// <summary>
	/// Filled when the view model is prepared, and empty until then.
	/// </summary>
	private ListCommandDefinition[] _listCommands = [];

	/// <summary>
	/// Keyed by category, so groups come out in category sort order.
	/// </summary>
	private SortedList<CalendarItemSourceCategory, IItemSourceListItem[]> _itemSourceListItems = [];

	/// <summary>
	/// Equality follows CompareTo, and every hash is 0, so all keys share one bucket. This is
	/// correct but does a linear search.
	/// </summary>
	private readonly AdHocEqualityComparer<CalendarItemSourceCategory> _calendarItemSourceCategoryComparer = new AdHocEqualityComparer<CalendarItemSourceCategory>
		((x, y) => x.CompareTo(y) == 0, x => 0);

	/// <summary>
	/// ユーザー自身のスケジュール項目ソースの一覧の初期化時に利用するコマンド定義の配列を取得します。
	/// </summary>
	public ListCommandDefinition[] ListCommands { get; private set; } = [];

	/// <summary>
	/// カテゴリと項目の配列の <see cref="SortedList{T1, T2}"/> を取得します。
	/// </summary>
	public SortedList<CalendarItemSourceCategory, IItemSourceListItem[]> ItemSourceListItems { get; private set; } = [];

	/// <summary>
	/// ビューで参照するスケジュール項目区分の表示種類を取得もしくは設定します。
	/// </summary>
	private CalendarType CalendarType { get; set; } = CalendarType.Garvivik;

	/// <summary>
	/// ビューで参照可能な表示種類を切り替える権限があるかどうかを取得もしくは設定します。
	/// </summary>
	private bool CanChangeCalendarType { get; set; } = false;

	/// <summary>
	/// 非表示設定をしている項目も含めた一覧を表示するかどうかを取得もしくは設定します。
	/// </summary>
	public bool ForceShowAll { get; private set; } = false;

	/// <summary>
	/// スケジュール項目の区分登録で状態保存を行うのに使用する情報を定義します。
	/// </summary>
	public class SerializableData
	{
		/// <summary>
		/// ビューで参照するスケジュール項目区分の表示種類を取得もしくは設定します。
		/// </summary>
		public CalendarType CalendarType { get; set; } = CalendarType.Garvivik;

		/// <summary>
		/// ビューで参照可能な表示種類を切り替える権限があるかどうかを取得もしくは設定します。
		/// </summary>
		public bool CanChangeCalendarType { get; set; } = false;

		/// <summary>
		/// 非表示設定をしている項目も含めた一覧を表示するかどうかを取得もしくは設定します。
		/// </summary>
		public bool ForceShowAll { get; set; } = false;
	}

	/// <summary>
	/// ビューで表示するスケジュール項目一覧の項目データを定義します。
	/// </summary>
	/// <param name="Type"> スケジュール項目の区分種類。 </param>
	/// <param name="Source"> スケジュール項目へのアクセスサービス。 </param>
	public readonly record struct ItemSourceListItem(CalendarItemSourceCategoryType Type,
		ICalendarItemSource Source) : IItemSourceListItem
	{
		/// <summary>
		/// スケジュール項目の区分種類を取得します。
		/// </summary>
		public CalendarItemSourceCategoryType Type { get; init; } = Type;

		/// <summary>
		/// スケジュール項目へのアクセスサービスを取得します。
		/// </summary>
		public ICalendarItemSource Source { get; init; } = Source;

		/// <summary>
		/// 表示時のカテゴリを取得します。
		/// </summary>
		public CalendarItemSourceCategory Category => Source.Category;
	}

	/// <summary>
	/// ビューで表示するスケジュール項目一覧の表示用に扱うコマンドを定義します。
	/// </summary>
	/// <param name="CommandKey"> コマンド決定用の識別キー。 </param>
	/// <param name="Icon"> 表示アイコンのリソースID。 </param>
	/// <param name="Caption"> 表示文言のリソースID。 </param>
	public readonly record struct ItemSourceCommandDefinition(CalendarItemSourceCategory Category, CommandKey CommandKey,
		[DrawableRes] int Icon, [StringRes] int Caption) : IItemSourceListItem
	{
		/// <summary>
		/// この項目が紐づくカテゴリを取得します。
		/// </summary>
		public CalendarItemSourceCategory Category { get; init; } = Category;

		/// <summary>
		/// コマンド決定用の識別キーを取得します。
		/// </summary>
		public CommandKey CommandKey { get; init; } = CommandKey;

		/// <summary>
		/// 表示アイコンのリソースIDを取得します。
		/// </summary>
		[DrawableRes]
		public int Icon { get; } = Icon;

		/// <summary>
		/// 表示文言のリソースIDを取得します。
		/// </summary>
		[StringRes]
		public int Caption { get; } = Caption;
	}

	/// <summary>
	/// ユーザー自身のスケジュール項目ソースの一覧の初期化時に利用するコマンド定義を表現します。
	/// </summary>
	/// <param name="CommandKey"> コマンド決定用の識別キー。 </param>
	/// <param name="Icon"> 表示アイコンのリソースID。 </param>
	/// <param name="Caption"> 表示文言のリソースID。 </param>
	public readonly record struct ListCommandDefinition([DrawableRes] int Icon, [StringRes] int Caption,
		CommandKey CommandKey)
	{
		/// <summary>
		/// コマンド決定用の識別キーを取得します。
		/// </summary>
		public CommandKey CommandKey { get; init; } = CommandKey;

		/// <summary>
		/// 表示アイコンのリソースIDを取得します。
		/// </summary>
		[DrawableRes]
		public int Icon { get; } = Icon;

		/// <summary>
		/// 表示文言のリソースIDを取得します。
		/// </summary>
		[StringRes]
		public int Caption { get; } = Caption;
	}

	/// <summary>
	/// ユーザー自身のスケジュール項目ソースの一覧の初期化時に利用する専用コマンドのキーを定義します。
	/// </summary>
	public enum CommandKey
	{
		/// <summary>
		/// ラベル作成カテゴリを作成するコマンド。
		/// </summary>
		CreateLabel,

		/// <summary>
		/// 非表示設定をしている項目も含めた一覧に表示状態を切り替えるコマンド。
		/// </summary>
		ShowAll,
	}

	/// <summary>
	/// ソース情報のリスト項目と操作コマンドの主語を束ねるための汎用インターフェースです。
	/// </summary>
	public interface IItemSourceListItem
	{
		/// <summary>
		/// この項目が紐づくカテゴリを取得します。
		/// </summary>
		CalendarItemSourceCategory Category { get; }
	}
}
