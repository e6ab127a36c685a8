using Garvivik.Shared;
using System;
using System.Collections.Generic;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// ラベル定義編集データベースリポジトリーのインターフェース。
    /// </summary>
    public interface ILabelEditRepository : IDbRepository, IDisposable
    {
        /// <summary>
        /// <see cref="CalendarLabelDefinitionData"/>のデータセットを取得する。
        /// </summary>
        /// <param name="id">ラベル定義ID。</param>
        /// <returns>ラベル定義データと所属カレンダーのフォーカス設定の包含データ。</returns>
        CalendarLabelEditBundle GetById(ClientCalendarLabelDefinitionId id);

        /// <summary>
        /// <see cref="ProjectGlobalLabelDefinitionData"/>のデータセットを取得する。
        /// </summary>
        /// <param name="id">ラベル定義ID。</param>
        /// <returns>ラベル定義データと所属プロジェクトのフォーカス設定の包含データ。</returns>
        ProjectLabelEditBundle GetById(ClientProjectGlobalLabelDefinitionId id);

        /// <summary>
        /// (Inboxのみ)<see cref="CalendarLabelDefinitionData"/>を取得する。
        /// </summary>
        /// <param name="calendarId">カレンダーID。</param>
        /// <returns>ラベル定義データ。</returns>
        CalendarLabelDefinitionData GetInboxCalendarLabelDefinition(ClientCalendarId calendarId);

        /// <summary>
        /// <see cref="ScheduleFamilyLabelData"/>のデータセットを取得する。
        /// </summary>
        /// <param name="scheduleFamilyType">スケジュールファミリーのタイプ。</param>
        /// <param name="scheduleFamilyId">スケジュールファミリーのID。</param>
        /// <param name="calendarLabelDefinitionId">ラベル定義ID。</param>
        /// <returns>連携データ</returns>
        ScheduleFamilyLabelData GetScheduleLabel(
            ScheduleFamilyType scheduleFamilyType, AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> scheduleFamilyId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId);

        /// <summary>
        /// <see cref="CalendarSetData"/>の全カレンダーセットのリストを取得する。移動先選択ダイアログ用。
        /// </summary>
        /// <returns>全カレンダーセットデータのリスト。</returns>
        IReadOnlyList<CalendarSetData> GetAllCalendarSets();

        /// <summary>
        /// <see cref="CalendarLabelDefinitionData"/>の全ラベルのリストを取得する。移動先選択ダイアログ用。
        /// </summary>
        /// <param name="calendarId">カレンダーID。</param>
        /// <returns>全ラベル定義データのリスト。</returns>
        IReadOnlyList<CalendarLabelEditBundle> GetAllCalendarLabels(ClientCalendarId calendarId);

        /// <summary>
        /// <see cref="ScheduleFamilyLabelData"/>の削除対象以下のアイテムを取得する。
        /// </summary>
        /// <param name="id">IDコード。</param>
        /// <returns>削除対象以下のアイテムのデータのリスト。</returns>
        IReadOnlyList<ScheduleFamilyLabelData> GetActiveScheduleLabelsByDefinitionId(ClientCalendarLabelDefinitionId id);

        /// <summary>
        /// <see cref="ProjectGlobalLabelDefinitionData"/>の全ラベルのリストを取得する。移動先選択ダイアログ用。
        /// </summary>
        /// <returns>全ラベル定義データのリスト。</returns>
        IReadOnlyList<ProjectLabelEditBundle> GetAllProjectLabels();

        /// <summary>
        /// <see cref="CalendarSetItemPositionData"/>の末尾の位置を特定する。
        /// </summary>
        /// <param name="calendarSetId">カレンダーセットID。</param>
        /// <returns>特定した末尾の位置。</returns>
        CalendarSetItemPositionData GetLastCalendarSetItemPosition(ClientCalendarSetId calendarSetId);

        /// <summary>
        /// <see cref="CalendarLabelDefinitionData"/>を登録する。ビジネスロジックを含む。
        /// </summary>
        /// <param name="data">登録データ。IDコードは新規採番。</param>
        /// <returns>生成した新規IDコード。</returns>
        ClientCalendarLabelDefinitionId Insert(CalendarLabelDefinitionData data);

        /// <summary>
        /// <see cref="ScheduleFamilyLabelData"/>を登録する。
        /// </summary>
        /// <param name="data">登録データ。IDコードは新規採番。</param>
        void Insert(ScheduleFamilyLabelData data);

        /// <summary>
        /// <see cref="CalendarSetItemPositionData"/>を登録する。
        /// </summary>
        /// <param name="data">登録データ。IDコードは新規採番。</param>
        void Insert(CalendarSetItemPositionData data);

        /// <summary>
        /// <see cref="ProjectGlobalLabelDefinitionData"/>を登録する。
        /// </summary>
        /// <param name="data">登録データ。IDコードは新規採番。</param>
        /// <returns>生成した新規IDコード。</returns>
        ClientProjectGlobalLabelDefinitionId Insert(ProjectGlobalLabelDefinitionData data);

        /// <summary>
        /// <see cref="CalendarLabelDefinitionData"/>を更新する。備考欄の更新は別途あり。
        /// </summary>
        /// <param name="data">更新データ。</param>
        void Update(CalendarLabelDefinitionData data);

        /// <summary>
        /// <see cref="ProjectGlobalLabelDefinitionData"/>を更新する。備考欄の更新は別途あり。
        /// </summary>
        /// <param name="data">更新データ。</param>
        void Update(ProjectGlobalLabelDefinitionData data);

        /// <summary>
        /// <see cref="ScheduleFamilyLabelData"/>を更新する。
        /// </summary>
        /// <param name="data">更新データ。</param>
        void Update(ScheduleFamilyLabelData data);

        /// <summary>
        /// <see cref="CalendarLabelDefinitionData"/>を削除する。
        /// </summary>
        /// <param name="id">ラベル定義ID。</param>
        /// <param name="updatedAt">削除日。</param>
        void Delete(ClientCalendarLabelDefinitionId id, JstClientDateTime updatedAt);

        /// <summary>
        /// <see cref="ProjectGlobalLabelDefinitionData"/>を削除する。
        /// </summary>
        /// <param name="id">ラベル定義ID。</param>
        /// <param name="updatedAt">削除日。</param>
        void Delete(ClientProjectGlobalLabelDefinitionId id, JstClientDateTime updatedAt);

        /// <summary>
        /// <see cref="ScheduleFamilyLabelData"/>を削除する。
        /// </summary>
        /// <param name="id">ラベル定義ID。</param>
        /// <param name="updatedAt">削除日。</param>
        void DeleteScheduleLabels(ClientCalendarLabelDefinitionId id, JstClientDateTime updatedAt);

        /// <summary>
        /// <see cref="ProjectGlobalLabelDefinitionData"/>を削除する。
        /// </summary>
        /// <param name="id">ラベル定義ID。</param>
        /// <param name="updatedAt">削除日。</param>
        void DeleteTaskLabels(ClientProjectGlobalLabelDefinitionId id, JstClientDateTime updatedAt);
    }
}
