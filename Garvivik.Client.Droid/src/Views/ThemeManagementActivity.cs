/*
 * Lists the user's themes, followed by one action row that opens the theme shop. A loading dialog
 * appears as soon as the views exist. Next the adapter is built over the view model's item list,
 * and the view model starts its async initialization. Its State then toggles the list, the error
 * area and the dialog, and each Items change refreshes every row. Tapping a theme row goes out
 * through the adapter's subject and opens that theme's shop detail screen. The retry button
 * reloads. _loadingIndicator holds the open dialog, if any, and both OnViewCreated and the state
 * handler share it.
 */
using System;
using Android.App;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using Garvivik.Client.Logics.Domains.Theme;

namespace Garvivik.Client.Droid.Views
{
	[Activity(
		Label = "@string/view_miscellaneous_theme_management",
		ScreenOrientation = ScreenOrientation.Portrait)]
	[UsedImplicitly]
	public class ThemeManagementActivity : ViewModelActivityBase<
		ThemeManagementActivity.Args,
		ThemeManagementViewModel>
	{
		public class Args : ActivityArgs<ThemeManagementActivity> { }

		/// <summary>
		/// Set in OnViewCreated; while it is null, Items updates are ignored.
		/// </summary>
		private Adapter _adapter;
		/// <summary>
		/// Handle of the open progress dialog, or null when none is open; the Loaded and Offline
		/// states dispose it and reset it to null.
		/// </summary>
		private IDisposable _loadingIndicator;

		private RecyclerView RecyclerView => FindViewById<RecyclerView>(Resource.Id.recycler_view);

		private Android.Views.View ErrorArea => FindViewById(Resource.Id.error_area);

		private Android.Widget.Button RetryButton => FindViewById<Android.Widget.Button>(Resource.Id.retry_button);

		protected override bool RequireApplicationStarted => true;

		protected override int LayoutResource => Resource.Layout.ViewThemeManagement;

		protected override ToolbarType ToolbarType => ToolbarType.Back;

		protected override ThemeManagementViewModel CreateViewModel(IViewStateLifecycle lifecycle)
			=> new ThemeManagementViewModel(lifecycle);

		protected override void InitializeViewModel(ThemeManagementViewModel viewModel, Args args)
			=> viewModel.InitializeAsync().Forget();

		protected override void OnViewCreated()
		{
			// Opens the dialog before any state arrives, so the Initial or Loading branch finds it
			// non-null and does not open a second one.
			ShowLoadingIndicator();

			_adapter = new Adapter(ViewLifecycleOwner, RecyclerView, ViewModel, this);
			_adapter.Setup();
			_adapter.ItemSelected
				.SubscribeAsViewAction(this, item =>
				{
					var parameters = item.GetShopDetailParameters();
					var args = new ThemeShopDetailActivity.Args(parameters, false);
					StartActivity(args.ToIntent(this));
				})
				.AddTo(LifetimeCleanable);

			RetryButton.ClickAsViewAction(this, () => ViewModel.ReloadAsync());
		}

		protected override void SetupView(ThemeManagementViewModel viewModel)
		{
			viewModel.Items
				.SubscribeWeakWithLogging(_ =>
				{
					// The adapter reads Items.Value on each call, so a full refresh is enough to
					// show the new list, including the trailing shop row.
					_adapter?.NotifyDataSetChanged();
				})
				.AddTo(SetupViewCleanable);

			viewModel.State
				.SubscribeWeakWithLogging(state =>
				{
					switch (state)
					{
						case ThemeManagerState.Initial:
						case ThemeManagerState.Loading:
							// Guards against opening a second dialog when the state moves between
							// Initial and Loading, which would leave the first one
							// undisposed.
							if (_loadingIndicator is null)
							{
								ShowLoadingIndicator();
							}
							RecyclerView.Visibility = Android.Views.ViewStates.Invisible;
							ErrorArea.Visibility = Android.Views.ViewStates.Invisible;
							break;

						case ThemeManagerState.Loaded:
							// Resetting to null lets a later Loading state, for example after
							// retry, open a fresh dialog.
							_loadingIndicator?.Dispose();
							_loadingIndicator = null;
							RecyclerView.Visibility = Android.Views.ViewStates.Visible;
							ErrorArea.Visibility = Android.Views.ViewStates.Invisible;
							break;

						case ThemeManagerState.Offline:
							_loadingIndicator?.Dispose();
							_loadingIndicator = null;
							RecyclerView.Visibility = Android.Views.ViewStates.Invisible;
							// Offline hides the list and shows the error area with its retry
							// button.
							ErrorArea.Visibility = Android.Views.ViewStates.Visible;
							break;

						default:
							// Any state not listed above throws inside the subscriber.
							throw new ArgumentOutOfRangeException(nameof(state), state, null);
					}
				})
				.AddTo(SetupViewCleanable);
		}

		private void ShowLoadingIndicator()
		{
			_loadingIndicator = ProgressIndicatorDialog
				.Create(ProgressIndicatorDialog.ProgressKind.Communicating)
				.Show(this);
		}

		/// <summary>
		/// Reads the view model's current list on every call and adds one extra position after the
		/// last theme for the shop action row. For example, with 3 themes ItemCount is 4: positions
		/// 0 to 2 are Theme rows and position 3 is the ThemeShop row.
		/// </summary>
		private class Adapter : CleanableRecyclerViewAdapter
		{
			[NotNull] private readonly ThemeManagementViewModel _viewModel;

			[NotNull] public RecyclerView RecyclerView { get; }

			[NotNull] private readonly ThemeManagementActivity _viewActionInvoker;

			/// <summary>
			/// Row click handlers push the tapped item here, and the activity observes it through
			/// ItemSelected.
			/// </summary>
			private readonly Subject<ThemeManagementViewModel.ThemeItem> _itemSelected
				= new Subject<ThemeManagementViewModel.ThemeItem>();

			private IReadOnlyList<ThemeManagementViewModel.ThemeItem> Items => _viewModel.Items.Value;

			public IObservable<ThemeManagementViewModel.ThemeItem> ItemSelected => _itemSelected;

			/// <summary>
			/// With an empty list the count is 1, so only the shop row is shown.
			/// </summary>
			public override int ItemCount => Items.Count + 1;

			enum ViewType
			{
				Theme,
				ThemeShop,
			}

			public Adapter(
				[NotNull] ILifecycleOwner owner,
				[NotNull] RecyclerView recyclerView,
				[NotNull] ThemeManagementViewModel viewModel,
				[NotNull] ThemeManagementActivity viewActionInvoker)
				: base(owner)
			{
				RecyclerView = recyclerView;
				_viewModel = viewModel;
				_viewActionInvoker = viewActionInvoker;
			}

			public void Setup()
			{
				RecyclerView.SetAdapter(this);
				RecyclerView.SetLayoutManager(new LinearLayoutManager(RecyclerView.Context, LinearLayoutManager.Vertical, false));
				RecyclerView.AddItemDecoration
				(
					new ViewTypeDividerItemDecoration<ViewType>
					(
						RecyclerView.Context,
						type => type == ViewType.ThemeShop ? PositionDividerItemDecoration.DividerKind.FullBleed : PositionDividerItemDecoration.DividerKind.Inset
					)
					{
						// The inset is 88 dp converted to pixels for the device's density.
						InsetDividerMargin = (int) ViewHelper.DipToPixels(88)
					}
				);
			}

			public override int GetItemViewType(int position)
			{
				var item = GetItemOrNull(position);
				// Any position with no theme, which is the last one, is the shop row.
				if (item != null) return (int) ViewType.Theme;
				return (int) ViewType.ThemeShop;
			}

			public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
			{
				var item = GetItemOrNull(position);
				// The shop row has nothing to bind; its button is wired once when its holder is
				// created.
				if (item is null) return;
				(holder as RecyclerViewViewHolder<ThemeManagementListItem>)?.ItemView.Bind(item);
			}

			public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
			{
				switch ((ViewType) viewType)
				{
					case ViewType.Theme:
						var holder = RecyclerViewViewHolder.FromView(this, new ThemeManagementListItem(parent.Context));
						holder.ItemView.Click += (sender, e) =>
						{
							// Position is read at click time because the holder is reused for
							// other positions; an unbound holder reports -1, which GetItemOrNull
							// maps to null.
							var item = GetItemOrNull(holder.AdapterPosition);
							if (item is null) return;
							_itemSelected.OnNext(item);
						};
						return holder;

					case ViewType.ThemeShop:
						var themeShopHolder = new RecyclerViewViewHolder(this, parent, Resource.Layout.LayoutThemeManagementActionCell);
						var button = themeShopHolder.ItemView.FindById<Android.Widget.Button>(Resource.Id.button);
						button.ClickAsViewAction(_viewActionInvoker, () => ThemeShopActivity.Args.StartFreeThemeCampaignOrThemeShopActivityAsync(_viewActionInvoker).Forget());
						return themeShopHolder;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			[CanBeNull]
			private ThemeManagementViewModel.ThemeItem GetItemOrNull(int index)
			{
				// Negative indices and any index at or past Count give null instead of throwing.
				if (index < 0) return null;
				if (index >= Items.Count) return null;
				return Items[index];
			}
		}
	}
}
