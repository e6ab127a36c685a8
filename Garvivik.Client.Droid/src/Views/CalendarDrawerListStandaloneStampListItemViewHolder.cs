/*
 * Shows a horizontal strip of stamp images inside one row of the calendar drawer list. The
 * constructor sets up the inner list once, and each Bind replaces its adapter with a new one built
 * over image-loading tasks for the given stamps, requested for monthly-calendar use. The adapter
 * creates plain square image views, clears each one on bind and fills it in when that stamp's task
 * completes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarDrawerListStandaloneStampListItemViewHolder : RecyclerViewViewHolder
    {
        protected RecyclerView StampsView { get; }

        public CalendarDrawerListStandaloneStampListItemViewHolder(ILifecycleOwner owner, ViewGroup parent) : base(owner, parent, Resource.Layout.CalendarDrawerListStandaloneStampListItem)
        {
            StampsView = ItemView.FindById<RecyclerView>(Resource.Id.stampsView);
            // Horizontal and not reversed, with a small-margin gap added between stamps by the
            // item decoration.
            StampsView.SetLayoutManager(new LinearLayoutManager(ItemView.Context, LinearLayoutManager.Horizontal, false));
            StampsView.AddItemDecoration(new SpacingItemDecoration(Orientation.Horizontal, ItemView.Context.Resources.GetDimensionPixelOffset(Resource.Dimension.smallMargin)));
        }

        public void Bind(ILifecycleOwner owner, IReadOnlyList<StandaloneStamp> stamps)
        {
            // Tasks are obtained once per Bind, in stamp order; scrolling back to a stamp awaits
            // the same task again instead of starting another load.
            StampsView.SetAdapter(new Adapter(ItemView.Context, owner, stamps.ConvertAll(x => x.LoadImageAsync(StampUsage.MonthlyCalendar))));
        }

        private class Adapter : CleanableRecyclerViewAdapter
        {
            private readonly Context _context;
            /// <summary>
            /// One task per stamp, indexed by adapter position.
            /// </summary>
            private readonly IReadOnlyList<Task<Bitmap?>> _stampImageTasks;

            public Adapter(Context context, ILifecycleOwner owner, IReadOnlyList<Task<Bitmap?>> stampImageTasks) : base(owner)
            {
                _context = context;
                _stampImageTasks = stampImageTasks;
            }

            public override int ItemCount => _stampImageTasks.Count;

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Width and height both use the day cell size, so every stamp cell is square.
                return RecyclerViewViewHolder.FromView(this, new ImageView(_context)
                {
                    LayoutParameters = new ViewGroup.LayoutParams(_context.Resources.GetDimensionPixelSize(Resource.Dimension.dayCellSize), _context.Resources.GetDimensionPixelSize(Resource.Dimension.dayCellSize)),
                });
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                async Task BindAsync()
                {
                    var view = (ImageView)holder.ItemView;
                    // Cleared before the await so a recycled view does not keep showing the
                    // previous stamp while this one loads.
                    view.SetImageResource(Android.Resource.Color.Transparent);
                    var bitmap = await _stampImageTasks[position];
                    if (holder.AdapterPosition != position)
                    {
                        return;
                    }
                    view.SetImageBitmap(bitmap);
                }

                // Binding does not wait for the image. A cell rebound during the await keeps
                // the image of its newer bind.
                BindAsync().Forget();
            }
        }
    }
}
