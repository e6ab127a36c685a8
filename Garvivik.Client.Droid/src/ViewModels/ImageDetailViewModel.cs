/*
 * Holds the attachments shown in an image detail screen and the index of the one being viewed, so
 * both survive a saved and restored view state. InitializeAsync and PrepareCoreAsync set them from
 * a SerializableData, and GetSerializableData writes the current values back into one.
 */
using MessagePack;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Attachment;
using System.Collections.Generic;
using System;

namespace Garvivik.Client.Droid.ViewModels
{
    public class ImageDetailViewModel : MessagePackViewModelBase<ImageDetailViewModel.SerializableData>
    {
        /// <summary>
        /// Not checked against Attachments; an index past the end is kept as given.
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Starts as an empty array so readers before initialization see no items instead of null.
        /// </summary>
        public IReadOnlyList<IIntermediateAttachmentFile> Attachments { get; set; } = Array.Empty<IIntermediateAttachmentFile>();

        public ImageDetailViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }
        
        public Task InitializeAsync(IReadOnlyList<IIntermediateAttachmentFile> attachments, int selectedIndex)
        {
            return PrepareAsync(new SerializableData { Attachments = attachments, SelectedIndex = selectedIndex });
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData { Attachments = Attachments, SelectedIndex = SelectedIndex };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            // Keeps the same list reference as the data.
            this.Attachments = data.Attachments;
            this.SelectedIndex = data.SelectedIndex;
            return Task.CompletedTask;
        }
        
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public IReadOnlyList<IIntermediateAttachmentFile> Attachments { get; set; }
            
            [Key(1)]
            public int SelectedIndex { get; set; }
        }
    }
}
