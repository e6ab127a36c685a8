/*
 * Builds the list for the notebook screen: the inbox first, then every other notebook, then a
 * single AddNew entry at the end. Items share INotebookListItem and tell apart by ItemType, so an
 * adapter can choose a layout. It also creates notebooks through NotebookEdit on the thread pool.
 * Nothing is kept for restore, so the serialized data is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Note;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Linq;
using MessagePack;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.ViewModels
{
    public class NotebookListViewModel: MessagePackViewModelBase<NotebookListViewModel.SerializableData>
    {
        public interface INotebookListItem
        {
            ItemType Type { get; }
        }

        public class Notebook: INotebookListItem
        {
            private readonly NotebookListItem _item;

            public ClientNotebookId Id => _item.Notebook.NotebookId;

            public string Name => _item.Notebook.Name;
            public int NoteCount => _item.NoteCount;
            /// <summary>
            /// Lets a view hide the count when the notebook has no notes.
            /// </summary>
            public bool HasCount => NoteCount > 0;
            /// <summary>
            /// True when the Inbox flag is set among the notebook's attributes, whatever other
            /// flags are set.
            /// </summary>
            public bool IsInbox => _item.Notebook.Attributes.HasFlag(NotebookAttributes.Inbox);

            public ItemType Type => ItemType.Notebook;

            public Notebook(NotebookListItem item)
            {
                _item = item;
            }
        }

        /// <summary>
        /// Carries no data; it only marks the place for the add button at the end of the list.
        /// </summary>
        public class AddNew: INotebookListItem
        {
            public ItemType Type => ItemType.AddNew;
        }

        public enum ItemType
        {
            Notebook,
            AddNew
        }

        private readonly NotebookList _notebookList;
        
        [NotNull] public IReadOnlyList<INotebookListItem> Items { get; private set; } = Array.Empty<INotebookListItem>();

        public NotebookListViewModel(IViewStateLifecycle lifecycle): base(lifecycle)
        {
            // NotebookList gets the profiler session from the base class, so it is built in the
            // constructor and not in a field initializer.
            _notebookList = new NotebookList(ProfilerSession);
        }

        public Task InitializeAsync() => PrepareAsync(new SerializableData());

        protected override SerializableData GetSerializableData() => new SerializableData();

        /// <summary>
        /// The inbox is read on its own and put in front, so it stays first no matter how
        /// GetAllWithoutInbox orders the rest. With two other notebooks the list holds inbox, two
        /// notebooks and AddNew: four items.
        /// </summary>
        protected override Task PrepareCoreAsync(SerializableData data) => ProfilerHelper.Run(() =>
        {
            var inbox = _notebookList.GetInbox();
            Items = _notebookList.GetAllWithoutInbox()
                .Select(x => new Notebook(x))
                .OfType<INotebookListItem>()
                .StartWith(new Notebook(inbox))
                .Concat(new[] { new AddNew() })
                .ToArray();
        }, ProfilerSession);

        /// <summary>
        /// Passes the default id together with the name and the localized default note title; the
        /// result reports success or failure as a LogicResult.
        /// </summary>
        public Task<LogicResult<ClientNotebookId>> CreateNotebook(string name) => Task.Run(() => new NotebookEdit().CreateOrUpdate(default, new NotebookEdit.Input(name, Application.Context.Resources.GetString(Resource.String.label_default_note_title))));

        [MessagePackObject]
        public class SerializableData
        {
        }
    }
}
