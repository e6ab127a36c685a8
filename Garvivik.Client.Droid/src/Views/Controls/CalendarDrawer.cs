/*
 * Shows a side panel for a single date: a heading with the date and its day label, plus a list
 * that mixes calendar items, stamps, overdue tasks and diary entries. `Update` sets the heading
 * and asks the view model for a `CalendarDrawerItemsProvider` for that date, then passes it to the
 * inner `Adapter`. The adapter keeps a snapshot of the provider's items and swaps it whenever the
 * provider emits. It builds one view holder per item type and turns clicks into `Intent`s,
 * creation parameters or task-status toggles on its subjects. The drawer forwards status toggles
 * to the view model and scrolls to the top on each item change. `SetViewModel` must be called
 * before `Update` or no list is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Media;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using Unit = System.Reactive.Unit;

namespace Garvivik.Client.Droid.Views.Controls
{
	/// <summary>
	/// Android-registered layout that hosts the date heading and the item `RecyclerView`; it owns
	/// the adapter and disposes everything it subscribed to in `Cleanup`.
	/// </summary>
	[Register("jp/co/garvivik/views/controls/CalendarDrawer")]
	public class CalendarDrawer : LinearLayout, ICleanable
	{
		/// <summary>
		/// Payload for an attachment tap: `Index` picks the tapped entry out of `Items`, and the
		/// adapter passes both straight into `ImageDetailActivity.Args`.
		/// </summary>
		public class AttachmentFileSelectedArgs
		{
			public int Index { get; }
			public IReadOnlyList<AttachmentFileListItem> Items { get; }

			public ImageView ImageView { get; }

			public AttachmentFileSelectedArgs(int index, IReadOnlyList<AttachmentFileListItem> items, ImageView imageView)
			{
				Index = index;
				Items = items;
				ImageView = imageView;
			}
		}

		/// <summary>
		/// Binds the provider's item list to the `RecyclerView`; `GetItemViewType` returns the
		/// item's `ItemType`, and `OnCreateViewHolder` and `OnBindViewHolder` switch on it.
		/// </summary>
		class Adapter : CleanableRecyclerViewAdapter
		{
			readonly Subject<Unit> _itemsChanged = new Subject<Unit>();

			public IObservable<Intent> TransitionRequested => _transitionRequested;
			public IObservable<Unit> ItemsChanged => _itemsChanged;
			public IObservable<ICalendarItemCreationParameter> CalendarItemCreationRequested => _calendarItemCreationRequested;

			public IObservable<(ITermedTask, bool)> TaskStatusChanged => _taskStatusChanged;

			/// <summary>
			/// Holds the current provider together with its subscription, so assigning a new one
			/// disposes the previous provider and listener as a pair.
			/// </summary>
			readonly SerialDisposable _itemsProviderListener = new SerialDisposable();
			/// <summary>
			/// Snapshot that every adapter callback indexes into; it is replaced as a whole and
			/// never mutated in place.
			/// </summary>
			IReadOnlyList<CalendarDrawerItemsProvider.ItemBase> _items = Array.Empty<CalendarDrawerItemsProvider.ItemBase>();

			readonly Subject<Intent> _transitionRequested = new Subject<Intent>();
			readonly Subject<ICalendarItemCreationParameter> _calendarItemCreationRequested = new Subject<ICalendarItemCreationParameter>();

			readonly Subject<(ITermedTask, bool)> _taskStatusChanged = new Subject<(ITermedTask, bool)>();

			readonly Context _context;
			CalendarDrawerItemsProvider? _itemsProvider;

			public Adapter(Context context, ILifecycleOwner owner)
				: base(owner)
			{
				_context = context;
			}

			/// <summary>
			/// Replaces the data source: shows the provider's current items at once with a full
			/// refresh, then follows its later emissions through `UpdateItems`; passing null clears
			/// the list.
			/// </summary>
			public void SetInfo(CalendarDrawerItemsProvider? itemsProvider)
			{
				_itemsProvider = itemsProvider;
				_items = itemsProvider?.Items.Value ?? Array.Empty<CalendarDrawerItemsProvider.ItemBase>();
				NotifyDataSetChanged();
				// Raised even for the initial snapshot so the drawer scrolls back to the top
				// whenever the date changes.
				_itemsChanged.OnNext(Unit.Default);

				if (itemsProvider != null)
				{
					var listener = itemsProvider.Items.SubscribeWeakWithLogging(x =>
					{
						UpdateItems(x);
						_itemsChanged.OnNext(Unit.Default);
					});
					// Bundling the provider with its listener means the next `SetInfo` or
					// `Cleanup` disposes both together.
					_itemsProviderListener.Disposable = StableCompositeDisposable.Create(itemsProvider, listener);
				}
			}

			public override int ItemCount => _items.Count;

			public override int GetItemViewType(int position)
				=> (int)_items[position].Type;

			public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
			{
				var context = parent.Context;

				// Click handlers run long after creation, so they resolve the holder's current
				// position at click time; a negative position (holder not attached to data) yields
				// null and the handler does nothing.
				CalendarDrawerItemsProvider.ItemBase? GetItemFromAdapterPosition(int adapterPosition) =>
					adapterPosition >= 0 ? _items[adapterPosition] : null;

				switch ((CalendarDrawerItemsProvider.ItemType)viewType)
				{
					case CalendarDrawerItemsProvider.ItemType.Divider:
						var view = LayoutInflater.FromContext(parent.Context).Inflate(2131492958, parent, false);
						return RecyclerViewViewHolder.FromView<View>(this, view);

					case CalendarDrawerItemsProvider.ItemType.PlaceholderOfCalendarItem:
						var placeholder = new TextView(context, null, 0, 2131820804)
						{
							LayoutParameters = new ViewGroup.LayoutParams(
								ViewGroup.LayoutParams.MatchParent,
								ViewGroup.LayoutParams.WrapContent
							),
							Clickable = true
						};
						// Tapping the empty-day placeholder requests creation of a new calendar
						// item on the provider's date; it does nothing once no provider is set.
						placeholder.Click += (s, e) =>
						{
							if (_itemsProvider == null) return;

							var creation = CalendarItemCreation.FromMonthlyCalendar(_itemsProvider.Date);
							_calendarItemCreationRequested.OnNext(creation.ToCreationParameter());
						};
						return RecyclerViewViewHolder.FromView<TextView>(this, placeholder);

					case CalendarDrawerItemsProvider.ItemType.HeaderOfOverdueTask:
					case CalendarDrawerItemsProvider.ItemType.HeaderOfDiary:
						return RecyclerViewViewHolder.FromView<SectionHeaderListItem>(this, new SectionHeaderListItem(context));

					case CalendarDrawerItemsProvider.ItemType.CalendarItem:
						var holder = new CalendarDrawerListCalendarItemViewHolder(this, parent, true);
						holder.ItemView.Click += (s, e) =>
						{
							// Opens the detail screen for the schedule or task at the holder's
							// current position.
							if (GetItemFromAdapterPosition(holder.AdapterPosition) is CalendarDrawerItemsProvider.CalendarItem item)
							{
								_transitionRequested.OnNext(CalendarItemTransition.GetShowItemDetailIntent(item.Item, context, false));
							}
						};
						holder.TaskIconClick += (s, e) =>
						{
							// Only task items react; the icon is flipped at once, before the
							// status change reaches the view model.
							if (GetItemFromAdapterPosition(holder.AdapterPosition) is CalendarDrawerItemsProvider.CalendarItem {Item: ITermedTask task} item)
							{
								// New state is the inverse of the current one: an unfinished task
								// (`HasFinished` false) becomes completed, a finished one becomes
								// incomplete.
								var completed = task.HasFinished == false;
								holder.UseTaskIcon(completed);
								_taskStatusChanged.OnNext((task, completed));
							}
						};
						holder.AttachmentFileSelected
							.SubscribeWeak(x =>
							{
								if (GetItemFromAdapterPosition(holder.AdapterPosition) is CalendarDrawerItemsProvider.CalendarItem item)
								{
									// Without detail parameters the image viewer is not opened.
									var parameters = item.GetAttachmentDetailParametersOrNull();
									if (parameters == null) return;

									_transitionRequested.OnNext(new ImageDetailActivity.Args(x.Items, x.Index, true)
										.ToIntent(context, BundleSerializer.Serialize(parameters)));
								}
							})
							.AddTo(LifetimeCleanable);
						return holder;

					case CalendarDrawerItemsProvider.ItemType.StandaloneStampList:
						return new CalendarDrawerListStandaloneStampListItemViewHolder(this, parent);

					case CalendarDrawerItemsProvider.ItemType.OverdueTask:
						// Overdue-task holders report the task itself, so these handlers need no
						// position lookup.
						var overdueHolder = new CalendarDrawerListOverdueTaskItemViewHolder(this, parent);
						overdueHolder.ItemSelected
							.SubscribeWeak(x => _transitionRequested.OnNext(CalendarItemTransition.GetShowItemDetailIntent(x, context, false)))
							.AddTo(LifetimeCleanable);
						overdueHolder.ToggleStatus
							.SubscribeWeakWithLogging(x =>
							{
								// Same toggle rule as calendar tasks: the icon updates immediately
								// and the view model applies the change.
								var completed = x.HasFinished == false;
								overdueHolder.UpdateStatusIcon(completed);
								_taskStatusChanged.OnNext((x, completed));
							})
							.AddTo(LifetimeCleanable);
						return overdueHolder;

					case CalendarDrawerItemsProvider.ItemType.PlaceholderOfOverdueTask:
						var progressBar = new ThemeProgressBar(context)
						{
							LayoutParameters = new ViewGroup.LayoutParams(
								ViewGroup.LayoutParams.MatchParent,
								ViewGroup.LayoutParams.WrapContent
							)
						};
						return RecyclerViewViewHolder.FromView<ThemeProgressBar>(this, progressBar);

					case CalendarDrawerItemsProvider.ItemType.OverdueTaskMore:
						var moreView = LayoutInflater.From(context).Inflate(2131492910, parent, false);
						var moreHolder = RecyclerViewViewHolder.FromView<View>(this, moreView);
						// The "more" button always opens the week task list, whatever item is
						// bound.
						moreHolder.ItemView.FindById<Button>(2131296420).Click += (s, e) =>
						{
							_transitionRequested.OnNext(TaskListActivity.Args.ShowWeekTaskList().ToIntent(context));
						};
						return moreHolder;

					case CalendarDrawerItemsProvider.ItemType.Diary:
						var diaryHolder = new CalendarDrawerListDiaryItemViewHolder(this, parent);
						diaryHolder.AttachmentFileSelected
							.SubscribeWeak(x =>
							{
								if (GetItemFromAdapterPosition(diaryHolder.AdapterPosition) is CalendarDrawerItemsProvider.DiaryItem item)
								{
									var parameters = item.GetAttachmentDetailParametersOrNull();
									if (parameters == null) return;

									_transitionRequested.OnNext(new ImageDetailActivity.Args(x.Items, x.Index, true)
										.ToIntent(context, BundleSerializer.Serialize(parameters)));
								}
							})
							.AddTo(LifetimeCleanable);
						diaryHolder.TextClick += (s, e) =>
						{
							if (GetItemFromAdapterPosition(diaryHolder.AdapterPosition) is CalendarDrawerItemsProvider.DiaryItem item)
							{
								// An existing diary opens as a single detail page; a day without a
								// diary opens the editor for that date.
								_transitionRequested.OnNext(
									item.Diary != null
										? DiaryDetailActivity.Args.CreateSinglePage(item.Diary.Id).ToIntent(context)
										: DiaryEditActivity.Args.CreateNewOrModifyFixedDate(item.Date, default).ToIntent(context)
								);
							}
						};
						// Same navigation as tapping the text.
						diaryHolder.ReadMoreButtonClick += (s, e) =>
						{
							if (GetItemFromAdapterPosition(diaryHolder.AdapterPosition) is CalendarDrawerItemsProvider.DiaryItem item)
							{
								_transitionRequested.OnNext(
									item.Diary != null
										? DiaryDetailActivity.Args.CreateSinglePage(item.Diary.Id).ToIntent(context)
										: DiaryEditActivity.Args.CreateNewOrModifyFixedDate(item.Date, default).ToIntent(context)
								);
							}
						};
						return diaryHolder;

					default:
						throw new ArgumentOutOfRangeException(nameof(viewType), viewType, null);
				}
			}

			/// <summary>
			/// Binding needs the provider's date for calendar items, so nothing is bound until a
			/// provider is set.
			/// </summary>
			public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
			{
				if (_itemsProvider == null) return;

				// Each case casts the holder to the type that `OnCreateViewHolder` made for the
				// same `ItemType`; the two switches must stay in step.
				switch (_items[position])
				{
					case CalendarDrawerItemsProvider.Divider:
						break;

					case CalendarDrawerItemsProvider.CalendarItem item:
						var calHolder = (CalendarDrawerListCalendarItemViewHolder)holder;
						switch (item.Item)
						{
							case ISchedule schedule:
								calHolder.Bind(schedule, _itemsProvider.Date);
								break;

							case ITermedTask task:
								calHolder.Bind(task, _itemsProvider.Date);
								break;
						}
						break;

					case CalendarDrawerItemsProvider.PlaceholderOfCalendarItem _:
						var textView = (TextView)holder.ItemView;
						// The placeholder text, size and colour are applied on every bind rather
						// than at creation.
						textView.SetText(2131755202);
						textView.SetTextSize(ComplexUnitType.Dip, 15f);
						textView.SetTextColor(KnownColors.LightBlack.ToAndroidColor());
						break;

					case CalendarDrawerItemsProvider.StandaloneStampList item:
						var stampHolder = (CalendarDrawerListStandaloneStampListItemViewHolder)holder;
						stampHolder.Bind(this, item.Stamps);
						break;

					case CalendarDrawerItemsProvider.HeaderOfOverdueTask _:
						var overdueHeader = (SectionHeaderListItem)holder.ItemView;
						overdueHeader.SetTitle(2131755204);
						break;
					case CalendarDrawerItemsProvider.OverdueTaskItem item:
						var overdueHolder = (CalendarDrawerListOverdueTaskItemViewHolder)holder;
						overdueHolder.Bind(item.Task);
						break;
					case CalendarDrawerItemsProvider.PlaceholderOfOverdueTask _:
						break;
					case CalendarDrawerItemsProvider.OverdueTaskMoreItem _:
						break;

					case CalendarDrawerItemsProvider.HeaderOfDiary _:
						var diaryHeader = (SectionHeaderListItem)holder.ItemView;
						diaryHeader.SetTitle(2131755200);
						break;
					case CalendarDrawerItemsProvider.DiaryItem item:
						var diaryHolder = (CalendarDrawerListDiaryItemViewHolder)holder;
						diaryHolder.Bind(item.Diary);
						break;

					default:
						throw new ArgumentOutOfRangeException("item");
				}
			}

			/// <summary>
			/// Asks the provider to recompute; the result comes back through the subscription in
			/// `SetInfo`.
			/// </summary>
			public void RequestUpdateItems()
			{
				_itemsProvider?.Update();
			}

			/// <summary>
			/// Applies a new item list either as a computed diff (animated, per-row updates) or as
			/// a full refresh.
			/// </summary>
			void UpdateItems(IReadOnlyList<CalendarDrawerItemsProvider.ItemBase> newItems)
			{
				var garvivikActivity = _context.GetGarvivikActivity();

				// タブ表示の場合、カレンダー画面が前面に表示されていないとタスク状態の更新が消えてしまうので、カレンダー画面表示時のみ制御する。
				if (garvivikActivity is MainTabActivity mainActivity &&
					garvivikActivity.IsRunning is {Value: true} &&
					mainActivity.CurrentContent is CalendarFragment)
				{
					// The diff must be computed against the old list before `_items` is replaced,
					// and dispatched only after, so the callbacks that follow read the new list.
					var oldItems = _items;
					var diffResult = DiffUtil.CalculateDiff(new DiffCallBack(ref oldItems, ref newItems));
					_items = newItems;
					diffResult.DispatchUpdatesTo(this);
				}
				else
				{
					_items = newItems;
					NotifyDataSetChanged();
				}
			}

			/// <summary>
			/// Disposes the provider along with its listener; after this the adapter no longer
			/// receives updates.
			/// </summary>
			public override void Cleanup()
			{
				base.Cleanup();
				_itemsProvider?.Dispose();
				_itemsProviderListener.Dispose();
			}

			/// <summary>
			/// Compares two item snapshots for `DiffUtil`.
			/// </summary>
			class DiffCallBack : DiffUtil.Callback
			{
				readonly IReadOnlyList<CalendarDrawerItemsProvider.ItemBase> _oldItems;
				readonly IReadOnlyList<CalendarDrawerItemsProvider.ItemBase> _newItems;

				public DiffCallBack(ref IReadOnlyList<CalendarDrawerItemsProvider.ItemBase> oldItems, ref IReadOnlyList<CalendarDrawerItemsProvider.ItemBase> newItems)
				{
					_oldItems = oldItems;
					_newItems = newItems;
				}

				public override int NewListSize => _newItems.Count;

				public override int OldListSize => _oldItems.Count;

				/// <summary>
				/// Items of different runtime types are never the same. Calendar items match by
				/// `IsSameItem` and overdue tasks by task id. A divider matches only at the same
				/// position, and the other kinds match any item of the same kind.
				/// </summary>
				public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
				{
					var oldItem = _oldItems[oldItemPosition];
					var newItem = _newItems[newItemPosition];
					if (oldItem.GetType() != newItem.GetType()) return false;

					switch (_oldItems[oldItemPosition])
					{
						case CalendarDrawerItemsProvider.Divider:
							return (newItem is CalendarDrawerItemsProvider.Divider) && (oldItemPosition == newItemPosition);
						case CalendarDrawerItemsProvider.CalendarItem oldTyped
							when newItem is CalendarDrawerItemsProvider.CalendarItem newTyped:
							return CalendarItemExtensions.IsSameItem(oldTyped.Item, newTyped.Item);
						case CalendarDrawerItemsProvider.PlaceholderOfCalendarItem _:
							return (newItem is CalendarDrawerItemsProvider.CalendarItem);
						case CalendarDrawerItemsProvider.StandaloneStampList _:
							return (newItem is CalendarDrawerItemsProvider.StandaloneStampList);
						case CalendarDrawerItemsProvider.HeaderOfOverdueTask _:
							return (newItem is CalendarDrawerItemsProvider.HeaderOfOverdueTask);
						case CalendarDrawerItemsProvider.OverdueTaskItem oldTyped
							when newItem is CalendarDrawerItemsProvider.OverdueTaskItem newTyped:
							return oldTyped.Task.Id == newTyped.Task.Id;
						case CalendarDrawerItemsProvider.PlaceholderOfOverdueTask _:
							return (newItem is CalendarDrawerItemsProvider.PlaceholderOfOverdueTask);
						case CalendarDrawerItemsProvider.OverdueTaskMoreItem _:
							return (newItem is CalendarDrawerItemsProvider.OverdueTaskMoreItem);
						case CalendarDrawerItemsProvider.HeaderOfDiary _:
							return (newItem is CalendarDrawerItemsProvider.HeaderOfDiary);
						case CalendarDrawerItemsProvider.DiaryItem _:
							return (newItem is CalendarDrawerItemsProvider.DiaryItem);

						default:
							return false;
					}
				}

				/// <summary>
				/// Returns true only for calendar items judged equal by the view holder's comparers
				/// and for diary items on the same date with matching diaries. Every other pair
				/// returns false, so `DiffUtil` rebinds it.
				/// </summary>
				public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
				{
					var item0 = _oldItems[oldItemPosition];
					var item1 = _newItems[newItemPosition];

					switch (item0)
					{
						case CalendarDrawerItemsProvider.CalendarItem v0
							when item1 is CalendarDrawerItemsProvider.CalendarItem v1:
							switch (v0.Item)
							{
								case ISchedule s0
									when v1.Item is ISchedule s1:
									return CalendarDrawerListCalendarItemViewHolder.IsSameSchedule(s0, s1);
								case ITermedTask t0
									when v1.Item is ITermedTask t1:
									return CalendarDrawerListCalendarItemViewHolder.IsSameTask(t0, t1);
								default:
									return false;
							}

						case CalendarDrawerItemsProvider.DiaryItem v0
							when item1 is CalendarDrawerItemsProvider.DiaryItem v1:
							if (v0.Diary == null) return false;
							if (v1.Diary == null) return false;

							if (v0.Date == v1.Date && CalendarDrawerListDiaryItemViewHolder.IsSame(v0.Diary, v1.Diary))
							{
								return true;
							}
							break;

						default:
							return false;
					}

					return false;
				}
			}
		}

		ICalendarDrawerViewModel? _viewModel;
		/// <summary>
		/// Forwarded from the adapter so the host can start the requested screens.
		/// </summary>
		public IObservable<Intent> TransitionRequested => _adapter.TransitionRequested;
		public IObservable<ICalendarItemCreationParameter> CalendarItemCreationRequested => _adapter.CalendarItemCreationRequested;

		readonly Adapter _adapter;
		/// <summary>
		/// Date currently shown; `Update` skips a date equal to this, and `Clean` resets it to
		/// force the next `Update` to reload.
		/// </summary>
		public UserDate? Date { get; private set; }

		public RecyclerView RecyclerView { get; }

		public CalendarDrawer(Context context) : this(context, null)
		{
		}

		/// <summary>
		/// Each shorter constructor passes a default style attribute and resource down the chain to
		/// the four-argument constructor.
		/// </summary>
		public CalendarDrawer(Context context, IAttributeSet? attrs) : this(context, attrs, 2130968704)
		{
		}

		public CalendarDrawer(Context context, IAttributeSet? attrs, [AttrResAttribute] int defStyleAttr)
			: this(context, attrs, defStyleAttr, 2131820794)
		{
		}

		readonly CompositeCleanable _cleanables = new CompositeCleanable();

		public CalendarDrawer(Context context, IAttributeSet? attrs, [AttrResAttribute] int defStyleAttr, [StyleResAttribute] int defStyleRes)
			: base(context, attrs, defStyleAttr, defStyleRes)
		{
			// The layout is inflated into this view, so the child lookups below depend on it.
			LayoutInflater.From(context).Inflate(2131492905, this, true);

			RecyclerView = this.FindById<RecyclerView>(2131296422);
			RecyclerView.SetLayoutManager(new LinearLayoutManager(Context));

			// The adapter's lifetime subscriptions are tied to `_cleanables`, which `Cleanup`
			// disposes.
			_adapter = new Adapter(context, new LifecycleOwner(_cleanables));
			RecyclerView.SetAdapter(_adapter);
			// Forwards each toggle to the view model without awaiting it; a toggle made before a
			// view model is set is dropped, although the icon has already changed.
			_adapter.TaskStatusChanged
				.SubscribeWeak(x =>
				{
					if (_viewModel == null) return;
					_viewModel.UpdateTaskStatusAsync(x.Item1, x.Item2).Forget();
				})
				.AddTo(_cleanables);

			// Scrolls to the top on each item change, including updates the provider pushes for
			// the same date.
			_adapter.ItemsChanged.SubscribeWeakWithLogging(_ =>
			{
				RecyclerView.ScrollToPosition(0);
			}).AddTo(_cleanables);
		}

		/// <summary>
		/// Resets `Date` so that the next `Update` reloads from the new view model even if the date
		/// is unchanged.
		/// </summary>
		public void SetViewModel(ICalendarDrawerViewModel provider)
		{
			Clean();

			_viewModel = provider;
		}

		public void Update(UserDate date)
		{
			// Repeated calls for the shown date return here, keeping the current provider and
			// scroll position.
			if (Date == date) return;

			SetDate(date);
			if (_viewModel != null)
			{
				// Without a view model only the heading changes and the list keeps its old
				// contents.
				_adapter.SetInfo(_viewModel.GetDrawerItemsProvider(date));
			}
		}

		public void Clean()
		{
			Date = default;
		}

		public void RequestUpdateItems()
		{
			_adapter.RequestUpdateItems();
		}

		/// <summary>
		/// Writes the date heading and the secondary label; `Date` is set first so `Update` can
		/// compare against it.
		/// </summary>
		void SetDate(UserDate date)
		{
			Date = date;

			var spannable = new SpannableStringBuilder();
			spannable.Append(date.ToShortString() + " (" + date.DayOfWeek.ToShortName() + ")");
			// The span covers the single character just before the closing parenthesis: for text
			// of length L it runs from L-2 to L-1, exclusive. With a one-character day name that
			// character is the whole name.
			spannable.SetSpan(new ForegroundColorSpan(date.GetAndroidColor(KnownColors.SecondaryBlack.ToAndroidColor())), spannable.Length() - 2, spannable.Length() - 1, SpanTypes.ExclusiveExclusive);
			this.FindById<TextView>(2131296389).TextFormatted = spannable;

			var tx = this.FindById<TextView>(2131296423);
			// Visibility comes from the user preference at the moment the date is set; it is not
			// refreshed if the preference changes later.
			tx.Visibility = GarvivikApplication.Current.UserContext.UserPreference.ShowRokuyo.Value.ToViewState();
			tx.Text = JapaneseCalendarHelper.GetRokuyo(date).ToName();
		}

		/// <summary>
		/// Disposes the drawer's subscriptions and the adapter's lifetime; the drawer should not be
		/// used afterwards.
		/// </summary>
		public void Cleanup()
		{
			_cleanables.Dispose();
		}
	}
}
