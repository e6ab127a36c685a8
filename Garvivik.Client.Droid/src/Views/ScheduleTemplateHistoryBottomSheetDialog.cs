/*
 * Shows a bottom sheet that lists schedule templates and, optionally, past schedule history
 * entries, and reports the user's choice back as a Result. Create stores the inputs as Args in the
 * fragment arguments. OnViewCreated builds an Adapter over them and routes its four observable
 * streams to result handlers or to background deletion. Picking a template, the new-template row
 * or a history row sets a Result and dismisses the sheet. Cancelling sets a Canceled result
 * instead. Swiping a history row removes it from the adapter's own copy of the list and deletes it
 * on a worker thread through ScheduleHistory, while the sheet stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Data.Repositories;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Shared;
using MessagePack;
using Action = System.Action;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Android Scheduleテンプレート履歴一覧のダイアログ。
    /// </summary>
    public class ScheduleTemplateHistoryBottomSheetDialog : GarvivikBottomSheetDialogBase<ScheduleTemplateHistoryBottomSheetDialog.Args, ScheduleTemplateHistoryBottomSheetDialog.Result>
    {
        /// <summary>
        /// The inflated layout must contain a RecyclerView with the recyclerView id, because
        /// OnViewCreated looks it up by that id.
        /// </summary>
        protected override int LayoutResource => Resource.Layout.fragment_schedule_template_history_bottom_sheet_dialog;

        /// <summary>
        /// The dialog receives its lists only through Arguments, which the base class hands back to
        /// OnViewCreated as args.
        /// </summary>
        public static ScheduleTemplateHistoryBottomSheetDialog Create(
            bool showHistory, IReadOnlyList<TemplateItem> templateItems, IReadOnlyList<HistoryItem> historyItems) =>
            new ScheduleTemplateHistoryBottomSheetDialog
            {
                Arguments = new Args
                {
                    ShowHistory = showHistory,
                    TemplateItems = templateItems,
                    HistoryItems = historyItems,
                }.ToBundle<Result>()
            };

        protected override void OnViewCreated(View view, Args args)
        {
            var recyclerView = view.FindById<RecyclerView>(Resource.Id.recyclerView);
            // The adapter copies the history list with ToList, so swipe removals shrink that copy
            // and leave args.HistoryItems untouched.
            var adapter = new Adapter(DialogViewLifecycleOwner, args.ShowHistory, args.TemplateItems, args.HistoryItems);

            // Passing adapter.CanSwipe limits swiping to rows that map to real history entries, so
            // headers, template rows and the empty-state row stay fixed.
            var itemTouchHelper = new ItemTouchHelper(new SwipeDeleteCallback(recyclerView, adapter.CanSwipe));

            // Each subscription is added to ViewCleanable, so it lives only as long as this view.
            adapter.TemplateSelected.SubscribeWeakWithLogging(x =>
            {
                OnDialogResult(x);
            })
            .AddTo(ViewCleanable);
            adapter.TemplateNew.SubscribeWeakWithLogging( _=>
            {
                OnDialogResult(ResultState.TemplateNew);
            })
            .AddTo(ViewCleanable);
            adapter.HistorySelected.SubscribeWeakWithLogging(x =>
            {
                OnDialogResult(ResultState.HistorySelected, x);
            })
            .AddTo(ViewCleanable);
            // The deletion task is started and not awaited, so the sheet stays open and the row is
            // already gone from the list when the store delete runs.
            adapter.HistoryDelete.SubscribeWeakWithLogging(x =>
            {
                HistoryDelete(x).Forget();
            })
            .AddTo(ViewCleanable);

            recyclerView.SetLayoutManager(new LinearLayoutManager(view.Context));
            recyclerView.SetAdapter(adapter);
            // The callback receives the row's view type as an int. Only the two section headers
            // get a full-bleed divider, and every other row gets none.
            recyclerView.AddItemDecoration(new ViewTypeDividerItemDecoration(recyclerView.Context, x =>
            {
                switch ((Adapter.ViewType)x)
                {
                    case Adapter.ViewType.TemplateHeader: return PositionDividerItemDecoration.DividerKind.FullBleed;
                    case Adapter.ViewType.HistoryHeader: return PositionDividerItemDecoration.DividerKind.FullBleed;
                    default: return PositionDividerItemDecoration.DividerKind.None;
                }
            }));
            // Registered as a data observer, so it is told about the removals and the empty-state
            // insertion that RemoveRangeAsync announces.
            adapter.RegisterAdapterDataObserver(new RecyclerViewAdapterOverScrollIfContentScrollsViewObserver(recyclerView));

            itemTouchHelper.AttachToRecyclerView(recyclerView);
        }

        /// <summary>
        /// Only a result is set here, with no Dismiss call, because the cancel path is already
        /// closing the dialog.
        /// </summary>
        public override void OnCancel(IDialogInterface? dialog)
        {
            var result = new Result { State = ResultState.Canceled };
            SetResult(result);
        }

        /// <summary>
        /// Used for the new-template row, so the result carries only the state and every ID stays
        /// null.
        /// </summary>
        private void OnDialogResult(ResultState state)
        {
            var result = new Result { State = state };
            SetResult(result);
            Dismiss();
        }
        
        /// <summary>
        /// Only SelectedTemplateId is filled in, and both history IDs stay null.
        /// </summary>
        private void OnDialogResult(TemplateItem selectedTemplate)
        {
            var result = new Result
            {
                State = ResultState.TemplateSelected,
                SelectedTemplateId = selectedTemplate.TemplateId,
            };
            SetResult(result);
            Dismiss();
        }

        /// <summary>
        /// Both IDs are copied as they are. An item built from a Garvivik history item carries only
        /// HistoryId, and one built from an external item carries only ExternalHistoryId.
        /// </summary>
        private void OnDialogResult(ResultState state, HistoryItem selectedHistory)
        {
            var result = new Result
            {
                State = state,
                SelectedHistoryId = selectedHistory.HistoryId,
                SelectedExternalHistoryId = selectedHistory.ExternalHistoryId,
            };
            SetResult(result);
            Dismiss();
        }

        /// <summary>
        /// Runs on the thread pool. Each ID that is present is deleted through the DeleteHistory
        /// overload for its type, and an item with neither ID deletes nothing.
        /// </summary>
        private Task HistoryDelete(HistoryItem selectedHistory)
        {
            return Task.Run(() =>
            {
                var procedure = new ScheduleHistory();

                if (selectedHistory.HistoryId != null)
                {
                    procedure.DeleteHistory(selectedHistory.HistoryId.Value);
                }

                if (selectedHistory.ExternalHistoryId != null)
                {
                    procedure.DeleteHistory(selectedHistory.ExternalHistoryId.Value);
                }
            });
        }
        
        /// <summary> シリアライズのため public で公開していますが、直接操作することを想定していません。 </summary>
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        [MessagePackObject]
        public class Args : BottomSheetDialogArgs<Result>
        {
            /// <summary>
            /// When ShowHistory is false, the adapter leaves out the whole history section,
            /// including its header and empty-state row.
            /// </summary>
            [Key(1)] public bool ShowHistory { get; set; }
            [Key(2)] public IReadOnlyList<TemplateItem> TemplateItems { get; set; }
            [Key(3)] public IReadOnlyList<HistoryItem> HistoryItems { get; set; }
        }
        
        [MessagePackObject]
        public class Result : DialogResult
        {
            /// <summary>
            /// State is always set. The ID properties are meaningful only for the state that fills
            /// them in.
            /// </summary>
            [Key(0)] public ResultState State { get; set; }

            [Key(1)] public ClientScheduleTemplateId? SelectedTemplateId { get; set; }
            [Key(2)] public ClientUserScheduleHistoryId? SelectedHistoryId { get; set; }
            [Key(3)] public ClientUserExternalScheduleHistoryId? SelectedExternalHistoryId { get; set; }
        }

        /// <summary>
        /// Canceled is the zero value, so a Result whose State was never assigned reads as
        /// Canceled.
        /// </summary>
        public enum ResultState
        {
            Canceled,
            TemplateSelected,
            TemplateNew,
            HistorySelected,
        }

        private class Adapter : CleanableRecyclerViewAdapter, SwipeDeleteCallback.ISwipeDeletableAdapter
        {
            /// <summary>
            /// These values double as the RecyclerView view-type ints, and the divider decoration
            /// casts them back.
            /// </summary>
            public enum ViewType
            {
                TemplateHeader,
                TemplateItem,
                TemplateNew,
                HistoryHeader,
                HistoryItem,
                HistoryEmpty,
            }

            /// <summary>
            /// The four subjects are raised from row click handlers and from RemoveRangeAsync, and
            /// the dialog subscribes to them in OnViewCreated.
            /// </summary>
            public IObservable<TemplateItem> TemplateSelected => _templateSelected;
            private readonly Subject<TemplateItem> _templateSelected = new Subject<TemplateItem>();

            public IObservable<Unit> TemplateNew => _templateNew;
            private readonly Subject<Unit> _templateNew = new Subject<Unit>();

            public IObservable<HistoryItem> HistorySelected => _historySelected;
            private readonly Subject<HistoryItem> _historySelected = new Subject<HistoryItem>();
            public IObservable<HistoryItem> HistoryDelete => _historyDelete;
            private readonly Subject<HistoryItem> _historyDelete = new Subject<HistoryItem>();

            private readonly IReadOnlyList<TemplateItem> _templateItems;
            private readonly bool _showHistory;
            /// <summary>
            /// A mutable copy that shrinks as rows are swiped away, whereas the template list never
            /// changes.
            /// </summary>
            private readonly List<HistoryItem> _historyItems;

            public Adapter(ILifecycleOwner owner,
                bool showHistory, IReadOnlyList<TemplateItem> templateItems,
                IReadOnlyList<HistoryItem> historyItems)
                : base(owner)
            {
                _showHistory = showHistory;
                _templateItems = templateItems;
                _historyItems = historyItems.ToList();
            }

            /// <summary>
            /// Position 0 is the template header, so it maps to -1 and the new-template row maps to
            /// _templateItems.Count.
            /// </summary>
            private int GetTemplateIndex(int position)
            {
                return position - 1;
            }
            /// <summary>
            /// The template section is a header, one row per template, and the new-template row.
            /// For example, 3 templates give 5 rows at positions 0 to 4.
            /// </summary>
            private int GetTemplateViewItemCount()
            {
                return _templateItems.Count + 2;
            }

            /// <summary>
            /// Skips the whole template section and the history header. With 3 templates, position
            /// 5 maps to -1 (the header) and position 6 maps to history index 0.
            /// </summary>
            private int GetHistoryIndex(int position)
            {
                return position - GetTemplateViewItemCount() - 1;
            }
            /// <summary>
            /// When history is shown, the header is followed by at least one body row, so an empty
            /// list still gets its message row. For example, 0 entries give 2 rows and 4 entries
            /// give 5.
            /// </summary>
            private int GetHistoryViewItemCount()
            {
                if (!_showHistory)
                    return 0;
                return Math.Max(_historyItems.Count, 1) + 1;
            }

            /// <summary>
            /// For example, 3 templates with history shown and no entries give 5 + 2 = 7 rows.
            /// </summary>
            public override int ItemCount => GetTemplateViewItemCount() + GetHistoryViewItemCount();

            /// <summary>
            /// Traced with 2 templates and history shown: position 0 is TemplateHeader, 1 and 2 are
            /// TemplateItem, 3 is TemplateNew, 4 is HistoryHeader, and 5 is HistoryItem or
            /// HistoryEmpty. When history is hidden, ItemCount stops at the template section, so
            /// the history branch is never reached.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                if (position < GetTemplateViewItemCount())
                {
                    var index = GetTemplateIndex(position);
                    if (index == -1)
                        return (int)ViewType.TemplateHeader;
                    if (index < _templateItems.Count)
                        return (int)ViewType.TemplateItem;
                    return (int)ViewType.TemplateNew;
                }

                var historyIndex = GetHistoryIndex(position);
                if (historyIndex == -1)
                    return (int)ViewType.HistoryHeader;
                if (historyIndex < _historyItems.Count)
                    return (int)ViewType.HistoryItem;
                return (int)ViewType.HistoryEmpty;
            }

            /// <summary>
            /// The click handlers read AdapterPosition when the click happens rather than the
            /// position at bind time, so recycled or shifted holders still resolve to their current
            /// item.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                switch ((ViewType)viewType)
                {
                    case ViewType.TemplateHeader:
                        return RecyclerViewViewHolder.FromView(this, new SectionHeaderListItem(parent.Context));
                    case ViewType.TemplateItem:
                    {
                        var item = new ScheduleTemplateListItem(parent.Context);
                        var viewHolder = RecyclerViewViewHolder.FromView(this, item);

                        item.Click += (sender, e) =>
                        {
                            // AdapterPosition is -1 while a holder is being removed, which gives
                            // index -2 here, so the check drops that click.
                            var index = GetTemplateIndex(viewHolder.AdapterPosition);
                            if (index >= 0)
                                _templateSelected.OnNext(_templateItems[index]);
                        };

                        return viewHolder;
                    }
                    case ViewType.TemplateNew:
                    {
                        var item = new OneLineListItem(parent.Context);
                        var viewHolder = RecyclerViewViewHolder.FromView(this, item);

                        item.Click += (sender, e) =>
                        {
                            _templateNew.OnNext(Unit.Default);
                        };

                        return viewHolder;
                    }
                    case ViewType.HistoryHeader:
                        return RecyclerViewViewHolder.FromView(this, new SectionHeaderListItem(parent.Context));
                    case ViewType.HistoryItem:
                    {
                        var item = new ScheduleHistoryListItem(parent.Context);
                        var viewHolder = RecyclerViewViewHolder.FromView(this, item);

                        item.LongClickable = true;
                        item.Click += (sender, e) =>
                        {
                            // A -1 AdapterPosition gives a negative index whatever the template
                            // count, so the check drops clicks on a row that is being removed.
                            var index = GetHistoryIndex(viewHolder.AdapterPosition);
                            if (index >= 0)
                                _historySelected.OnNext(_historyItems[index]);
                        };

                        return viewHolder;
                    }
                    case ViewType.HistoryEmpty:
                        // Shown only when history is enabled and the list is empty, as a
                        // full-width text row in the secondary style.
                        return RecyclerViewViewHolder.FromView(this, new TextView(parent.Context, null, 0, Resource.Style.secondary)
                        {
                            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                        });
                    default:
                        // Only values of ViewType produced by GetItemViewType are expected here.
                        throw new ArgumentOutOfRangeException(nameof(viewType));
                }
            }

            /// <summary>
            /// Binding dispatches on the holder's view class, not on the view type. Both headers
            /// share SectionHeaderListItem, so the title is chosen from ItemViewType.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                switch (holder)
                {
                    case RecyclerViewViewHolder<SectionHeaderListItem> sectionHeader:
                        sectionHeader.ItemView.Title = holder.ItemView.Context.GetString((Adapter.ViewType)holder.ItemViewType == Adapter.ViewType.TemplateHeader
                            ? Resource.String.templateSelectBottomSheet_section_template
                            : Resource.String.templateSelectBottomSheet_section_history);
                        break;
                    case RecyclerViewViewHolder<ScheduleHistoryListItem> history:
                    {
                        // Only HistoryItem positions create this holder type, so the index lies
                        // within _historyItems when binding.
                        var item = _historyItems[GetHistoryIndex(position)];

                        var itemView = history.ItemView;
                        itemView.Title = item.Title;
                        itemView.IconTintList = item.Color.ToColorStateList();
                        // An all-day entry shows the localized all-day text in the start slot and
                        // leaves the end slot empty.
                        itemView.StartsAt = item.IsAllday ? itemView.Context.GetString(Resource.String.allday) : item.StartsAt.ToTimeString();
                        itemView.EndsAt = item.IsAllday ? "" : item.EndsAt.ToTimeString();
                        itemView.Description = item.Comment;
                        itemView.SetAttributes(item.HasReminder, item.Location);
                        break;
                    }
                    case RecyclerViewViewHolder<ScheduleTemplateListItem> template:
                    {
                        var item = _templateItems[GetTemplateIndex(position)];

                        var itemView = template.ItemView;
                        itemView.Bind(item);
                        break;
                    }
                    case RecyclerViewViewHolder<OneLineListItem> templateNew:
                        // The new-template row's content does not depend on position, so it is set
                        // the same way on every bind.
                        templateNew.ItemView.SetIconResource(Resource.Drawable.graph_image);
                        templateNew.ItemView.SetTitle(Resource.String.templateSelectBottomSheet_templateAdd);
                        templateNew.ItemView.Activated = true;
                        break;
                    // Only the history empty-state row uses a plain TextView holder.
                    case RecyclerViewViewHolder<TextView> history:
                        history.ItemView.SetText(Resource.String.templateSelectBottomSheet_historyEmpty);
                        break;
                }
            }

            /// <summary>
            /// Rejects the history header (index -1), the empty-state row (index 0 when the count
            /// is 0), template rows (negative indexes) and holders with no position.
            /// </summary>
            public bool CanSwipe(RecyclerView.ViewHolder holder)
            {
                var index = GetHistoryIndex(holder.AdapterPosition);
                return index >= 0 && index < _historyItems.Count;
            }

            /// <summary>
            /// The delete events are raised before the list is shrunk, so subscribers receive the
            /// items. The range must lie within the history entries, or GetRange throws. The
            /// returned task is already complete, and the store deletion runs separately on the
            /// dialog side.
            /// </summary>
            public Task RemoveRangeAsync(int position, int range)
            {
                foreach (var item in _historyItems.GetRange(GetHistoryIndex(position), range))
                {
                    _historyDelete.OnNext(item);
                }

                _historyItems.RemoveRange(GetHistoryIndex(position), range);
                // Removing the last history entry brings the count to zero.
                // GetHistoryViewItemCount still reports one body row, so the empty-state row is
                // announced to the RecyclerView as an insertion after the removal.
                NotifyItemRangeRemoved(position, range);
                if (_historyItems.Count == 0)
                    NotifyItemInserted(position);

                return Task.CompletedTask;
            }
        }
        
        [MessagePackObject]
        public class TemplateItem : IScheduleTemplateListItem
        {
            /// <summary>
            /// Leaves every property unset, including the strings, which stay null. The converting
            /// constructor below uses empty strings instead.
            /// </summary>
            public TemplateItem()
            {
            }

            public TemplateItem(ScheduleTemplateItem baseItem)
            {
                Title = baseItem.ScheduleTitle ?? "";
                IsAllday = baseItem.IsAllday;
                StartTime = baseItem.StartTime;
                EndTime = baseItem.EndTime;
                Location = baseItem.Location ?? "";
                Comment = baseItem.Comment ?? "";
                // The colour comes from the third element of the label info. If GetLabelInfo
                // returns null, the positional pattern fails and Color becomes null.
                Color = baseItem.GetLabelInfo() is (_, _, var color, _) ? color : (Shared.Media.Color?)null;
                // True when the template has at least one reminder.
                HasReminder = baseItem.Reminders.Any();
                TemplateId = baseItem.Id;
            }

            [Key(1)] public string Title { get; set; }
            [Key(2)] public bool? IsAllday { get; set; }
            [Key(3)] public UserTime? StartTime { get; set; }
            [Key(4)] public UserTime? EndTime { get; set; }
            [Key(5)] public string Location { get; set; }
            [Key(6)] public string Comment { get; set; }
            [Key(7)] public Shared.Media.Color? Color { get; set; }
            [Key(8)] public bool HasReminder { get; set; }
            [Key(9)] public ClientScheduleTemplateId TemplateId { get; set; }
        }

        [MessagePackObject]
        public class HistoryItem
        {
            public HistoryItem()
            {
            }

            /// <summary>
            /// Color and exactly one ID are set according to the concrete history type. Any other
            /// subtype leaves Color at its default and both IDs null, so selecting it returns no ID
            /// and deleting it does nothing.
            /// </summary>
            public HistoryItem(ScheduleHistoryItemBase baseItem)
            {
                Title = baseItem.Title ?? "";
                IsAllday = baseItem.IsAllday;
                StartsAt = baseItem.StartsAt;
                EndsAt = baseItem.EndsAt;
                Location = baseItem.Location ?? "";
                Comment = baseItem.Comment ?? "";
                HasReminder = baseItem.Reminders.Any();

                switch (baseItem)
                {
                    case GarvivikScheduleHistoryItem garvivikItem:
                        Color = garvivikItem.GetLabelColor();
                        HistoryId = garvivikItem.HistoryId;
                        break;
                    case ExternalScheduleHistoryItem externalItem:
                        Color = externalItem.Color;
                        ExternalHistoryId = externalItem.ExternalHistoryId;
                        break;
                }
            }
            
            [Key(1)] public string Title { get; set; }
            [Key(2)] public bool IsAllday { get; set; }
            [Key(3)] public UserDateTime StartsAt { get; set; }
            [Key(4)] public UserDateTime EndsAt { get; set; }
            [Key(5)] public string Location { get; set; }
            [Key(6)] public string Comment { get; set; }
            [Key(7)] public Shared.Media.Color Color { get; set; }
            [Key(8)] public bool HasReminder { get; set; }
            [Key(9)] public ClientUserScheduleHistoryId? HistoryId { get; set; }
            [Key(10)] public ClientUserExternalScheduleHistoryId? ExternalHistoryId { get; set; }
        }
    }
}
