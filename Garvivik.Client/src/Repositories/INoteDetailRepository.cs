using System;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// ノート詳細画面データベースリポジトリーのインターフェース。
    /// </summary>
    public interface INoteDetailRepository : IAttachmentFileRepository, IDbRepository, IDisposable
    {
        /// <summary>
        /// <see cref="NoteData"/>を取得する。
        /// </summary>
        /// <param name="id">ノートID。</param>
        /// <returns>ノートのデータ。</returns>
        [NotNull]
        NoteData GetById(ClientNoteId id);

        /// <summary>
        /// <see cref="NotebookData"/>を取得する。
        /// </summary>
        /// <param name="id">ノートブックID。</param>
        /// <returns>ノートブックのデータ。</returns>
        [NotNull]
        NotebookData GetNotebookById(ClientNotebookId id);

        /// <summary>
        /// <see cref="NoteData"/>を更新する。備考欄およびデータベース変更監視は別途あり。
        /// </summary>
        /// <param name="data">更新データ。</param>
        void Update(NoteData data);

        /// <summary>
        /// <see cref="NoteData"/>を削除する。添付ファイルも削除される。
        /// </summary>
        /// <param name="id">ノートID。</param>
        /// <param name="updatedAt">削除日。</param>
        void Delete(ClientNoteId id, JstClientDateTime updatedAt);
    }
}
