/*
 * Shows a portrait list of members with a back-button toolbar. The view model gets a delegate that
 * returns the asset manager, and its loading is started without being awaited. GetItemsCore turns
 * each member into a private row item holding the name, an alias, an icon read from the assets and
 * a click action that opens the member's URL. Each row's ViewType is the hash code of its item
 * type. OnCreateViewHolder checks for that same hash to build the matching holder, whose view is a
 * two-line list item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Annotations;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_about_us", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AboutUsActivity : ListViewActivityBase<AboutUsActivity.Args, AboutUsViewModel>
    {
        /// <summary>
        /// The screen needs the application to be started before it opens.
        /// </summary>
        protected override bool RequireApplicationStarted => true;

        protected override ToolbarType ToolbarType => ToolbarType.Back;

        protected override AboutUsViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            // A delegate is passed instead of the asset manager itself, so the view model reads
            // Assets only when it needs it.
            return new AboutUsViewModel(lifecycle, () => Assets);
        }

        protected override void InitializeViewModel(AboutUsViewModel viewModel, Args args)
        {
            // Forget drops the task, so the list can be built before Members is filled. Later
            // refreshes depend on the base class and view model.
            viewModel.InitializeAsync().Forget();
        }

        protected override IEnumerable<IListViewItem> GetItemsCore()
        {
            // The icon stream is opened for each member every time the items are rebuilt. A null
            // ImagePath gives a null icon, and the row still shows. Each click action captures its
            // own member and hands its Url to an ACTION_VIEW intent.
            return ViewModel.Members.Select(x => new ListViewItem.AboutUs(
                displayName: x.DisplayName,
                knownAs: x.KnownAs,
                icon: x.ImagePath != null ? Drawable.CreateFromStream(Assets.Open(x.ImagePath), x.ImagePath) : null,
                onClick: () => StartActivity(new Intent(Intent.ActionView, Uri.Parse(x.Url)))));
        }

        protected override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int typeHashCode)
        {
            // This must match the ViewType that the AboutUs item reports. Other hashes fall
            // through to the base class.
            if (typeHashCode == typeof(ListViewItem.AboutUs).GetHashCode())
            {
                return new ListViewItemViewHolder.AboutUs(this, ViewLifecycleOwner);
            }

            return base.OnCreateViewHolder(parent, typeHashCode);
        }

        /// <summary>
        /// The screen takes no parameters, so this class adds nothing to the base arguments.
        /// </summary>
        public class Args : ActivityArgs<AboutUsActivity> { }

        private static class ListViewItem
        {
            public class AboutUs : IListViewItem
            {
                /// <summary>
                /// The synchronous action is wrapped so that OnClick can return a Task. A null
                /// action becomes a no-op that has already completed.
                /// </summary>
                private readonly System.Func<Task> _onClick;

                public AboutUs(string displayName, string knownAs, Drawable icon, System.Action onClick)
                {
                    HasDivider = true;
                    DisplayName = displayName;
                    KnownAs = knownAs;
                    Icon = icon;
                    _onClick = () =>
                    {
                        onClick?.Invoke();
                        return Task.CompletedTask;
                    };
                }

                /// <summary>
                /// The row still responds to taps, through the view holder's own click handler.
                /// </summary>
                bool IListViewItem.IsClickable => false;

                /// <summary>
                /// Every AboutUs row shares one view type, so RecyclerView can reuse any AboutUs
                /// holder for any member.
                /// </summary>
                int IListViewItem.ViewType => typeof(AboutUs).GetHashCode();

                Garvivik.Client.Reactive.IReadOnlyReactiveProperty<bool> IListViewItem.IsVisible { get; } = new Garvivik.Client.Reactive.ReactiveProperty<bool>(true);

                Garvivik.Client.Reactive.IReadOnlyReactiveProperty<bool> IListViewItem.Enabled { get; } = new Garvivik.Client.Reactive.ReactiveProperty<bool>(true);

                public bool HasDivider { get; }

                public Drawable Icon { get; }

                public string DisplayName { get; }

                public string KnownAs { get; }

                public Task OnClick()
                {
                    return _onClick?.Invoke() ?? Task.CompletedTask;
                }
            }
        }

        private static class ListViewItemViewHolder
        {
            public class AboutUs : ListViewActivityBase<Args, AboutUsViewModel>.ListViewItemViewHolder<AboutUsListItem, ListViewItem.AboutUs>
            {
                public AboutUs(AboutUsActivity activity, ILifecycleOwner owner) : base(owner, new AboutUsListItem(activity))
                {
                    // AdapterPosition is read when the click happens, not when the holder is
                    // built, so it stays right after the holder is recycled.
                    ItemView.ClickAsViewAction(activity, () => activity.OnItemClick(AdapterPosition), ExecutingViewState.KeepCurrent);
                }

                /// <summary>
                /// The passed iconVisibility is written first, but the last line always makes the
                /// icon visible.
                /// </summary>
                protected override void Bind(ListViewItem.AboutUs item, ViewStates iconVisibility)
                {
                    ItemView.IconVisibility = iconVisibility;
                    ItemView.Title = item.DisplayName;
                    ItemView.Description = item.KnownAs;
                    ItemView.Icon = item.Icon;
                    ItemView.IconVisibility = ViewStates.Visible;
                }
            }

            public class AboutUsListItem : TwoLineListItem
            {
                /// <summary>
                /// This layout is used in place of the base two-line layout.
                /// </summary>
                protected override int LayoutResource => 2131492956;

                public AboutUsListItem(Context context)
                    : this(context, null)
                {
                }

                /// <summary>
                /// The constructors chain down with a default style attribute and then a default
                /// style resource, so each entry point ends in the four-argument base constructor.
                /// </summary>
                public AboutUsListItem(Context context, IAttributeSet attrs)
                    : this(context, attrs, 2130969491)
                {
                }

                public AboutUsListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr)
                    : this(context, attrs, defStyleAttr, 2131820808)
                {
                }

                public AboutUsListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes)
                    : base(context, attrs, defStyleAttr, defStyleRes)
                {
                }
            }
        }
    }
}
