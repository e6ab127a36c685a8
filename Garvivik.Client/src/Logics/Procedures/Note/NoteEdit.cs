/*
 * Creates and edits notes. Input holds the raw title and body together with display names used in
 * validation messages. GetById and GetNotebookById load data for the edit screen.
 * CreateOrUpdateAsync runs the synchronous CreateOrUpdate on a thread-pool thread; that method
 * validates, chooses a default title, and then either inserts a new note or updates an existing
 * one in a single transaction together with its attachment set, and finally sends an analytics
 * event. Any exception is logged and becomes a generic save-failure result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
// ReSharper disable InconsistentNaming

namespace Garvivik.Client.Logics.Procedures.Note
{
	public class NoteEdit : ProcedureBase
	{
		/// <summary>
		/// Validate checks the title as Text and the body as MediumText and returns the first
		/// failing result, so a title error hides any body error.
		/// </summary>
		public class Input
		{
			public string Title { get; }
			public string TitleDisplayName { get; }
			public string Body { get; }
			public string BodyDisplayName { get; }

			public Input(string title, string titleDisplayName, string body, string bodyDisplayName)
			{
				Title = title;
				TitleDisplayName = titleDisplayName;
				Body = body;
				BodyDisplayName = bodyDisplayName;
			}

			public LogicResult Validate()
			{
				var titleValidationResult = GeneralValidator.ValidateText(Title, TitleDisplayName, TextValidationType.Text);
				if (!titleValidationResult.IsSucceeded) return titleValidationResult;

				var bodyValidationResult = GeneralValidator.ValidateText(Body, BodyDisplayName, TextValidationType.MediumText);
				if (!bodyValidationResult.IsSucceeded) return bodyValidationResult;

				return LogicResult.Success();
			}
		}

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
		public NoteEdit.GetByIdResult GetById(ClientNoteId id)
		{
			var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

			using (INoteEditRepository db = DbRepositories.NoteEdit())
			{
				NoteData note = db.GetById(id);
				// The notebook is read through GetNotebookById, which opens a second repository
				// while this one is still open.
				NotebookData notebook = GetNotebookById(note.NotebookId);
				IReadOnlyList<AttachmentFileListItem> attachmentFiles = attachmentFileEdit.GetFilesById(note.AttachmentFileSetId, db);
				return new GetByIdResult(note, notebook, attachmentFiles);
			}
		}

		[NotNull]
		public NotebookData GetNotebookById(ClientNotebookId id)
		{
			using (var db = DbRepositories.NoteEdit())
			{
				return db.GetNotebookById(id);
			}
		}

		public Task<LogicResult> CreateOrUpdateAsync(ClientNoteId? id, NoteEdit.Input input, ClientNotebookId notebookId, [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
		{
			// Task.Run moves validation and database work off the caller's thread; the
			// LogicResult, including failures, comes back through the task.
			return Task.Run(() => CreateOrUpdate(id, input, notebookId, attachmentFiles));
		}

		private LogicResult CreateOrUpdate(ClientNoteId? id, NoteEdit.Input input, ClientNotebookId notebookId, [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
		{
			try
			{
				{
					LogicResult validationResult = input.Validate();
					if (!validationResult.IsSucceeded) return validationResult;
				}

				string title;
				// Only the stored title gets the default; the analytics event below still measures
				// the original input title.
				if (string.IsNullOrEmpty(input.Title))
					title = "ノート"; //ここでメモと言わない理由は、中身が空の場合非表示になるのを防ぐため。
				else
					title = input.Title;

				var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
				var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
				IAnalyticsTrackEvent trackEvent;

				if (!id.HasValue)
				{
					//insert
					using (var db = DbRepositories.NoteEditWithTransaction())
					{
						// With no existing set (null), the attachment helper starts from nothing
						// for the given files; its ResultId becomes the new note's set id.
						AttachmentFileEdit.CreateOrUpdateOrDeleteResult attachmentFileResult = attachmentFileEdit.CreateOrUpdateOrDelete(null, AttachmentTargetType.Note, attachmentFiles, now, db);

						// Furigana is stored empty on both insert and update, and all three client
						// timestamps share the same now.
						db.Insert(new NoteData
						{
							NotebookId = notebookId,
							CreatorUserId = UserId,
							Title = title,
							TitleFurigana = "",
							Body = input.Body,
							AttachmentFileSetId = attachmentFileResult.ResultId

							, ModifiedAt = now
							, ClientCreatedAt = now
							, ClientUpdatedAt = now
							, ClientDeletedAt = null
						});

						db.CompleteTransaction();
					}

					// Title length comes from the raw input, so a note saved with the default
					// title reports 0; body length and attachment count are recorded as given.
					trackEvent = new NoteCreated(input.Title?.Length ?? 0, input.Body.Length, attachmentFiles.Count);
				}
				else
				{
					//update
					using (var db = DbRepositories.NoteEditWithTransaction())
					{
						// A missing id surfaces as an exception from here and ends as the
						// save-failure result.
						NoteData note = db.GetNoteById(id.Value);

						// The note's current set id is passed in, and the returned ResultId
						// replaces it below, because the helper may hand back a different set.
						AttachmentFileEdit.CreateOrUpdateOrDeleteResult attachmentFileResult = attachmentFileEdit.CreateOrUpdateOrDelete(note.AttachmentFileSetId, AttachmentTargetType.Note, attachmentFiles, now, db);
						note.Title = title;
						note.TitleFurigana = "";
						note.Body = input.Body;
						note.NotebookId = notebookId;
						// ModifiedAt and ClientUpdatedAt both move to now on every save, even when
						// no field changed; notebookId may also move the note to another notebook.
						note.ModifiedAt = now;
						note.AttachmentFileSetId = attachmentFileResult.ResultId;
						note.ClientUpdatedAt = now;
						db.Update(note);
						db.CompleteTransaction();
					}

					trackEvent = new NoteUpdated();
				}
				// Tracking runs after the commit but inside the try, so an exception here still
				// yields the save-failure result.
				GarvivikApplication.Current.AnalyticsTracker.TrackEvent(trackEvent);
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
				// Validation failures return their own result earlier; this generic message covers
				// only exceptions.
				return LogicResult.Failure("保存に失敗しました。");
			}

			return LogicResult.Success();
		}
	}
}
