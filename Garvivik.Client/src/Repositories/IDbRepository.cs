using System;
using Garvivik.Client.Diagnostics;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Disposable, so callers must dispose it when done.
    /// </summary>
    public interface IDbRepository : IDisposable
    {
        /// <summary>
        /// 変更を後でまとめて一括で反映するためのトランザクションを有効化する。
        /// <see cref="CompleteTransaction"/> を呼ぶまではデータの変更は反映されず、
        /// <see cref="CompleteTransaction"/> で一括で処理される。
        /// このメソッドを複数回呼んだ場合の動作は定められていない。
        /// </summary>
        void EnableTransaction();

        /// <summary>
        /// <see cref="EnableTransaction"/> で蓄積した変更を反映し、
        /// トランザクションを無効にする。そのため
        /// このメソッドを呼ぶまではデータの変更は反映されず、
        /// このメソッドで一括で処理される。
        /// <see cref="EnableTransaction"/> を呼ばなかったリポジトリに対するこのメソッドの動作は定められていない。
        /// </summary>
        void CompleteTransaction();

        /// <summary>
        /// Queued actions run after the batched changes are committed, so they see the committed
        /// data.
        /// </summary>
        void RegisterAfterCompleteTransactionAction(Action action);
        /// <summary>
        /// Ties this repository's profiling to a session opened by the caller.
        /// </summary>
        void RegisterParentProfilerSession(IProfilerSession parentProfilerSession);
    }
}
