/*
 * Immutable parameter objects passed to TaskEditor when a task is created, edited or copied. Each
 * one carries whether the call comes from the calendar, plus the display texts. The editing and
 * copying variants also carry a factory that turns an AttachmentFileListItem into an
 * IAttachmentFile.
 */
using Garvivik.Client.Logics.Procedures.Attachment;
using System;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    public class TaskCreationParameters : TaskEditor.ICreationParameters
    {
        public bool CallFromCalendar { get; }
        public TaskDisplayTexts DisplayTexts { get; }

        /// <summary>
        /// Arguments are stored as given; [NotNull] is a static-analysis hint, not a runtime check.
        /// </summary>
        public TaskCreationParameters(bool callFromCalendar, [NotNull] TaskDisplayTexts displayTexts)
        {
            this.CallFromCalendar = callFromCalendar;
            this.DisplayTexts = displayTexts;
        }
    }

    public class TaskEditingParameters : TaskEditor.IEditingParameters
    {
        public bool CallFromCalendar { get; }
        public TaskDisplayTexts DisplayTexts { get; }
        /// <summary>
        /// Lets the editor wrap each listed attachment without knowing how IAttachmentFile is
        /// built.
        /// </summary>
        public Func<AttachmentFileListItem, IAttachmentFile> AttachmentFileFactory { get; }
        
        public TaskEditingParameters(bool callFromCalendar, [NotNull] TaskDisplayTexts displayTexts, [NotNull] Func<AttachmentFileListItem, IAttachmentFile> attachmentFileFactory)
        {
            this.CallFromCalendar = callFromCalendar;
            this.DisplayTexts = displayTexts;
            this.AttachmentFileFactory = attachmentFileFactory;
        }
    }

    public class TaskCopyingParameters : TaskEditor.ICopyingParameters
    {
        public bool CallFromCalendar { get; }
        public TaskDisplayTexts DisplayTexts { get; }
        public Func<AttachmentFileListItem, IAttachmentFile> AttachmentFileFactory { get; }
        
        /// <summary>
        /// Same shape as the editing parameters, but it satisfies the copying interface.
        /// </summary>
        public TaskCopyingParameters(bool callFromCalendar, [NotNull] TaskDisplayTexts displayTexts, [NotNull] Func<AttachmentFileListItem, IAttachmentFile> attachmentFileFactory)
        {
            this.CallFromCalendar = callFromCalendar;
            this.DisplayTexts = displayTexts;
            this.AttachmentFileFactory = attachmentFileFactory;
        }
    }
}
