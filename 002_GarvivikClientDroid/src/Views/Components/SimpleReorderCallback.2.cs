using System.Diagnostics.CodeAnalysis;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views.Components;

/// <summary>
/// 最低限の上下移動を可能とするItemTouchHelper派生クラス
/// </summary>
public partial class SimpleReorderCallback : ItemTouchHelper.SimpleCallback
{
    /// <summary>
    /// Swiping is turned off, so OnSwiped below is never meant to run.
    /// </summary>
    public override bool IsItemViewSwipeEnabled => false;

    /// <summary>
    /// Drag has to be started explicitly, because a long press does not start it.
    /// </summary>
    public override bool IsLongPressDragEnabled => false;

    public override void OnSwiped(RecyclerView.ViewHolder? viewHolder, int direction)
    {
    }
}
