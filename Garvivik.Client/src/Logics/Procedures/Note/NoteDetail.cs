/*
 * Backs a single-note screen: loading a note with its notebook and attachment list, deleting the
 * note, and adding or removing attachments. Every write opens a transactional repository and calls
 * CompleteTransaction only after all steps, so an exception or early return leaves the work
 * uncommitted. Attachment changes go through AttachmentFileEdit, which is handed the same
 * repository so it works inside the same transaction. The note's AttachmentFileSetId is the link
 * between a note and its attachment set.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
// ReSharper disable InconsistentNaming

namespace Garvivik.Client.Logics.Procedures.Note
{
	public class NoteDetail : ProcedureBase
	{
		/// <summary>
		/// Immutable bundle returned by GetById; all three members are declared non-null.
		/// </summary>
		public class GetByIdResult
		{
			[NotNull] public NoteData Note { get; }
			[NotNull] public NotebookData Notebook { get; }
			[NotNull] public IReadOnlyList<AttachmentFileListItem> AttachmentFiles { get; }

			public GetByIdResult([NotNull] NoteData note, [NotNull] NotebookData notebook, [NotNull] IReadOnlyList<AttachmentFileListItem> attachmentFiles)
			{
				Note = note;
				Notebook = notebook;
				AttachmentFiles = attachmentFiles;
			}
		}

		[NotNull]
		public NoteDetail.GetByIdResult GetById(ClientNoteId id)
		{
			var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

			using (INoteDetailRepository db = DbRepositories.NoteDetail())
			{
				NoteData note = db.GetById(id);
				NotebookData notebook = db.GetNotebookById(note.NotebookId);
				// The set id passed here may be null, since AttachmentFileSetId is nullable.
				IReadOnlyList<AttachmentFileListItem> attachmentFiles = attachmentFileEdit.GetFilesById(note.AttachmentFileSetId, db);
				return new GetByIdResult(note, notebook, attachmentFiles);
			}
		}

		public void Delete(ClientNoteId id)
		{
			// One timestamp is shared by the note deletion and the attachment call so both records
			// carry the same time.
			JstClientDateTime now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
			AttachmentFileEdit attachmentFileEdit = AttachmentFileEdit.CreateInstance();

			using (var db = DbRepositories.NoteDetailWithTransaction())
			{
				NoteData note = db.GetById(id);
				db.Delete(id, now);
				// An empty attachment list is passed for the note's set inside the same
				// transaction as the note deletion.
				attachmentFileEdit.CreateOrUpdateOrDelete(note.AttachmentFileSetId, AttachmentTargetType.Note, new IAttachmentFile[] { }, now, db);
				db.CompleteTransaction();
			}
		}

		public void AppendAttachmentFiles(ClientNoteId id, [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
		{
			var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
			var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

			using (var db = DbRepositories.NoteDetailWithTransaction())
			{
				NoteData note = db.GetById(id);
				// The note row is touched only when the returned set id differs from the stored
				// one, e.g. a note whose AttachmentFileSetId was null receiving a new set;
				// otherwise only the attachment records change.
				AttachmentFileEdit.CreateOrAppendResult result = attachmentFileEdit.CreateOrAppend(note.AttachmentFileSetId, AttachmentTargetType.Note, attachmentFiles, now, db);

				if (note.AttachmentFileSetId != result.ResultId)
				{
					note.AttachmentFileSetId = result.ResultId;
					note.ClientUpdatedAt = now;
					db.Update(note);
				}

				db.CompleteTransaction();
			}
		}

		public void DeleteAttachmentFile(ClientNoteId id, ClientAttachmentFileId attachmentFileId)
		{
			var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
			var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

			using (INoteDetailRepository db = DbRepositories.NoteDetailWithTransaction())
			{
				NoteData note = db.GetById(id);
				// With no attachment set there is nothing to remove; returning here disposes the
				// repository without committing.
				if (!note.AttachmentFileSetId.HasValue)
					return;
				attachmentFileEdit.DeleteAttachmentFile(note.AttachmentFileSetId.Value, attachmentFileId, now, db);
				db.CompleteTransaction();
			}
		}
	}
}
