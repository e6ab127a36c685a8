/*
 * Backs an editable list of schedule templates that can be reordered, or marked for deletion and
 * later deleted for real. Templates last read from the model are kept in _originalItems, and the
 * shown _items list is rebuilt from them by UpdateItems, which hides ids pending deletion and
 * renumbers each template's Index to its row position. Only the reordering flag is saved as view
 * state. PrepareCoreAsync, reached through InitializeAsync or a state restore, must run before the
 * other members, since they read _serializableData. MoveItem changes _items alone until CommitMove
 * sends the move to the model, and deletions wait in _idsToDelete until CommitDeletionAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using MessagePack;
using Nito.AsyncEx;
using R = Garvivik.Client.Droid.Resource;


namespace Garvivik.Client.Droid.ViewModels {

    public class ScheduleTemplateManagementViewModel
        : MessagePackViewModelBase<ScheduleTemplateManagementViewModel.SerializableData> {

        /// <summary>
        /// View state saved through MessagePack; it holds only the reordering flag.
        /// </summary>
        [MessagePackObject]
        public class SerializableData {
            [Key(0)]
            public bool IsReordering { get; set; }
        }

        public IReadOnlyList<ListItem> Items => _items;

        /// <summary>
        /// Reads false until PrepareCoreAsync has stored the data.
        /// </summary>
        public bool IsReordering => _serializableData?.IsReordering ?? false;

        readonly ScheduleTemplateManagement _model = new ScheduleTemplateManagement();
        /// <summary>
        /// Ids marked for deletion but still in the model; UpdateItems hides them until they are
        /// unmarked or committed.
        /// </summary>
        readonly HashSet<ClientScheduleTemplateId> _idsToDelete = new HashSet<ClientScheduleTemplateId>();

        SerializableData _serializableData;

        /// <summary>
        /// Every rebuild starts from this list, so unmarking an id brings its row back without
        /// reading the model again.
        /// </summary>
        IReadOnlyList<ScheduleTemplateItem> _originalItems = Array.Empty<ScheduleTemplateItem>();
        List<ListItem> _items = new List<ListItem>();

        public ScheduleTemplateManagementViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle) {
        }

        /// <summary>
        /// A fresh screen starts outside reordering mode.
        /// </summary>
        public Task InitializeAsync() {
            var data = new SerializableData {IsReordering = false};
            return PrepareAsync(data);
        }

        protected override SerializableData GetSerializableData()
            => _serializableData ?? throw GetSaveStateBeforePreparedException();

        protected override Task PrepareCoreAsync(SerializableData data) {
            // Stored before the load so GetSerializableData works even while the profiled load
            // runs.
            _serializableData = data;

            return ProfilerHelper.Run(
                () => {
                    var items = _model.GetTemplates();
                    _originalItems = items;

                    UpdateItems(items, data.IsReordering);
                },
                session: ProfilerSession
            );
        }

        /// <summary>
        /// Only the flag changes here; _items takes the new mode the next time UpdateItems runs.
        /// </summary>
        public void SetReordering(bool isReordering) {
            if (_serializableData == null) {
                return;
            }

            if (_serializableData.IsReordering == isReordering) {
                return;
            }

            _serializableData.IsReordering = isReordering;
        }

        /// <summary>
        /// Both indices must be in range and point at available templates, so the AddNew row can
        /// never move or be a target. Only _items changes, and Data.Index is not renumbered. With
        /// [A,B,C], MoveItem(0,2) removes A to get [B,C], then inserts it at 2 to get [B,C,A].
        /// </summary>
        public bool MoveItem(int fromIndex, int toIndex) {
            if (fromIndex < 0) {
                return false;
            }

            if (fromIndex >= Items.Count) {
                return false;
            }

            var item = Items[fromIndex];
#pragma warning disable SA1119 // Statement should not use unnecessary parenthesis
            if (item is not ListItem.Template fromItem) {
                return false;
            }
#pragma warning restore SA1119 // Statement should not use unnecessary parenthesis

            if (!fromItem.Data.IsAvailable()) {
                return false;
            }

            if (toIndex < 0) {
                return false;
            }

            if (toIndex >= Items.Count) {
                return false;
            }

            var toItem = Items[toIndex];
#pragma warning disable SA1119 // Statement should not use unnecessary parenthesis
            if (toItem is not ListItem.Template toTemplate) {
                return false;
            }
#pragma warning restore SA1119 // Statement should not use unnecessary parenthesis

            if (!toTemplate.Data.IsAvailable()) {
                return false;
            }


            _items.RemoveAt(fromIndex);
            _items.Insert(toIndex, item);

            return true;
        }

        /// <summary>
        /// Runs on the thread pool and passes the same indices to the model's MoveTo.
        /// </summary>
        public Task CommitMove(int fromIndex, int toIndex) {
            return Task.Run(
                () => {
                    _model.MoveTo(fromIndex, toIndex);
                }
            );
        }

        public bool CanDelete(ListItem.Template item) => _model.CanDelete(item.Data.Index);
        /// <summary>
        /// Counts template rows only, so the trailing AddNew row is not counted.
        /// </summary>
        public bool CanCreateNew() => _model.CanCreateNew(Items.OfType<ListItem.Template>().Count());

        public MarkAsDeletedResult MarkAsDeleted(IEnumerable<ListItem> items) {
            // Snapshot of id to index before the rebuild, used below to find rows that shifted.
            var originalIndexData = Items
                .OfType<ListItem.Template>()
                .ToDictionary(
                    x => x.Data.Id,
                    x => x.Data.Index
                );

            // 追加
            var ids = items.OfType<ListItem.Template>()
                .Select(x => x.Data.Id)
                .ToHashSet();

            // Adding an id that is already marked is a no-op.
            foreach (var id in ids) {
                _idsToDelete.Add(id);
            }

            UpdateItems(_originalItems, _serializableData.IsReordering);

            var updatedIndex = new List<int>();
            // With A0, B1, C2, marking B gives A0, C1; C moved from 2 to 1, so the result is [1].
            // Hidden rows are not reported.
            foreach (var item in Items.OfType<ListItem.Template>()) {
#pragma warning disable SA1119 // Statement should not use unnecessary parenthesis
                if (originalIndexData.TryGetValue(item.Data.Id, out var indexBeforeDeleted)) {
#pragma warning restore SA1119 // Statement should not use unnecessary parenthesis

                    if (item.Data.Index != indexBeforeDeleted) {
                        updatedIndex.Add(item.Data.Index);
                    }
                }
            }

            return new MarkAsDeletedResult(updatedIndex);
        }

        public UnmarkAsDeletedResult UnmarkAsDeleted(IEnumerable<ListItem> items) {
            // Snapshot of the visible rows before the rebuild.
            var originalIndexData = Items
                .OfType<ListItem.Template>()
                .ToDictionary(
                    x => x.Data.Id,
                    x => x.Data.Index
                );

            // 除去
            var ids = items.OfType<ListItem.Template>()
                .Select(x => x.Data.Id)
                .ToHashSet();

            foreach (var id in ids) {
                _idsToDelete.Remove(id);
            }

            UpdateItems(_originalItems, _serializableData.IsReordering);

            var insertedIndex = new List<int>();
            var updatedIndex = new List<int>();
            foreach (var item in Items.OfType<ListItem.Template>()) {
#pragma warning disable SA1119 // Statement should not use unnecessary parenthesis
                // An id missing from the snapshot was hidden before, so it counts as inserted.
                // With A0, C1, unmarking B gives A0, B1, C2: inserted [1], updated [2].
                if (!originalIndexData.TryGetValue(item.Data.Id, out var indexBeforeDeleted)) {
#pragma warning restore SA1119 // Statement should not use unnecessary parenthesis
                    insertedIndex.Add(item.Data.Index);
                }
                else if (item.Data.Index != indexBeforeDeleted) {
                    updatedIndex.Add(item.Data.Index);
                }
            }

            return new UnmarkAsDeletedResult(insertedIndex, updatedIndex);
        }

        /// <summary>
        /// Only ids that are both marked and among the given items are deleted. Each template is
        /// read again from the model so CanDelete gets its current index. Ids that fail the check
        /// stay marked. After the work, control returns to the main thread to rebuild the list.
        /// </summary>
        public async Task CommitDeletionAsync(IEnumerable<ListItem> items) {
            var result = await Task.Run(
                () => {
                    var idsToCommit = items.OfType<ListItem.Template>()
                        .Select(x => x.Data.Id)
                        .ToHashSet();

                    var templates = _model.GetTemplates().ToDictionary(x => x.Id);
                    // ToArray copies the set, so removing ids from _idsToDelete inside the loop
                    // does not change a set being enumerated.
                    foreach (var id in _idsToDelete.Intersect(idsToCommit).ToArray()) {
                        if (templates.TryGetValue(id, out var template)) {
                            if (_model.CanDelete(template.Index)) {
                                _model.Remove(id);
                                _idsToDelete.Remove(id);
                            }
                        }
                    }

                    return _model.GetTemplates();
                }
            );

            await UIDispatcher.OnMainThread();

            // The model's list after deletion becomes the new base for later rebuilds.
            _originalItems = result;
            UpdateItems(result, _serializableData.IsReordering);
        }


        /// <summary>
        /// In reordering mode, unavailable templates and the AddNew row are left out. Otherwise
        /// every unmarked template is kept and AddNew is added at the end. Each template's Index is
        /// then set to its position, which changes the ScheduleTemplateItem objects shared with
        /// _originalItems.
        /// </summary>
        void UpdateItems(IReadOnlyList<ScheduleTemplateItem> items, bool isReordering) {
            var availableItems = items
                .Where(x => !_idsToDelete.Contains(x.Id));

            List<ListItem> newItems;
            if (isReordering) {
                newItems = availableItems
                    .Where(x => x.IsAvailable())
                    .Select(x => new ListItem.Template(x))
                    .Cast<ListItem>()
                    .ToList();
            }
            else {
                newItems = availableItems
                    .Select(x => new ListItem.Template(x))
                    .Cast<ListItem>()
                    .Concat(new ListItem.AddNew(GetResourceString(R.String.schedule_template_add_item)))
                    .ToList();
            }

            var i = 0;
            foreach (var item in newItems) {
#pragma warning disable SA1119 // Statement should not use unnecessary parenthesis
                // The AddNew row also advances i, but it is always last, so no template's index
                // shifts.
                if ((item is ListItem.Template template) && (i != template.Data.Index)) {
#pragma warning restore SA1119 // Statement should not use unnecessary parenthesis
                    template.Data.UpdateIndex(i);
                }

                i += 1;
            }

            _items = newItems;
        }

        /// <summary>
        /// New indices of the remaining rows whose position changed after marking.
        /// </summary>
        public class MarkAsDeletedResult {
            public IReadOnlyList<int> UpdatedIndex { get; }

            public MarkAsDeletedResult(IReadOnlyList<int> updatedIndex) {
                UpdatedIndex = updatedIndex;
            }
        }

        /// <summary>
        /// Positions of rows that reappeared, plus new positions of rows that shifted.
        /// </summary>
        public class UnmarkAsDeletedResult {
            public IReadOnlyList<int> InsertedIndex { get; }
            public IReadOnlyList<int> UpdatedIndex { get; }

            public UnmarkAsDeletedResult(IReadOnlyList<int> insertedIndex, IReadOnlyList<int> updatedIndex) {
                InsertedIndex = insertedIndex;
                UpdatedIndex = updatedIndex;
            }
        }

        public abstract class ListItem {
            public abstract ItemViewType ViewType { get; }


            /// <summary>
            /// Wraps a ScheduleTemplateItem for the list and shows null strings as empty. Color and
            /// reminder presence are computed once, in the constructor.
            /// </summary>
            public class Template : ListItem, IScheduleTemplateListItem {
                public override ItemViewType ViewType => ItemViewType.Item;

                public ScheduleTemplateItem Data { get; }

                // IScheduleTemplateListItem
                public string Title => Data.ScheduleTitle ?? "";
                public bool? IsAllday => Data.IsAllday;
                public UserTime? StartTime => Data.StartTime;
                public UserTime? EndTime => Data.EndTime;
                public string Location => Data.Location ?? "";
                public string Comment => Data.Comment ?? "";
                public Color? Color { get; }
                public bool HasReminder { get; }

                public Template(ScheduleTemplateItem data) {
                    Data = data;

                    var labelInfo = data.GetLabelInfo();
                    Color = labelInfo?.color;

                    HasReminder = data.Reminders.Any();
                }
            }

            /// <summary>
            /// The final row of the normal list, used to create a template.
            /// </summary>
            public class AddNew : ListItem {
                public override ItemViewType ViewType => ItemViewType.AddNew;

                public string Title { get; }

                public AddNew(string title) {
                    Title = title;
                }
            }

            /// <summary>
            /// Tells the list which row layout to use.
            /// </summary>
            public enum ItemViewType {
                Item,
                AddNew,
            }
        }
    }

}
