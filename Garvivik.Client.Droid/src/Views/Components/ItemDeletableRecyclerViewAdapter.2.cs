using System;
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
}
