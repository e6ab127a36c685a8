using Garvivik.Shared;
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// ノート一覧画面データベースリポジトリーのインターフェース。
    /// </summary>
    public interface INoteListRepository : IAttachmentFileRepository, IDbRepository, IDisposable
    {
        /// <summary>
        /// <see cref="NoteListDataBundle"/>群を取得する。
        /// </summary>
        /// <param name="notebookId">ノートブックID。</param>
        /// <param name="sortType">ソート順。</param>
        /// <returns>ノートと関連データのデータ群の集合データ。</returns>
        IReadOnlyList<NoteListDataBundle> GetNotesByNotebookId(ClientNotebookId notebookId, NoteSortType sortType);

        /// <summary>
        /// <see cref="NotebookData"/>を取得する。
        /// </summary>
        /// <param name="notebookId">ノートブックID。</param>
        /// <returns>ノートブックのデータ。</returns>
        NotebookData GetNotebookByIdOrNull(ClientNotebookId notebookId);

        /// <summary>
        /// <see cref="NoteData"/>を取得する。
        /// </summary>
        /// <param name="id">ノートID。</param>
        /// <returns>ノートのデータ。</returns>
        [NotNull]
        NoteData GetById(ClientNoteId id);

        /// <summary>
        /// <see cref="NotebookData"/>のソート順を更新する。
        /// </summary>
        /// <param name="sortType">ソート順。</param>
        /// <param name="updatedAt">設定日。</param>
        void UpdateSortType(NoteSortType sortType, JstClientDateTime updatedAt);

        /// <summary>
        /// <see cref="NoteData"/>を削除する。添付ファイルも削除される。
        /// </summary>
        /// <param name="id">ノートID。</param>
        /// <param name="updatedAt">削除日。</param>
        void Delete(ClientNoteId id, JstClientDateTime updatedAt);
    }
}
