using Garvivik.Shared;
using System;
using System.Collections.Generic;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// ラベル定義選択データベースリポジトリーのインターフェース。
    /// </summary>
    public interface ILabelSelectionRepository : IDbRepository, IDisposable
    {
        /// <summary>
        /// <see cref="CalendarLabelDefinitionData"/>のデータセットを取得する。
        /// </summary>
        /// <param name="calendarId">カレンダーID。</param>
        /// <param name="calendarSetId">カレンダーセットID。</param>
        /// <returns>ラベル定義データと所属カレンダーのフォーカス設定の包含データのリスト。</returns>
        IReadOnlyList<CalendarLabelSelectionBundle> GetCalendarLabelDefinitions(ClientCalendarId calendarId, ClientCalendarSetId calendarSetId);

        /// <summary>
        /// <see cref="ProjectGlobalLabelDefinitionData"/>のデータセットを取得する。
        /// </summary>
        /// <param name="userId">ユーザーID。</param>
        /// <returns>ラベル定義データと所属プロジェクトのフォーカス設定の包含データのリスト。</returns>
        IReadOnlyList<ProjectLabelSelectionBundle> GetProjectLabelDefinitions(UserId userId);
    }
}
