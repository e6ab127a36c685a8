using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views.Components;

/// <summary>
/// 項目を削除可能にした<see cref="ViewModelRecyclerViewAdapter{TViewModel}"/>
/// </summary>
[Obsolete("多重継承できない制約があり、継承は取り回しが悪いので、RecyclerViewSwipeDeletion に移行したい")]
[SuppressMessage("Design", "CA1010:Collections should implement generic interface", Justification = "TODO")]
public abstract partial class ItemDeletableRecyclerViewAdapter<TViewModel, TItem> : ViewModelRecyclerViewAdapter<TViewModel> where TViewModel : IViewModel
{
    /// <summary>
    /// The RecyclerView is kept for the removal and restore work below.
    /// </summary>
    protected ItemDeletableRecyclerViewAdapter(ILifecycleOwner owner, RecyclerView recyclerView, TViewModel viewModel) : base(owner, viewModel) => RecyclerView = recyclerView;

    public virtual async Task RemoveRangeAsync(int position, int count)
    {
        // The items are taken out first, and the in-app notice then either restores them through
        // undo or commits the removal when it completes.
        var removedItems = await RemoveItemsAsync(position, count);
        // The message carries the removed count. Restore and commit are fire-and-forget, so their
        // failures do not come back to this caller.
        GarvivikApplication.Current.GarvivikNotification.Push(PlatformInAppNotificationPayload.WithCompletionHandler(
            $"{removedItems.Count}件を削除しました", "元に戻す",
            () => RestoreItemsAsync(removedItems).Forget(),
            () => CommitRemoveItemsAsync(removedItems).Forget()
        ));
    }
}
