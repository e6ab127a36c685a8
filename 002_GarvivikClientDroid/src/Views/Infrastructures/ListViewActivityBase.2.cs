using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Logics;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views.Infrastructures;

/// <summary>
/// 一覧画面 Activity Base
/// </summary>
public abstract partial class ListViewActivityBase<TArgs, TViewModel> : ViewModelActivityBase<TArgs, TViewModel>
    where TArgs : ActivityArgs
    where TViewModel : IViewModel
{
    private static partial class ListViewItemViewHolder
    {
        public partial class Text : ListViewItemViewHolder<TwoLineListItem, ListViewItem.Text>
        {
            protected override void Bind(ListViewItem.Text item, ViewStates iconVisibility)
            {
                ItemView.IconVisibility = iconVisibility;
                ItemView.Title = item.Title;
                // When MarkedAsNew is set, the drawable resource ID goes in the end slot of the
                // title, and 0 clears it.
                ItemView.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, item.MarkedAsNew ? 2131231189 : 0, 0);
                ItemView.Description = item.Description.Value;

                // The bind-time value is set above, then later changes are followed. TakeUntil
                // stops the subscription when Prepared emits a new value, and skipping the latest
                // value on subscribe keeps the current state from ending it at once.
                _onContentChanged.Disposable = item.Description
                    // ReSharper disable once ExceptionNotDocumentedOptional
                    .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                    .SubscribeWeakWithLogging(x => ItemView.Description = x);
            }

            /// <summary>
            /// The per-bind subscription has to be disposed as well as the base cleanup, or a
            /// recycled holder keeps writing to its view.
            /// </summary>
            public override void Cleanup()
            {
                base.Cleanup();
                _onContentChanged.Dispose();
            }
        }

        public partial class Hint : ListViewItemViewHolder<OneLineHintListItem, ListViewItem.Hint>
        {
            protected override void Bind(ListViewItem.Hint item, ViewStates iconVisibility)
            {
                ItemView.IconVisibility = iconVisibility;
                // A hint row shows its Description in the title line.
                ItemView.Title = item.Description.Value;

                _onContentChanged.Disposable = item.Description
                    // ReSharper disable once ExceptionNotDocumentedOptional
                    .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                    .SubscribeWeakWithLogging(x => ItemView.Title = x);
            }

            public override void Cleanup()
            {
                base.Cleanup();
                _onContentChanged.Dispose();
            }
        }

        public partial class Switch : ListViewItemViewHolder<OneLineWithSwitchItem, ListViewItem.Switch>
        {
            protected override void Bind(ListViewItem.Switch item, ViewStates iconVisibility)
            {
                ItemView.IconVisibility = iconVisibility;
                ItemView.Title = item.Title;
                ItemView.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, item.MarkedAsNew ? 2131231189 : 0, 0);
                // The switch starts from the current value, and the subscription below follows
                // later changes.
                ItemView.Checked = item.IsChecked.Value;

                _onContentChanged.Disposable = item.IsChecked
                    // ReSharper disable once ExceptionNotDocumentedOptional
                    .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                    .SubscribeWeakWithLogging(x => ItemView.Checked = x);
            }

            public override void Cleanup()
            {
                base.Cleanup();
                _onContentChanged.Dispose();
            }
        }

        public partial class Navigation : ListViewItemViewHolder<TwoLineListItem, ListViewItem.Navigation>
        {
            protected override void Bind(ListViewItem.Navigation item, ViewStates iconVisibility)
            {
                ItemView.IconVisibility = iconVisibility;
                ItemView.Title = item.Title;
                ItemView.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, item.MarkedAsNew ? 2131231189 : 0, 0);
                ItemView.Description = item.Description.Value;

                _onContentChanged.Disposable = item.Description
                    // ReSharper disable once ExceptionNotDocumentedOptional
                    .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                    .SubscribeWeakWithLogging(x => ItemView.Description = x);
            }

            public override void Cleanup()
            {
                base.Cleanup();
                _onContentChanged.Dispose();
            }
        }

        public partial class SectionHeader : ListViewItemViewHolder<SectionHeaderListItem, ListViewItem.SectionHeader>
        {
            public SectionHeader(ILifecycleOwner owner, ListViewActivityBase<TArgs, TViewModel> activity) : base(owner, new(activity))
            {
            }

            /// <summary>
            /// Section headers only set a title, so they hold no subscription and need no Cleanup
            /// override.
            /// </summary>
            protected override void Bind(ListViewItem.SectionHeader item, ViewStates iconVisibility) => ItemView.Title = item.Title;
        }
    }
}
