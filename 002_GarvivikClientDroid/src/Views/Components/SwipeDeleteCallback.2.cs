using System.Diagnostics.CodeAnalysis;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views.Components;

/// <summary>
/// 左右スワイプで要素を削除するための設定クラス
/// </summary>
public partial class SwipeDeleteCallback : ItemTouchHelper.SimpleCallback
{
    /// <summary>
    /// Swiping is on, while moving is always refused below, so this callback only deletes.
    /// </summary>
    public override bool IsItemViewSwipeEnabled => true;

    public override bool IsLongPressDragEnabled => false;

    public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target) => false;
}
