/*
 * Holds, unchanged, the display texts and the attachment factory that schedule editing reads
 * through ScheduleEditor.IEditingParameters.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// Garvivik クライアントが保有する予定(<see cref="Schedule"/>)編集のパラメータ。
    /// </summary>
    public class ScheduleEditingParameters : ScheduleEditor.IEditingParameters
    {
        public ScheduleDisplayTexts DisplayTexts { get; }

        /// <summary>
        /// Builds an attachment file from an item of the attachment file list when a schedule's
        /// attachments are edited.
        /// </summary>
        public Func<AttachmentFileListItem, IAttachmentFile> AttachmentFileFactory { get; }

        public ScheduleEditingParameters([NotNull] ScheduleDisplayTexts displayTexts, [NotNull] Func<AttachmentFileListItem, IAttachmentFile> attachmentFileFactory)
        {
            DisplayTexts = displayTexts;
            AttachmentFileFactory = attachmentFileFactory;
        }
    }
}
