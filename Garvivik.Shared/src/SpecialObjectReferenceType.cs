#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    /// <summary>
    /// Values start at 1; each names one system object that a reference points to.
    /// </summary>
    public enum SpecialObjectReferenceType
    {
        /// <summary>
        /// システムカレンダー・受信箱カレンダーセットの受信箱カレンダー要素
        /// </summary>
        InboxCalendar = 1,

        /// <summary>
        /// システムフォルダー
        /// </summary>
        SystemProjectFolder = 2,

        /// <summary>
        /// 受信箱プロジェクト
        /// </summary>
        InboxProject = 3,

        /// <summary>
        /// 受信箱ノートフォルダー
        /// </summary>
        InboxNoteFolder = 4,

        /// <summary>
        /// 受信箱ノート
        /// </summary>
        InboxNotebook = 5,

        /// <summary>
        /// 受信箱ノート日記
        /// </summary>
        InboxDiarybook = 6,

        /// <summary>
        /// ローカルで使われているカレンダーセット
        /// </summary>
        DefaultCalendarSet = 7,
    }
}
