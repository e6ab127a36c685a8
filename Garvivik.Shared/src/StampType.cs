#nullable enable

namespace Garvivik.Shared
{
    /// <summary>
    /// Values start at 1; routine kinds come after the plain ones.
    /// </summary>
    public enum StampType
    {
        /// <summary>
        /// カレンダー上に単体で表示
        /// </summary>
        Standalone = 1,

        /// <summary>
        /// カレンダー上のスケジュール詳細に表示
        /// </summary>
        Schedule = 2,

        /// <summary>
        /// 定型ルーチンの個別表示
        /// </summary>
        NormalRoutineItem = 3,

        /// <summary>
        /// 非定型定型ルーチンの個別表示
        /// </summary>
        AnomalyRoutineItem = 4,
    }
}
