/*
 * Keeps a per-date cache of stamp renderers and draws them onto the calendar adorner surface.
 * RegisterListenersCore must run first. It subscribes to container updates, container removals and
 * stamp selection, each passed through the task pool scheduler, and it creates the buffer that
 * turns rendering requests into redraws. The handlers rebuild the renderer lists in _knownStamps
 * under a lock on each list. OnDraw and tap handling read snapshots of those lists for the dates
 * in the current viewport. Bitmaps are loaded once per stamp id, and every renderer of that stamp
 * reuses that load.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Views
{
	public class StampAdornerLayer : CalendarAdornerLayerBase
	{
		/// <summary>
		/// This is null until RegisterListenersCore runs, and callers use ?., so rendering requests
		/// made before then are dropped.
		/// </summary>
		private RenderingRequestBuffer<Unit> _renderingRequestBuffer;

		/// <summary>
		/// Maps each date to the renderers of the stamps whose origin date it is. Each list is also
		/// its own lock object, because the handlers and the readers touch it from different
		/// threads.
		/// </summary>
		private readonly ConcurrentDictionary<UserDate, List<StampRenderer>> _knownStamps =
			new ConcurrentDictionary<UserDate, List<StampRenderer>>();

		/// <summary>
		/// Holds one load per stamp id. Entries are never removed here, so later renderers of the
		/// same stamp reuse the first load.
		/// </summary>
		private readonly ConcurrentDictionary<StampId, ValueTask<Bitmap>> _loadedImages =
			new ConcurrentDictionary<StampId, ValueTask<Bitmap>>();

		private readonly IObservable<StampAdornerData> _updateSource;
		private readonly IReadOnlyReactiveProperty<SelectedStamp?> _selectedStamp;
		private readonly AdornerSize _stampSize;
		/// <summary>
		/// Margin added around each stamp's rectangle when hit-testing, so a touch just outside the
		/// drawn image still hits the stamp.
		/// </summary>
		private readonly int _tapExtensionSize;

		public StampAdornerLayer(
			ICalendarAdornerLayerSurface layerSurface,
			IAdornerSizeProvider sizeProvider,
			IObservable<StampAdornerData> updateSource,
			IReadOnlyReactiveProperty<SelectedStamp?> selectedStamp)
			: base(layerSurface, sizeProvider)
		{
			_updateSource = updateSource;
			_selectedStamp = selectedStamp;

			var stampSize = sizeProvider.ResolveDimensionPixelSize(2131165308);
			_tapExtensionSize = sizeProvider.ResolveDimensionPixelSize(2131165309);

			_stampSize = new AdornerSize(stampSize, stampSize);
		}

		protected override IDisposable RegisterListenersCore()
		{
			// Splits the update stream by event type. Remove events drop cached dates, and every
			// other event merges new stamp data.
			var updateDisposable = _updateSource
				.Where(x => x.Event != CalendarAdornerContainerEvent.Remove)
				.ObserveOn(TaskPoolScheduler.Default)
				.SubscribeWeakOnOriginalThread(x => HandleContainerUpdated(x));

			var deleteDisposable = _updateSource
				.Where(x => x.Event == CalendarAdornerContainerEvent.Remove)
				.ObserveOn(TaskPoolScheduler.Default)
				.SubscribeWeakOnOriginalThread(x => HandleContainerDeleted(x));

			var selectionDisposable = _selectedStamp
				.ObserveOn(TaskPoolScheduler.Default)
				.SubscribeWeakOnOriginalThread(x => HandleSelectedStampUpdated(x));

			// Created here, so image loads and handlers can request rendering only after listeners
			// exist. Each request it emits becomes a RequestRedraw call.
			_renderingRequestBuffer = new RenderingRequestBuffer<Unit>();
			var renderingRequestDisposable = _renderingRequestBuffer.RenderingRequested
				.SubscribeWeakOnOriginalThread(x => RequestRedraw(x.IsUrgent));

			return StableCompositeDisposable.Create(
				StableCompositeDisposable.Create(updateDisposable, deleteDisposable),
				StableCompositeDisposable.Create(selectionDisposable, renderingRequestDisposable));
		}

		/// <summary>
		/// A viewport change leaves the cache alone, because renderers are already keyed by date
		/// and a redraw picks up the newly visible ones.
		/// </summary>
		protected override void ChangeViewportCore(UserTerm currentViewport) => RequestRedraw(isUrgent: true);

		protected override void OnDraw(Canvas canvas, UserTerm currentViewport)
		{
			var renderers = GetVisibleRenderers(currentViewport);
			// Sorted by PlacedAt ascending, so later-placed stamps are drawn last and end up on
			// top. Tap handling walks the reverse order for the same reason.
			foreach (var stampRenderer in renderers.OrderBy(x => x.Stamp.PlacedAt))
				stampRenderer.Render(canvas);
		}

		private IReadOnlyList<StampRenderer> GetVisibleRenderers(UserTerm viewport)
		{
			var renderers = new List<StampRenderer>();

			// Copies each date's list under its lock, which gives a snapshot that the handlers may
			// change afterwards without disturbing the caller's iteration.
			foreach (var date in viewport)
			{
				if (!_knownStamps.TryGetValue(date, out var known))
					continue;

				lock (known)
					renderers.AddRange(known);
			}

			return renderers;
		}

		/// <summary>
		/// Merges the stamps reported for each date of the update's weeks into the cache, matching
		/// them by GetId. For example, with cached [A, B] and incoming [B moved, C], B is found and
		/// replaced by a new renderer, A is not found and is removed, and C is added, which gives
		/// [B', C].
		/// </summary>
		private void HandleContainerUpdated(StampAdornerData args)
		{
			// Read once per update, so every renderer built in this pass sees the same selection.
			var selectedStamp = _selectedStamp.Value;

			var stampGroups = args.Stamps.ToLookup(x => x.OriginDate);

			var hasChanged = false;
			foreach (var date in args.Weeks.SelectMany(x => x.Term))
			{
				// Filled lazily by GetDayRect, so SizeProvider.GetRect runs at most once per date
				// and only when a renderer must be built.
				DayRect? dayRect = default;
				var newStamps = stampGroups[date].ToList();
				var currentStamps = _knownStamps.GetOrAdd(date, _ => new List<StampRenderer>());
				lock (currentStamps)
				{
					// Skips dates with nothing cached and nothing incoming. The empty list that
					// GetOrAdd added stays in the dictionary.
					if (currentStamps.Count == 0 && newStamps.Count == 0)
						continue;

					// Walks backwards, so RemoveAt and the appends at the end don't shift entries
					// that are still to be visited.
					for (var i = currentStamps.Count - 1; i >= 0; i--)
					{
						var currentStamp = currentStamps[i];
						var index = newStamps.FindIndex(x => x.GetId() == currentStamp.Stamp.GetId());
						if (index < 0)
						{
							currentStamps.RemoveAt(i);
							hasChanged = true;
							continue;
						}

						var newStamp = newStamps[index];
						// Removing the match leaves newStamps holding only stamps that are not
						// cached yet, and the loop below adds those.
						newStamps.RemoveAt(index);

						if (currentStamp.Stamp.Position != newStamp.Position)
						{
							currentStamps.RemoveAt(i);
							currentStamps.Add(CreateStampRenderer(newStamp));
							hasChanged = true;
							continue;
						}

						if (currentStamp.Stamp.PlacedAt != newStamp.PlacedAt)
							hasChanged = true;
					}

					foreach (var stamp in newStamps)
					{
						currentStamps.Add(CreateStampRenderer(stamp));
						hasChanged = true;
					}
				}

				// Ends the loop body before the local functions, which are declared after it and
				// run only when called.
				continue;

				DayRect GetDayRect() => dayRect ?? (dayRect = SizeProvider.GetRect(date)).Value;

				StampRenderer CreateStampRenderer(Stamp stamp)
				{
					var imageLoader = GetImageLoader(stamp.StampId);
					var rect = GetDayRect();
					var location = rect.GetStampLocation(stamp.Position);

					// Centres a square of the stamp size on the point that GetStampLocation
					// returns for the stamp's Position inside the day rectangle.
					var position = new AdornerRect(
						location.X - _stampSize.Width / 2,
						location.Y - _stampSize.Width / 2,
						_stampSize.Width,
						_stampSize.Height);

					var selectionType = default(StampSelectionType?);

					// Only the stamp whose id matches the current selection gets a selection type.
					// Every other renderer is created unselected.
					if (selectedStamp != null && stamp.GetId() == selectedStamp.Value.Stamp.GetId())
						selectionType = selectedStamp.Value.SelectionType;

					return new StampRenderer(stamp, imageLoader, position, selectionType);
				}
			}

			// Issues at most one rendering request per update, however many dates changed, and
			// marks it urgent when the update is.
			if (hasChanged)
				_renderingRequestBuffer?.RequestRendering(Unit.Default, isUrgent: args.IsUrgent);
		}

		/// <summary>
		/// Drops the cached lists for every date in the removed weeks. A redraw is requested only
		/// if a dropped list still held renderers.
		/// </summary>
		private void HandleContainerDeleted(StampAdornerData args)
		{
			var dates = args.Weeks.SelectMany(xs => xs.Term).ToArray();

			var hasChanged = false;
			foreach (var date in dates)
			{
				if (!_knownStamps.TryRemove(date, out var known))
					continue;

				if (known.Count > 0)
					hasChanged = true;
			}

			if (hasChanged)
				_renderingRequestBuffer?.RequestRendering(Unit.Default, isUrgent: args.IsUrgent);
		}

		/// <summary>
		/// Creates at most two new renderers. The renderer currently carrying a selection type is
		/// swapped for an unselected copy. Then the newly selected stamp's renderer is swapped for
		/// one that carries its selection type. A renderer's selection type is fixed at
		/// construction, so a change means a new renderer, which reuses the cached image load.
		/// </summary>
		private void HandleSelectedStampUpdated(SelectedStamp? selectedStamp)
		{
			// Snapshots every cached renderer with its date, copying each list under its own lock,
			// so the searches below hold no lock.
			var knownStamps = _knownStamps
				.SelectMany(x =>
				{
					lock (x.Value)
						return x.Value.Select(y => (x.Key, y)).ToArray();
				})
				.ToArray();

			(UserDate, StampRenderer)? current = knownStamps.Where(x => x.Item2.SelectionType.HasValue).FirstOrNull();

			var hasChanged = false;
			// Clearing step. FirstOrNull picks only the first renderer found with a selection
			// type.
			if (current != null)
			{
				var stamp = current.Value.Item2.Stamp;
				var newStamp = new StampRenderer(
					stamp,
					GetImageLoader(stamp.StampId),
					current.Value.Item2.Position);

				// If the date's list was removed in the meantime, the swap is skipped and no
				// redraw is counted for it.
				if (_knownStamps.TryGetValue(current.Value.Item1, out var known))
				{
					lock (known)
					{
						known.Remove(current.Value.Item2);
						known.Add(newStamp);
					}

					hasChanged = true;
				}
			}

			if (selectedStamp != null)
			{
				// Searches the snapshot, so the target's old renderer is the one before the
				// clearing step; renderers are removed by stamp id so the one added by the
				// clearing step is replaced too.
				var targetStamp = knownStamps
					.Where(x => x.Item2.Stamp.GetId() == selectedStamp.Value.Stamp.GetId())
					.FirstOrNull();

				if (targetStamp != null)
				{
					var stamp = targetStamp.Value.Item2.Stamp;
					var newStamp = new StampRenderer(
						stamp,
						GetImageLoader(stamp.StampId),
						targetStamp.Value.Item2.Position,
						selectedStamp.Value.SelectionType);

					if (_knownStamps.TryGetValue(targetStamp.Value.Item1, out var known))
					{
						lock (known)
						{
							known.RemoveAll(x => x.Stamp.GetId() == stamp.GetId());
							known.Add(newStamp);
						}

						hasChanged = true;
					}
				}
			}

			if (hasChanged)
				RequestRedraw(isUrgent: true);
		}

		/// <summary>
		/// Returns the stored load for the stamp id and starts it on the first request. A finished
		/// load asks for a non-urgent redraw, so renderers that were waiting on the image get
		/// drawn.
		/// </summary>
		private ValueTask<Bitmap> GetImageLoader(StampId stampId)
		{
			return _loadedImages.GetOrAdd(stampId, (x) =>
			{
				async ValueTask<Bitmap> Loader()
				{
					var bitmap = await Helpers.StampHelper.LoadImageAsync(new Stamps.GarvivikStamp(x), Helpers.StampUsage.MonthlyCalendar, null);
					_renderingRequestBuffer?.RequestRendering(Unit.Default, isUrgent: false);

					return bitmap;
				}

				return Loader();
			});
		}

		/// <summary>
		/// Hit-tests the visible stamps from the most recently placed down, so the topmost drawn
		/// stamp wins. Each stamp rectangle is grown by _tapExtensionSize first.
		/// </summary>
		public override ICalendarAdornerEvent GetEventOrNull(AdornerInputType inputType, AdornerLocation location)
		{
			switch (inputType)
			{
				case AdornerInputType.SingleTap:
				{
					var selectedStamp = _selectedStamp.Value;

					if (GetCurrentViewport() is not { } viewport)
						return null;

					var renderers = GetVisibleRenderers(viewport);
					foreach (var stampRenderer in renderers.OrderByDescending(x => x.Stamp.PlacedAt))
					{
						var render = stampRenderer.Position;
						render = render.Extend(_tapExtensionSize);
						if (!render.Contains(location))
							continue;

						// Tapping the selected stamp toggles it off, and tapping any other stamp
						// selects it.
						return selectedStamp != null && selectedStamp.Value.Stamp.GetId() == stampRenderer.Stamp.GetId()
							? new StampDeselectionEvent()
							: new StampSelectionEvent(stampRenderer.Stamp, stampRenderer.Position);
					}

					// A tap on empty space deselects when something is selected and otherwise
					// produces no event.
					return selectedStamp != null
						? new StampDeselectionEvent()
						: null;
				}

				// Starts a drag on the topmost stamp under the point. If the point hits no stamp,
				// there is no event.
				case AdornerInputType.LogTap:
				{
					if (GetCurrentViewport() is not { } viewport)
						return null;

					var renderers = GetVisibleRenderers(viewport);
					foreach (var stampRenderer in renderers.OrderByDescending(x => x.Stamp.PlacedAt))
					{
						var render = stampRenderer.Position;
						render = render.Extend(_tapExtensionSize);
						if (!render.Contains(location))
							continue;

						return new StampDragStartEvent(stampRenderer.Stamp, location);
					}

					return null;
				}

				default:
					return null;
			}
		}

		/// <summary>
		/// Holds one stamp's rectangle and selection type. Its bitmap renderer is built
		/// asynchronously once the image load completes, and Render draws nothing until then.
		/// </summary>
		private class StampRenderer
		{
			private IRenderer _renderer;

			public Stamp Stamp { get; }
			public AdornerRect Position { get; }
			public StampSelectionType? SelectionType { get; }

			public StampRenderer(
				Stamp stamp,
				ValueTask<Bitmap> imageLoader,
				AdornerRect position,
				StampSelectionType? selectionType = null)
			{
				Stamp = stamp;
				Position = position;
				SelectionType = selectionType;

				async Task Initialize()
				{
					// A load that yields null leaves _renderer unset, so this renderer never
					// draws.
					if (await imageLoader is not { } image)
						return;

					var decorated = false;
					var highlighted = false;
					// Select sets the decorated flag and Drag sets the highlighted flag. Without a
					// selection type, both flags stay false.
					if (selectionType != null)
					{
						switch (selectionType)
						{
							case StampSelectionType.Select:
								decorated = true;
								break;
							case StampSelectionType.Drag:
								highlighted = true;
								break;
						}
					}

					var renderer = new BitmapRenderer(image, position, decorated, highlighted);
					// Exchange publishes the finished renderer to Render, which reads _renderer
					// without a lock.
					Interlocked.Exchange(ref _renderer, renderer);
				}

				// Not awaited, so the constructor returns at once. The redraw after the load is
				// requested by GetImageLoader.
				Initialize().Forget();
			}

			public void Render(Canvas canvas) => _renderer?.Render(canvas);
		}
	}
}
