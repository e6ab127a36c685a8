/*
 * Shows a view model's calendar item sources as a list of headers, source rows and command rows,
 * and lets the user edit, delete, reorder or create labels. The generic base sets the layout, gets
 * an adapter from CreateAdapter and attaches it in SetupView. Its adapter turns each item's Type
 * into a view type, builds header and command rows itself, and leaves source rows to a subclass.
 * The concrete fragment's adapter publishes clicked sources and commands through subjects, and
 * SetupView answers them with dialogs chosen by the view model's current state. Dialog results
 * come back to handlers registered in the constructor, which call the view model and reload;
 * non-Normal states are shown with a support action mode.
 */
using System;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.View;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared.Media;
using ActionMode = AndroidX.AppCompat.View.ActionMode;

namespace Garvivik.Client.Droid.Views
{
	/// <summary>
	/// Shared list fragment: subclasses supply the adapter and the view model type, and this base
	/// owns layout inflation and RecyclerView wiring.
	/// </summary>
	public abstract class CalendarItemSourceListFragmentBase<TFragmentArgs, TViewModel> : ViewModelFragmentBase<TFragmentArgs, TViewModel>
		where TFragmentArgs : FragmentArgs
		where TViewModel : ICalendarItemSourceListViewModel
	{
		protected override int LayoutResource => Resource.Layout.view_calendar_item_source_list;

		protected abstract AdapterBase CreateAdapter();

		/// <summary>
		/// CreateAdapter is called on every view setup, so each view gets a fresh adapter bound to
		/// the view model at that moment.
		/// </summary>
		protected override void SetupView(TViewModel viewModel, View view)
		{
			var recyclerView = view.FindById<RecyclerView>(Resource.Id.calendar_item_source_list_view_recyclerView);
			CreateAdapter().SetupWithRecyclerView(recyclerView);
		}

		protected abstract class AdapterBase : ViewModelRecyclerViewAdapter<TViewModel>
		{
			protected override bool ReloadOnPrepared => false;

			private RecyclerView? _recyclerView;

			protected AdapterBase(ILifecycleOwner owner, TViewModel viewModel) : base(owner, viewModel)
			{
			}

			public IObservable<CalendarItemSourceListViewModelItem.Command> CommandSelected => _commandSelected;

			/// <summary>
			/// Emits a command item each time its row is clicked; subscribers receive the typed
			/// Command, not its position.
			/// </summary>
			private readonly Subject<CalendarItemSourceListViewModelItem.Command> _commandSelected = new Subject<CalendarItemSourceListViewModelItem.Command>();

			/// <summary>
			/// A null Items list counts as empty, so the RecyclerView shows nothing rather than
			/// failing.
			/// </summary>
			public override int ItemCount => ViewModel.Items?.Count ?? 0;

			/// <summary>
			/// Virtual so a subclass can attach extra helpers after calling base, which sets a
			/// vertical, non-reversed layout and this adapter.
			/// </summary>
			public virtual void SetupWithRecyclerView(RecyclerView recyclerView)
			{
				_recyclerView = recyclerView;
				var layoutManager = new LinearLayoutManager(recyclerView.Context, LinearLayoutManager.Vertical, false);
				recyclerView.SetLayoutManager(layoutManager);
				recyclerView.SetAdapter(this);
			}
			/// <summary>
			/// No bounds check: callers must pass a position that is valid for the current Items
			/// list.
			/// </summary>
			protected CalendarItemSourceListViewModelItem GetItemFromPosition(int position)
			{
				return ViewModel.Items[position];
			}

			protected abstract RecyclerView.ViewHolder OnCreateSourceViewHolder(ViewGroup parent);

			/// <summary>
			/// The item's enum Type is used directly as the view type, so OnCreateViewHolder can
			/// cast it back to the same enum.
			/// </summary>
			public override int GetItemViewType(int position)
			{
				return (int) GetItemFromPosition(position).Type;
			}

			/// <summary>
			/// Sealed so header and command rows always look the same; only Source rows are built
			/// by subclasses, and an unknown type throws.
			/// </summary>
			public sealed override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
			{
				switch ((CalendarItemSourceListViewModelItem.ItemViewType) viewType)
				{
					case CalendarItemSourceListViewModelItem.ItemViewType.Header:
					{
						return RecyclerViewViewHolder.FromView(this, new SectionHeaderListItem(parent.Context));
					}
					case CalendarItemSourceListViewModelItem.ItemViewType.Source:
					{
						return OnCreateSourceViewHolder(parent);
					}
					case CalendarItemSourceListViewModelItem.ItemViewType.Command:
					{
						var viewHolder = RecyclerViewViewHolder.FromView(this, new OneLineListItem(parent.Context));
						viewHolder.ItemView.Click += (sender, args) =>
						{
							// AdapterPosition is negative once the holder is no longer bound to an
							// item, so such clicks are ignored instead of indexing Items with -1.
							if (viewHolder.AdapterPosition < 0) return;
							var item = (CalendarItemSourceListViewModelItem.Command) GetItemFromPosition(viewHolder.AdapterPosition);
							_commandSelected.OnNext(item);
						};
						return viewHolder;
					}
					default: throw new ArgumentOutOfRangeException();
				}
			}

			protected abstract void OnBindSourceViewHolder(RecyclerView.ViewHolder holder, CalendarItemSourceListViewModelItem.Source source);

			/// <summary>
			/// Binding switches on the same Type as creation, so the casts of holder.ItemView
			/// assume the holder was created for that type.
			/// </summary>
			public sealed override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
			{
				var item = GetItemFromPosition(position);
				switch (item.Type)
				{
					case CalendarItemSourceListViewModelItem.ItemViewType.Header:
					{
						var view = (SectionHeaderListItem) holder.ItemView;
						view.Title = item.Category.Name;
						break;
					}
					case CalendarItemSourceListViewModelItem.ItemViewType.Source:
					{
						OnBindSourceViewHolder(holder, (CalendarItemSourceListViewModelItem.Source) item);
						break;
					}
					case CalendarItemSourceListViewModelItem.ItemViewType.Command:
					{
						var i = (CalendarItemSourceListViewModelItem.Command) item;
						var view = (OneLineListItem) holder.ItemView;
						// Caption is a string resource id, resolved through the application
						// context rather than the fragment.
						view.Title = Application.Context.GetString(i.Definition.Caption);
						view.SetIconResource(i.Definition.Icon);
						view.Activated = true;
						break;
					}
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}
	}

	/// <summary>
	/// Concrete list of calendar sources with Normal, Reordering and Deleting states, edit dialogs
	/// and an action mode for the non-Normal states.
	/// </summary>
	public class CalendarItemSourceListFragment : CalendarItemSourceListFragmentBase<CalendarItemSourceListFragment.Args, CalendarItemSourceListViewModel>
	{
		public class Args : FragmentArgs<CalendarItemSourceListFragment>
		{
		}

		/// <summary>
		/// Set by CreateAdapter during base.SetupView and read right after to subscribe to clicks.
		/// </summary>
		private Adapter? _adapter;
		private ActionModeCallback? _actionModeCallback;
		/// <summary>
		/// Non-null only while an action mode is showing; OnDestroyActionMode clears it along with
		/// the callback.
		/// </summary>
		private AndroidX.AppCompat.View.ActionMode? _actionMode;

		protected override bool RequireApplicationStarted => true;

		public CalendarItemSourceListFragment()
		{
			// Options menu support is enabled on create, so OnCreateOptionsMenu below gets called.
			OnCreateAsObservable
				.SubscribeWeakWithLogging(_ => HasOptionsMenu = true)
				.AddTo(LifetimeCleanable);

			// Both menu actions switch the view model state, then reload so rows rebind with the
			// indicators for that state.
			RegisterMenuAction(Resource.Id.menu_calendar_item_source_list_view_reordering, _ =>
			{
				ViewModel.SetState(CalendarItemSourceListViewModel.State.Reordering);
				return ViewModel.ReloadAsync();
			});

			RegisterMenuAction(Resource.Id.menu_calendar_item_source_list_view_deleting, _ =>
			{
				ViewModel.SetState(CalendarItemSourceListViewModel.State.Deleting);
				return ViewModel.ReloadAsync();
			});

			// The parameter is the (calendarId, labelDefinitionId) tuple packed by
			// DeleteConfirmationDialog.Create.
			this.RegisterOnViewResult<DeleteConfirmationDialog.Result>(async x =>
			{
				if (x.IsCanceled) return;
				await ViewModel.DeleteAsync(x.Parameter.calendarId, x.Parameter.calendarLabelDefinitionId);
				await ViewModel.ReloadAsync();
			});

			this.RegisterOnViewResult<CalendarLabelEditDialog.Result>(async x =>
			{
				if (x.IsCanceled) return;
				// A null Parameter marks a dialog opened with CreateForCreation; otherwise it
				// carries the ids of the label being updated. A null name becomes an empty string.
				var result = await (x.Parameter == null
					? ViewModel.CreateCalendarLabelAsync(x.Name ?? "", x.SelectedColor)
					: ViewModel.UpdateCalendarLabelAsync(x.Parameter.CalendarId, x.Parameter.CalendarLabelDefinitionId, x.Name ?? "", x.SelectedColor));
				// The message is shown after returning to the main thread, since the awaited view
				// model call may resume elsewhere.
				await UIDispatcher.OnMainThread();
				result.DisplayMessageIfNeeded(this);
				// The list is reloaded only on success; a failure just shows its message.
				if (result.IsSucceeded)
				{
					await ViewModel.ReloadAsync();
				}
			});

			this.RegisterOnViewResult<ReadOnlyCalendarEditDialog.Result>(async x =>
			{
				if (x.IsCanceled) return;
				await ViewModel.UpdateReadOnlyCalendarColorAsync(x.Parameter, x.SelectedColor);
				await ViewModel.ReloadAsync();
			});

			this.RegisterOnViewResult<CalendarProviderCalendarEditDialog.Result>(async x =>
			{
				if (x.IsCanceled) return;
				await ViewModel.UpdateCalendarProviderCalendarAsync(x.Parameter, x.Name ?? "", x.SelectedColor);
				await ViewModel.ReloadAsync();
			});
		}

		protected override void InitializeViewModel(CalendarItemSourceListViewModel viewModel, Args args)
		{
			// Initialization is started without awaiting; the view model is not ready when this
			// returns.
			viewModel.InitializeAsync().Forget();
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.menu_calendar_item_source_list_view, menu);
			menu.SetActionViewItemSelected(this);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		protected override CalendarItemSourceListViewModel CreateViewModel(IViewStateLifecycle lifecycle)
		{
			return new CalendarItemSourceListViewModel(lifecycle);
		}

		protected override void SetupView(CalendarItemSourceListViewModel viewModel, View view)
		{
			// base.SetupView must run first, because it calls CreateAdapter, which assigns
			// _adapter used below.
			base.SetupView(viewModel, view);

			_adapter.SourceSelected
				.SubscribeAsViewAction(this, async x =>
				{
					// In Normal state a click opens an editor chosen by the source's underlying
					// type. In Deleting state only labels open a confirmation. Reordering clicks
					// do nothing here.
					switch (ViewModel.CurrentState.Value)
					{
						case CalendarItemSourceListViewModel.State.Normal:
						{
							switch (x.Value)
							{
								case CalendarLabel label:
								{
									var (color, colorsUsed) = await ViewModel.GetLabelColorAsync(label.CalendarId, label.Id);
									var item = await ViewModel.GetLabelEditItem(label.Id);
									// The negated CanEditName of the label's edit item is passed
									// along with the current name and colours.
									await CalendarLabelEditDialog.CreateForUpdate(label.CalendarId, label.Id, label.Name, color, colorsUsed, !item.CanEditName)
										.ShowAsync(this);
									break;
								}
								case GarvivikReadOnlyCalendarInfo calendar:
								{
									var usedColors = ViewModel.GetUsedCalendarColors(calendar.Color);
									await ReadOnlyCalendarEditDialog.Create(calendar.Id, calendar.Name, calendar.Color, usedColors)
										.ShowAsync(this);
									break;
								}
								case ReadableCalendarProviderCalendar calendar:
								{
									var usedColors = ViewModel.GetUsedCalendarColors(calendar.Color);
									await CalendarProviderCalendarEditDialog.Create(calendar.CalendarProviderId, calendar.Name, x.Color, usedColors)
										.ShowAsync(this);
									break;
								}
							}

							break;
						}
						case CalendarItemSourceListViewModel.State.Deleting:
						{
							if (x.Value is CalendarLabel label)
							{
								await DeleteConfirmationDialog.Create(label).ShowAsync(this);
							}

							break;
						}
					}
				})
				.AddTo(SetupViewCleanable);

			_adapter.CommandSelected
				.SubscribeAsViewAction(this, async x =>
				{
					// Commands are told apart by their caption resource id; only the create-label
					// command is handled, and others are ignored.
					switch (x.Definition.Caption)
					{
						case Resource.String.calendar_item_source_list_view_header_create:
						{
							var (color, colorsUsed) = await ViewModel.GetLabelColorForCreationAsync();
							await CalendarLabelEditDialog.CreateForCreation(color, colorsUsed).ShowAsync(this);
							break;
						}
					}
				})
				.AddTo(SetupViewCleanable);

			// A new mode starts only when none is active, so repeated view setup does not stack
			// modes. In Normal state any open mode is finished, which runs OnDestroyActionMode.
			if (ViewModel.CurrentState.Value != CalendarItemSourceListViewModel.State.Normal)
			{
				if (_actionMode == null)
				{
					// With no context or activity, _actionMode stays null and the callback is
					// still stored.
					_actionMode = Context?.GetGarvivikActivity()?.StartSupportActionMode(_actionModeCallback = new ActionModeCallback(this, viewModel.CurrentState.Value));
				}
			}
			else
			{
				_actionMode?.Finish();
			}
		}

		protected override AdapterBase CreateAdapter()
		{
			// Stored in the typed field so SetupView can reach SourceSelected, which AdapterBase
			// does not expose.
			return _adapter = new Adapter(SetupViewLifecycleOwner, ViewModel);
		}

		private class Adapter : AdapterBase, ISimpleReorderableAdapter
		{
			public IObservable<CalendarItemSourceListViewModelItem.Source> SourceSelected => _sourceSelected;

			private readonly Subject<CalendarItemSourceListViewModelItem.Source> _sourceSelected = new Subject<CalendarItemSourceListViewModelItem.Source>();
			private ItemTouchHelper? _reorderHelper;

			public Adapter(ILifecycleOwner owner, CalendarItemSourceListViewModel viewModel) : base(owner, viewModel)
			{
			}

			public override void SetupWithRecyclerView(RecyclerView recyclerView)
			{
				base.SetupWithRecyclerView(recyclerView);

				// The touch helper only moves rows; drags are started by hand from the indicator,
				// and moves go through Reorder.
				_reorderHelper = new ItemTouchHelper(new SimpleReorderCallback());
				_reorderHelper.AttachToRecyclerView(recyclerView);
			}

			protected override RecyclerView.ViewHolder OnCreateSourceViewHolder(ViewGroup parent)
			{
				var viewHolder = RecyclerViewViewHolder.FromView(this, new CalendarItemSourceListItem(parent.Context));
				viewHolder.ItemView.Click += (sender, args) =>
				{
					if (viewHolder.AdapterPosition < 0) return;
					var item = (CalendarItemSourceListViewModelItem.Source) GetItemFromPosition(viewHolder.AdapterPosition);
					_sourceSelected.OnNext(item);
				};
				viewHolder.ItemView.IndicatorTouch += (sender, args) =>
				{
					// Drags start only in Reordering state, the only state where the indicator is
					// shown.
					if (ViewModel.CurrentState.Value != CalendarItemSourceListViewModel.State.Reordering)
						return;

					_reorderHelper.StartDrag(viewHolder);
				};
				return viewHolder;
			}

			protected override void OnBindSourceViewHolder(RecyclerView.ViewHolder holder, CalendarItemSourceListViewModelItem.Source source)
			{
				var view = (CalendarItemSourceListItem) holder.ItemView;
				view.Title = source.Value.Name;
				view.SetIconResource(Resource.Drawable.ic_circle_24dp);
				view.SetIconScaleType(ImageView.ScaleType.CenterInside);
				// Every source uses the same circle icon, tinted with the source's colour.
				view.IconTintList = ColorStateList.ValueOf(source.Color.ToAndroidColor());

				// Each state sets the indicator visibility explicitly, because recycled views keep
				// the values from earlier binds.
				switch (ViewModel.CurrentState.Value)
				{
					case CalendarItemSourceListViewModel.State.Normal:
					{
						view.SetIndicatorVisibility(ViewStates.Gone);
						break;
					}
					case CalendarItemSourceListViewModel.State.Reordering:
					{
						view.SetIndicatorResource(Resource.Drawable.ic_drag_horizontal_variant_24dp);
						view.IndicatorTintList = KnownColors.LightBlack.ToColorStateList();
						view.SetIndicatorVisibility(ViewStates.Visible);
						break;
					}
					case CalendarItemSourceListViewModel.State.Deleting:
					{
						view.SetIndicatorVisibility(ViewStates.Gone);
						break;
					}
					default: throw new ArgumentOutOfRangeException();
				}
			}

			/// <summary>
			/// The view model decides whether the move is allowed. On false nothing changes and
			/// false is returned. On success, for example moving from position 3 to position 5, the
			/// rows are moved on screen and the returned function's task starts without being
			/// awaited.
			/// </summary>
			public bool Reorder(RecyclerView.ViewHolder from, RecyclerView.ViewHolder to)
			{
				var fromPosition = from.AdapterPosition;
				var toPosition = to.AdapterPosition;
				if (!ViewModel.MoveItem(fromPosition, toPosition, out var func)) return false;
				NotifyItemMoved(fromPosition, toPosition);
				func.Invoke().Forget();
				return true;
			}
		}

		private class ActionModeCallback : GarvivikActionModeCallbackBase
		{
			/// <summary>
			/// When true, destroying the mode leaves the view model state as it is instead of
			/// resetting it to Normal.
			/// </summary>
			public bool PreserveReorderingModeOnDestroy { get; set; }

			private readonly CalendarItemSourceListFragment _fragment;
			private readonly CalendarItemSourceListViewModel.State _state;

			public ActionModeCallback(CalendarItemSourceListFragment fragment, CalendarItemSourceListViewModel.State state)
			{
				_fragment = fragment;
				_state = state;
			}

			public override bool OnCreateActionMode(ActionMode mode, IMenu menu)
			{
				// The title depends on the state. Normal throws because a mode is only started for
				// the other states.
				mode.Title = _fragment.GetString(_state switch
				{
					CalendarItemSourceListViewModel.State.Reordering => Resource.String.calendar_item_source_list_view_reordering_message,
					CalendarItemSourceListViewModel.State.Deleting => Resource.String.calendar_item_source_list_view_deleting_message,
					_ => throw new InvalidOperationException()
				});
				return true;
			}

			/// <summary>
			/// Returning false tells the action mode the menu needs no update.
			/// </summary>
			public override bool OnPrepareActionMode(ActionMode mode, IMenu menu) => false;

			/// <summary>
			/// Clears the fragment's references so the next SetupView can start a new mode, then
			/// reloads to rebind rows for the current state.
			/// </summary>
			public override void OnDestroyActionMode(ActionMode mode)
			{
				if (!PreserveReorderingModeOnDestroy)
				{
					_fragment.ViewModel.SetState(CalendarItemSourceListViewModel.State.Normal);
				}

				_fragment._actionMode = null;
				_fragment._actionModeCallback = null;

				_fragment.ViewModel.ReloadAsync().Forget();
			}

			/// <summary>
			/// The flag is set before Finish, so the OnDestroyActionMode that Finish triggers skips
			/// the reset to Normal. A null mode only sets the flag.
			/// </summary>
			public void PauseActionMode(ActionMode? mode)
			{
				PreserveReorderingModeOnDestroy = true;
				mode?.Finish();
			}
		}

		/// <summary>
		/// The dialog's parameter is the label's calendar id and definition id, handed back to the
		/// result handler.
		/// </summary>
		public class DeleteConfirmationDialog : OkCancelDialog<(ClientCalendarId calendarId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId)>

		{
			public static DeleteConfirmationDialog Create(CalendarLabel label)
			{
				// Stamp labels and plain labels get different confirmation messages; the title and
				// button text are shared.
				return Create<DeleteConfirmationDialog, Result>((label.CalendarId, label.Id),
					Application.Context.GetString(Resource.String.calendar_item_source_list_view_deleting_dialog_title),
					Application.Context.GetString(label.IsStamp
						? Resource.String.calendar_item_source_list_view_deleting_dialog_stamp_message
						: Resource.String.calendar_item_source_list_view_deleting_dialog_label_message),
					Application.Context.GetString(Resource.String.calendar_item_source_list_view_deleting_dialog_delete));
			}

			/// <summary>
			/// A separate Result type keeps this dialog's results apart from other dialogs' results
			/// in RegisterOnViewResult.
			/// </summary>
			public new class Result : AnonymousResult
			{
			}
		}

		/// <summary>
		/// Closes any mode without its own reset, then sets Normal and reloads here. If a mode was
		/// open, its destroy callback also starts a reload.
		/// </summary>
		public void EscapeToNormalState()
		{
			_actionModeCallback?.PauseActionMode(_actionMode);
			ViewModel.SetState(CalendarItemSourceListViewModel.State.Normal);
			ViewModel.ReloadAsync().Forget();
		}
	}
}
