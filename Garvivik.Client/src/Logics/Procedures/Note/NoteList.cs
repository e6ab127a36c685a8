/*
 * Supplies a notebook's note list. Notes are read in the user's preferred sort order, bodies are
 * cut to 500 text elements for previews, and attachments are wrapped as list items. Changing the
 * sort type writes the preference in a transaction and then refreshes the cached preference so the
 * next list read uses it. Deleting a note and removing an attachment follow the same transactional
 * steps as the detail screen, through this screen's own repository.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
// ReSharper disable InconsistentNaming

namespace Garvivik.Client.Logics.Procedures.Note
{
	public class NoteList : ProcedureBase
	{
		/// <summary>
		/// Injected helper used to shorten note bodies for list previews.
		/// </summary>
		private readonly IMultibyteStringHelper _stringHelper;

		public NoteList(IMultibyteStringHelper stringHelper)
		{
			_stringHelper = stringHelper;
		}

		[NotNull]
		public List<NoteListItem> GetNotesByNotebookId(ClientNotebookId notebookId)
		{
			using (var db = DbRepositories.NoteList())
			{
				return db.GetNotesByNotebookId(notebookId, GarvivikApplication.Current.UserContext.UserAppPreference.NoteSortType.Value)
				         .Select(x =>
				         {
					         // The truncated text overwrites Body on the NoteData itself, so these
					         // items hold only a preview, and callers needing the full body must
					         // load the note separately.
					         x.Note.Body = _stringHelper.SubstringByTextElements(x.Note.Body, 0, 500);
					         return new NoteListItem(x.Note, x.AttachmentFiles.ConvertAll(y => new AttachmentFileListItem(y)));
				         })
				         .ToList();
			}
		}

		public void UpdateSortType(NoteSortType sortType)
		{
			using (var db = DbRepositories.NoteListWithTransaction())
			{
				db.UpdateSortType(sortType, GarvivikApplication.Current.Clock.Now().ClientDateTime);
				db.CompleteTransaction();
			}

			// Refreshed after the commit so the in-memory NoteSortType matches the stored value
			// used by GetNotesByNotebookId.
			GarvivikApplication.Current.UserContext.UserAppPreference.Refresh();
		}

		/// <summary>
		/// Returns null instead of throwing when no notebook has this id.
		/// </summary>
		public NotebookData GetByIdOrNull(ClientNotebookId notebookId)
		{
			using (var db = DbRepositories.NoteList())
			{
				return db.GetNotebookByIdOrNull(notebookId);
			}
		}

		public void Delete(ClientNoteId id)
		{
			JstClientDateTime now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
			AttachmentFileEdit attachmentFileEdit = AttachmentFileEdit.CreateInstance();

			using (var db = DbRepositories.NoteListWithTransaction())
			{
				NoteData note = db.GetById(id);
				db.Delete(id, now);
				attachmentFileEdit.CreateOrUpdateOrDelete(note.AttachmentFileSetId, AttachmentTargetType.Note, new IAttachmentFile[] { }, now, db);
				db.CompleteTransaction();
			}
		}

		public void DeleteAttachmentFile(ClientNoteId id, ClientAttachmentFileId attachmentFileId)
		{
			var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
			var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

			using (INoteListRepository db = DbRepositories.NoteListWithTransaction())
			{
				NoteData note = db.GetById(id);
				// Nothing to remove without a set; the early return leaves the transaction
				// uncommitted.
				if (!note.AttachmentFileSetId.HasValue)
					return;
				attachmentFileEdit.DeleteAttachmentFile(note.AttachmentFileSetId.Value, attachmentFileId, now, db);
				db.CompleteTransaction();
			}
		}
	}

	/// <summary>
	/// Row model pairing a note, whose body is already truncated, with its attachment list items.
	/// </summary>
	public class NoteListItem
	{
		public NoteData Note { get; }
		public IReadOnlyList<AttachmentFileListItem> Images { get; }

		public NoteListItem(NoteData note, IReadOnlyList<AttachmentFileListItem> images)
		{
			Note = note;
			Images = images;
		}
	}
}
