/*
 * Base for view models that list calendar item sources grouped by category. Preparation gathers
 * sources from each complex provider, filters them with SourcePredicate, groups and sorts them by
 * category, and flattens the result into one list of header, source and command items. Derived
 * classes shape that list by overriding SourcePredicate and EnumerateCommandDefinitions, and can
 * reorder it with SwapItem.
 */
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using MessagePack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.ViewModels;

public abstract class CalendarItemSourceListViewModelBase<TSerializable> : MessagePackViewModelBase<TSerializable>, ICalendarItemSourceListViewModel
{
    /// <summary>
    /// Null until PrepareCoreAsync runs, so Items stays null and SwapItem does nothing before
    /// preparation.
    /// </summary>
    private List<CalendarItemSourceListViewModelItem>? _items;

    /// <summary>コマンドのエントリを列挙します。</summary>
    /// <returns>カレンダーのアイテムの種類と、そのアイテムに挿入可能なコマンドのエントリのタプルを返します。</returns>
    protected virtual IEnumerable<(CalendarItemSourceCategoryType type, CalendarItemSourceListViewModelItem.CommandDefinition definition)> EnumerateCommandDefinitions()
    {
        return Array.Empty<(CalendarItemSourceCategoryType type, CalendarItemSourceListViewModelItem.CommandDefinition definition)>();
    }

    /// <summary>ソースを追加するかどうかを決定する述語。</summary>
    protected virtual Func<CalendarItemSourceListViewModelItem.Source, bool> SourcePredicate
    {
        get { return _ => true; }
    }

    public IReadOnlyList<CalendarItemSourceListViewModelItem>? Items
    {
        get { return _items; }
    }

    /// <summary>新しい <see cref="CalendarItemSourceListViewModelBase{TSerializable}"/> クラスのインスタンスを初期化します。</summary>
    /// <param name="lifecycle">ライフサイクル管理インスタンス。</param>
    public CalendarItemSourceListViewModelBase(Garvivik.Client.Droid.Infrastructures.IViewStateLifecycle lifecycle) :
        base(lifecycle)
    { }

    /// <summary>イベントを初期化などの処理をします。</summary>
    /// <param name="data">初期化状態を復帰するのに必要なデータ。</param>
    protected override Task PrepareCoreAsync(TSerializable data)
    {
        var items = new ReadOnlySortedList<CalendarItemSourceCategory, IReadOnlyList<CalendarItemSourceListViewModelItem.Source>>(
            GarvivikApplication.Current.Calendar.CalendarSetItems.Providers.OfType<IComplexCalendarItemProvider>()
                .SelectMany(prov => prov.GetOrderedSources().Select(x => new CalendarItemSourceListViewModelItem.Source(x, prov)))
                .Where(x => this.SourcePredicate(x))
                .GroupBy(x => x.Value.Category, new AdHocEqualityComparer<CalendarItemSourceCategory>((x, y) => x.CompareTo(y) == 0, x => 0))
                .ToSortedList(g => g.Key, g => (IReadOnlyList<CalendarItemSourceListViewModelItem.Source>)g.OrderBy(x => x.Value.OrderInCategory).ToArray()));

        // A lookup returns an empty sequence for a type with no entries, so categories without
        // command definitions simply get no command items.
        var commands = EnumerateCommandDefinitions().ToLookup(x => x.type, x => x.definition);
        // Each category adds its Header, then its sources in OrderInCategory order, then its
        // commands. For example, a category with two sources and one command yields four
        // consecutive items, with categories in sorted key order.
        this._items = items.SelectMany(x => x.Value.Cast<CalendarItemSourceListViewModelItem>().Prepend(new CalendarItemSourceListViewModelItem.Header(x.Key))
                                                                   .Concat(commands[x.Key.Type].Select(y => new CalendarItemSourceListViewModelItem.Command(x.Key, y)))).ToList();

        return Task.CompletedTask;
    }

    /// <summary>
    /// The indices are not range-checked here, so an out-of-range index throws from the List
    /// indexer.
    /// </summary>
    protected void SwapItem(int fromIndex, int toIndex)
    {
        if (this._items is null) return;

        (this._items[fromIndex], this._items[toIndex]) = (this._items[toIndex], this._items[fromIndex]);
    }
}
