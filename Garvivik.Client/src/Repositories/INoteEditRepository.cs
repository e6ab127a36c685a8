using System;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// ノート編集データベースリポジトリーのインターフェース。
    /// </summary>
    public interface INoteEditRepository : IAttachmentFileRepository, IDbRepository, IDisposable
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
        /// <see cref="NoteData"/>を取得する。
        /// </summary>
        /// <param name="id">ノートID。</param>
        /// <returns>ノートのデータ。</returns>
        [NotNull]
        NoteData GetNoteById(ClientNoteId id);

        /// <summary>
        /// <see cref="NoteData"/>を登録する。
        /// </summary>
        /// <param name="data">登録データ。IDコードは新規採番。</param>
        void Insert(NoteData data);

        /// <summary>
        /// <see cref="NoteData"/>を更新する。備考欄およびデータベース変更監視は別途あり。
        /// </summary>
        /// <param name="data">更新データ。</param>
        void Update(NoteData data);
    }
}
