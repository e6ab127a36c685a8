/*
 * Searches notes by a space-separated query and caches the results so that extending the query can
 * narrow them in memory instead of reading the database again. The database is queried when there
 * is no cache, when the caller asks for invalidation, or when the new query does not start with
 * the previous one. Otherwise an identical query returns the cache, and a longer query filters the
 * cached items, keeping each one where every fragment appears in its title or body. On plans
 * without the search-range feature, a range start one year back is passed to the query. The delete
 * methods mirror those of the list and detail classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
// ReSharper disable InconsistentNaming

namespace Garvivik.Client.Logics.Procedures.Note
{
	public class NoteSearch : ProcedureBase
	{
		/// <summary>
		/// Results of the last query, with bodies already truncated; this per-instance state
		/// carries over between calls.
		/// </summary>
		private IReadOnlyList<NoteSearchItem> _searchResultCache; //NoteSearch.GetNotesByQueryキャッシュ
		/// <summary>
		/// Used as the prefix test for the next query; it is updated after both a database read and
		/// an in-memory narrowing.
		/// </summary>
		private string _lastQuery = ""; //NoteSearch.GetNotesByQueryキャッシュ
		private readonly IMultibyteStringHelper _stringHelper;

		public NoteSearch(IMultibyteStringHelper stringHelper)
		{
			_stringHelper = stringHelper;
		}

		public List<NoteSearchItem> GetNotesByQuery(string query, bool invalidateCache)
		{
			query = query.Trim(' ', '　');
			string[] fragments = query.Split(new[] { ' ', '　' }, StringSplitOptions.RemoveEmptyEntries);

			// Example: after "cat", typing "cat d" reuses the cache and filters it; typing "ca" or
			// any query not starting with "cat" forces a new read.
			if (_searchResultCache == null || invalidateCache || !query.StartsWith(_lastQuery, StringComparison.OrdinalIgnoreCase))
			{
				JstClientDateTime? rangeStart;
				if (!GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.SearchRange))
				{
					// The range start is the date part of a moment one year before now, so the
					// cutoff falls at the start of that day.
					var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
					now = now.AddYears(-1);
					rangeStart = now.GetDate();
				}
				else
				{
					rangeStart = null;
				}

				using (INoteSearchRepository db = DbRepositories.NoteSearch())
				{
					//重複読み込み防止: 途中読み込みを防ぐために、一括読み込みをキャッシュして部分抽出する
					_searchResultCache = db.GetNotesByQuery(query, rangeStart, GarvivikApplication.Current.UserContext.UserAppPreference.NoteSortType.Value)
					                       .Select(x =>
					                       {
						                       x.Note.Body = _stringHelper.SubstringByTextElements(x.Note.Body, 0, 500);
						                       return new NoteSearchItem(x.Note, x.AttachmentFiles.ConvertAll(y => new AttachmentFileListItem(y)));
					                       })
					                       .ToArray();
				}
			}
			else
			{
				// This exact comparison is case-sensitive while the prefix check above ignores
				// case, so "Cat" after "cat" takes the filter path; narrowing tests the cached,
				// truncated Body rather than the stored full text.
				if (query == _lastQuery)
				{
					//前回の検索条件と完全にいっしょ
					return _searchResultCache.ToList();
				}

				//前回の検索条件と一部だけおなじ
				_searchResultCache = _searchResultCache.Where(x => fragments.All(f => x.Note.Title.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 || x.Note.Body.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0)).ToArray();
			}

			_lastQuery = query;

			// ToList returns a new list each call, so callers cannot alter the cached array.
			return _searchResultCache.ToList();
		}

		public void Delete(ClientNoteId id)
		{
			JstClientDateTime now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
			AttachmentFileEdit attachmentFileEdit = AttachmentFileEdit.CreateInstance();

			using (var db = DbRepositories.NoteSearchWithTransaction())
			{
				NoteData note = db.GetById(id);
				db.Delete(id, now);

				attachmentFileEdit.CreateOrUpdateOrDelete(note.AttachmentFileSetId, AttachmentTargetType.Note, new IAttachmentFile[] { }, now, db);
				db.CompleteTransaction();
			}
		}

		public void DeleteAttachmentFile(ClientNoteId id, ClientAttachmentFileId attachmentFileId)
		{
			AttachmentFileEdit attachmentFileEdit = AttachmentFileEdit.CreateInstance();
			var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

			using (INoteSearchRepository db = DbRepositories.NoteSearchWithTransaction())
			{
				NoteData note = db.GetById(id);
				if (!note.AttachmentFileSetId.HasValue)
					return;
				attachmentFileEdit.DeleteAttachmentFile(note.AttachmentFileSetId.Value, attachmentFileId, now, db);
				db.CompleteTransaction();
			}
		}
	}

	/// <summary>
	/// Search row model pairing a note, whose body is already truncated, with its attachment list
	/// items.
	/// </summary>
	public class NoteSearchItem
	{
		public NoteData Note { get; }
		public IReadOnlyList<AttachmentFileListItem> Images { get; }

		public NoteSearchItem(NoteData note, IReadOnlyList<AttachmentFileListItem> images)
		{
			Note = note;
			Images = images;
		}
	}
}
