using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Responses;
using System;
using System.Collections.Generic;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// 同期レスポンス取り込み用データベースリポジトリーのインターフェース。
    /// </summary>
    public interface IInboundSyncRepositoryImpl : IDbRepository, IDisposable
    {
        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <param name="matchKey">判別キー。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        AnyOfObjectId<ProjectFolderId, ProjectId>? ResolveClientAnyOfObjectIdOrNull(AnyOfObjectId<ClientProjectFolderId, ClientProjectId> id, ProjectAttributes matchKey);

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <param name="matchKey">判別キー。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>? ResolveClientAnyOfObjectIdOrNull(AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> id, CalendarSetItemType matchKey);

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <param name="matchKey">判別キー。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        AnyOfObjectId<ScheduleId, RoutineId, AnomalyRoutineId>? ResolveClientAnyOfObjectIdOrNull(AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> id, ScheduleFamilyType matchKey);

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <param name="matchKey">判別キー。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId>? ResolveClientAnyOfObjectIdOrNull(AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> id, TaskFamilyType matchKey);

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <param name="matchKey">判別キー。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        AnyOfObjectId<RoutineId, AnomalyRoutineId>? ResolveClientAnyOfObjectIdOrNull(AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> id, RoutineFamilyType matchKey);

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        AnomalyRoutineId? ResolveClientAnomalyRoutineIdOrNull(ClientAnomalyRoutineId id);

        /// <summary>
        /// <see cref="AnomalyRoutineRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="AnomalyRoutineRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AnomalyRoutineRealmObjectV1> GetNotSynchronizedAnomalyRoutineRealmObjects();

        /// <summary>
        /// <see cref="AnomalyRoutineRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="AnomalyRoutineRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AnomalyRoutineRealmObjectV1> GetAllAnomalyRoutineRealmObjects();

        /// <summary>
        /// <see cref="AnomalyRoutineReminderRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="AnomalyRoutineReminderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AnomalyRoutineReminderRealmObjectV1> GetNotSynchronizedAnomalyRoutineReminderRealmObjects();

        /// <summary>
        /// <see cref="AnomalyRoutineReminderRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="AnomalyRoutineReminderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AnomalyRoutineReminderRealmObjectV1> GetAllAnomalyRoutineReminderRealmObjects();

        /// <summary>
        /// <see cref="AnomalyRoutineStampRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="AnomalyRoutineStampRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AnomalyRoutineStampRealmObjectV1> GetNotSynchronizedAnomalyRoutineStampRealmObjects();

        /// <summary>
        /// <see cref="AnomalyRoutineStampRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="AnomalyRoutineStampRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AnomalyRoutineStampRealmObjectV1> GetAllAnomalyRoutineStampRealmObjects();

        /// <summary>
        /// <see cref="AnomalyScheduleRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="AnomalyScheduleRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AnomalyScheduleRealmObjectV1> GetNotSynchronizedAnomalyScheduleRealmObjects();

        /// <summary>
        /// <see cref="AnomalyScheduleRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="AnomalyScheduleRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AnomalyScheduleRealmObjectV1> GetAllAnomalyScheduleRealmObjects();

        /// <summary>
        /// <see cref="AnomalyTaskRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="AnomalyTaskRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AnomalyTaskRealmObjectV1> GetNotSynchronizedAnomalyTaskRealmObjects();

        /// <summary>
        /// <see cref="AnomalyTaskRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="AnomalyTaskRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AnomalyTaskRealmObjectV1> GetAllAnomalyTaskRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        AttachmentFileId? ResolveClientAttachmentFileIdOrNull(ClientAttachmentFileId id);

        /// <summary>
        /// <see cref="AttachmentFileRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="AttachmentFileRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AttachmentFileRealmObjectV1> GetNotSynchronizedAttachmentFileRealmObjects();

        /// <summary>
        /// <see cref="AttachmentFileRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="AttachmentFileRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AttachmentFileRealmObjectV1> GetAllAttachmentFileRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        AttachmentFileSetId? ResolveClientAttachmentFileSetIdOrNull(ClientAttachmentFileSetId id);

        /// <summary>
        /// <see cref="AttachmentFileSetRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="AttachmentFileSetRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AttachmentFileSetRealmObjectV1> GetNotSynchronizedAttachmentFileSetRealmObjects();

        /// <summary>
        /// <see cref="AttachmentFileSetRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="AttachmentFileSetRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<AttachmentFileSetRealmObjectV1> GetAllAttachmentFileSetRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        CalendarId? ResolveClientCalendarIdOrNull(ClientCalendarId id);

        /// <summary>
        /// <see cref="CalendarRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="CalendarRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<CalendarRealmObjectV1> GetNotSynchronizedCalendarRealmObjects();

        /// <summary>
        /// <see cref="CalendarRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="CalendarRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<CalendarRealmObjectV1> GetAllCalendarRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        CalendarLabelDefinitionId? ResolveClientCalendarLabelDefinitionIdOrNull(ClientCalendarLabelDefinitionId id);

        /// <summary>
        /// <see cref="CalendarLabelDefinitionRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="CalendarLabelDefinitionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<CalendarLabelDefinitionRealmObjectV1> GetNotSynchronizedCalendarLabelDefinitionRealmObjects();

        /// <summary>
        /// <see cref="CalendarLabelDefinitionRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="CalendarLabelDefinitionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<CalendarLabelDefinitionRealmObjectV1> GetAllCalendarLabelDefinitionRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        CalendarSetId? ResolveClientCalendarSetIdOrNull(ClientCalendarSetId id);

        /// <summary>
        /// <see cref="CalendarSetRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="CalendarSetRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<CalendarSetRealmObjectV1> GetNotSynchronizedCalendarSetRealmObjects();

        /// <summary>
        /// <see cref="CalendarSetRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="CalendarSetRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<CalendarSetRealmObjectV1> GetAllCalendarSetRealmObjects();

        /// <summary>
        /// <see cref="CalendarSetItemRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="CalendarSetItemRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<CalendarSetItemRealmObjectV1> GetNotSynchronizedCalendarSetItemRealmObjects();

        /// <summary>
        /// <see cref="CalendarSetItemRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="CalendarSetItemRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<CalendarSetItemRealmObjectV1> GetAllCalendarSetItemRealmObjects();

        /// <summary>
        /// <see cref="CalendarSetItemPositionRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="CalendarSetItemPositionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<CalendarSetItemPositionRealmObjectV1> GetNotSynchronizedCalendarSetItemPositionRealmObjects();

        /// <summary>
        /// <see cref="CalendarSetItemPositionRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="CalendarSetItemPositionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<CalendarSetItemPositionRealmObjectV1> GetAllCalendarSetItemPositionRealmObjects();

        /// <summary>
        /// <see cref="DailyReminderPreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="DailyReminderPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<DailyReminderPreferenceRealmObjectV1> GetNotSynchronizedDailyReminderPreferenceRealmObjects();

        /// <summary>
        /// <see cref="DailyReminderPreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="DailyReminderPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<DailyReminderPreferenceRealmObjectV1> GetAllDailyReminderPreferenceRealmObjects();

        /// <summary>
        /// <see cref="DiaryRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="DiaryRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<DiaryRealmObjectV1> GetNotSynchronizedDiaryRealmObjects();

        /// <summary>
        /// <see cref="DiaryRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="DiaryRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<DiaryRealmObjectV1> GetAllDiaryRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        DiarybookId? ResolveClientDiarybookIdOrNull(ClientDiarybookId id);

        /// <summary>
        /// <see cref="DiarybookRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="DiarybookRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<DiarybookRealmObjectV1> GetNotSynchronizedDiarybookRealmObjects();

        /// <summary>
        /// <see cref="DiarybookRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="DiarybookRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<DiarybookRealmObjectV1> GetAllDiarybookRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        ExternalCalendarId? ResolveClientExternalCalendarIdOrNull(ClientExternalCalendarId id);

        /// <summary>
        /// <see cref="ExternalCalendarRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ExternalCalendarRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ExternalCalendarRealmObjectV1> GetNotSynchronizedExternalCalendarRealmObjects();

        /// <summary>
        /// <see cref="ExternalCalendarRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ExternalCalendarRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ExternalCalendarRealmObjectV1> GetAllExternalCalendarRealmObjects();

        /// <summary>
        /// <see cref="NoteRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="NoteRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<NoteRealmObjectV1> GetNotSynchronizedNoteRealmObjects();

        /// <summary>
        /// <see cref="NoteRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="NoteRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<NoteRealmObjectV1> GetAllNoteRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        NotebookId? ResolveClientNotebookIdOrNull(ClientNotebookId id);

        /// <summary>
        /// <see cref="NotebookRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="NotebookRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<NotebookRealmObjectV1> GetNotSynchronizedNotebookRealmObjects();

        /// <summary>
        /// <see cref="NotebookRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="NotebookRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<NotebookRealmObjectV1> GetAllNotebookRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        NoteFolderId? ResolveClientNoteFolderIdOrNull(ClientNoteFolderId id);

        /// <summary>
        /// <see cref="NoteFolderRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="NoteFolderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<NoteFolderRealmObjectV1> GetNotSynchronizedNoteFolderRealmObjects();

        /// <summary>
        /// <see cref="NoteFolderRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="NoteFolderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<NoteFolderRealmObjectV1> GetAllNoteFolderRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        ProjectId? ResolveClientProjectIdOrNull(ClientProjectId id);

        /// <summary>
        /// <see cref="ProjectRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ProjectRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ProjectRealmObjectV1> GetNotSynchronizedProjectRealmObjects();

        /// <summary>
        /// <see cref="ProjectRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ProjectRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ProjectRealmObjectV1> GetAllProjectRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        ProjectFolderId? ResolveClientProjectFolderIdOrNull(ClientProjectFolderId id);

        /// <summary>
        /// <see cref="ProjectFolderRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ProjectFolderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ProjectFolderRealmObjectV1> GetNotSynchronizedProjectFolderRealmObjects();

        /// <summary>
        /// <see cref="ProjectFolderRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ProjectFolderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ProjectFolderRealmObjectV1> GetAllProjectFolderRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        ProjectGlobalLabelDefinitionId? ResolveClientProjectGlobalLabelDefinitionIdOrNull(ClientProjectGlobalLabelDefinitionId id);

        /// <summary>
        /// <see cref="ProjectGlobalLabelDefinitionRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ProjectGlobalLabelDefinitionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ProjectGlobalLabelDefinitionRealmObjectV1> GetNotSynchronizedProjectGlobalLabelDefinitionRealmObjects();

        /// <summary>
        /// <see cref="ProjectGlobalLabelDefinitionRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ProjectGlobalLabelDefinitionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ProjectGlobalLabelDefinitionRealmObjectV1> GetAllProjectGlobalLabelDefinitionRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        RoutineId? ResolveClientRoutineIdOrNull(ClientRoutineId id);

        /// <summary>
        /// <see cref="RoutineRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineRealmObjectV1> GetNotSynchronizedRoutineRealmObjects();

        /// <summary>
        /// <see cref="RoutineRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineRealmObjectV1> GetAllRoutineRealmObjects();

        /// <summary>
        /// <see cref="RoutineReminderRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineReminderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineReminderRealmObjectV1> GetNotSynchronizedRoutineReminderRealmObjects();

        /// <summary>
        /// <see cref="RoutineReminderRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineReminderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineReminderRealmObjectV1> GetAllRoutineReminderRealmObjects();

        /// <summary>
        /// <see cref="RoutineScheduleRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineScheduleRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineScheduleRealmObjectV1> GetNotSynchronizedRoutineScheduleRealmObjects();

        /// <summary>
        /// <see cref="RoutineScheduleRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineScheduleRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineScheduleRealmObjectV1> GetAllRoutineScheduleRealmObjects();

        /// <summary>
        /// <see cref="RoutineStampRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineStampRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineStampRealmObjectV1> GetNotSynchronizedRoutineStampRealmObjects();

        /// <summary>
        /// <see cref="RoutineStampRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineStampRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineStampRealmObjectV1> GetAllRoutineStampRealmObjects();

        /// <summary>
        /// <see cref="RoutineTaskRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineTaskRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineTaskRealmObjectV1> GetNotSynchronizedRoutineTaskRealmObjects();

        /// <summary>
        /// <see cref="RoutineTaskRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineTaskRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineTaskRealmObjectV1> GetAllRoutineTaskRealmObjects();

        /// <summary>
        /// <see cref="RoutineTaskStatusRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineTaskStatusRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineTaskStatusRealmObjectV1> GetNotSynchronizedRoutineTaskStatusRealmObjects();

        /// <summary>
        /// <see cref="RoutineTaskStatusRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="RoutineTaskStatusRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<RoutineTaskStatusRealmObjectV1> GetAllRoutineTaskStatusRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        ScheduleId? ResolveClientScheduleIdOrNull(ClientScheduleId id);

        /// <summary>
        /// <see cref="ScheduleRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleRealmObjectV1> GetNotSynchronizedScheduleRealmObjects();

        /// <summary>
        /// <see cref="ScheduleRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleRealmObjectV1> GetAllScheduleRealmObjects();

        /// <summary>
        /// <see cref="ScheduleFamilyLabelRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleFamilyLabelRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleFamilyLabelRealmObjectV1> GetNotSynchronizedScheduleFamilyLabelRealmObjects();

        /// <summary>
        /// <see cref="ScheduleFamilyLabelRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleFamilyLabelRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleFamilyLabelRealmObjectV1> GetAllScheduleFamilyLabelRealmObjects();

        /// <summary>
        /// <see cref="ScheduleReminderRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleReminderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleReminderRealmObjectV1> GetNotSynchronizedScheduleReminderRealmObjects();

        /// <summary>
        /// <see cref="ScheduleReminderRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleReminderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleReminderRealmObjectV1> GetAllScheduleReminderRealmObjects();

        /// <summary>
        /// <see cref="ScheduleStampRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleStampRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleStampRealmObjectV1> GetNotSynchronizedScheduleStampRealmObjects();

        /// <summary>
        /// <see cref="ScheduleStampRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleStampRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleStampRealmObjectV1> GetAllScheduleStampRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        ScheduleTemplateId? ResolveClientScheduleTemplateIdOrNull(ClientScheduleTemplateId id);

        /// <summary>
        /// <see cref="ScheduleTemplateRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleTemplateRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleTemplateRealmObjectV1> GetNotSynchronizedScheduleTemplateRealmObjects();

        /// <summary>
        /// <see cref="ScheduleTemplateRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleTemplateRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleTemplateRealmObjectV1> GetAllScheduleTemplateRealmObjects();

        /// <summary>
        /// <see cref="ScheduleTemplateLabelRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleTemplateLabelRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleTemplateLabelRealmObjectV1> GetNotSynchronizedScheduleTemplateLabelRealmObjects();

        /// <summary>
        /// <see cref="ScheduleTemplateLabelRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleTemplateLabelRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleTemplateLabelRealmObjectV1> GetAllScheduleTemplateLabelRealmObjects();

        /// <summary>
        /// <see cref="ScheduleTemplatePositionRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleTemplatePositionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleTemplatePositionRealmObjectV1> GetNotSynchronizedScheduleTemplatePositionRealmObjects();

        /// <summary>
        /// <see cref="ScheduleTemplatePositionRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleTemplatePositionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleTemplatePositionRealmObjectV1> GetAllScheduleTemplatePositionRealmObjects();

        /// <summary>
        /// <see cref="ScheduleTemplateReminderRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleTemplateReminderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleTemplateReminderRealmObjectV1> GetNotSynchronizedScheduleTemplateReminderRealmObjects();

        /// <summary>
        /// <see cref="ScheduleTemplateReminderRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="ScheduleTemplateReminderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<ScheduleTemplateReminderRealmObjectV1> GetAllScheduleTemplateReminderRealmObjects();

        /// <summary>
        /// <see cref="StandaloneStampRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="StandaloneStampRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<StandaloneStampRealmObjectV1> GetNotSynchronizedStandaloneStampRealmObjects();

        /// <summary>
        /// <see cref="StandaloneStampRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="StandaloneStampRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<StandaloneStampRealmObjectV1> GetAllStandaloneStampRealmObjects();

        /// <summary>
        /// 同期API用IDをローカル用に変換する。
        /// </summary>
        /// <param name="id">同期API用ID。</param>
        /// <returns>ローカル用ID。見つからない場合はnull。</returns>
        TaskId? ResolveClientTaskIdOrNull(ClientTaskId id);

        /// <summary>
        /// <see cref="TaskRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="TaskRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<TaskRealmObjectV1> GetNotSynchronizedTaskRealmObjects();

        /// <summary>
        /// <see cref="TaskRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="TaskRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<TaskRealmObjectV1> GetAllTaskRealmObjects();

        /// <summary>
        /// <see cref="TaskFamilyLabelRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="TaskFamilyLabelRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<TaskFamilyLabelRealmObjectV1> GetNotSynchronizedTaskFamilyLabelRealmObjects();

        /// <summary>
        /// <see cref="TaskFamilyLabelRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="TaskFamilyLabelRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<TaskFamilyLabelRealmObjectV1> GetAllTaskFamilyLabelRealmObjects();

        /// <summary>
        /// <see cref="TaskReminderRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="TaskReminderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<TaskReminderRealmObjectV1> GetNotSynchronizedTaskReminderRealmObjects();

        /// <summary>
        /// <see cref="TaskReminderRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="TaskReminderRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<TaskReminderRealmObjectV1> GetAllTaskReminderRealmObjects();

        /// <summary>
        /// <see cref="UserAppPreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserAppPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserAppPreferenceRealmObjectV1> GetNotSynchronizedUserAppPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserAppPreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserAppPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserAppPreferenceRealmObjectV1> GetAllUserAppPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserAttachmentFilePreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserAttachmentFilePreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserAttachmentFilePreferenceRealmObjectV1> GetNotSynchronizedUserAttachmentFilePreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserAttachmentFilePreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserAttachmentFilePreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserAttachmentFilePreferenceRealmObjectV1> GetAllUserAttachmentFilePreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserClientRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserClientRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserClientRealmObjectV1> GetNotSynchronizedUserClientRealmObjects();

        /// <summary>
        /// <see cref="UserClientRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserClientRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserClientRealmObjectV1> GetAllUserClientRealmObjects();

        /// <summary>
        /// <see cref="UserClientPreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserClientPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserClientPreferenceRealmObjectV1> GetNotSynchronizedUserClientPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserClientPreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserClientPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserClientPreferenceRealmObjectV1> GetAllUserClientPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserClientWidgetCountMetricsRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserClientWidgetCountMetricsRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserClientWidgetCountMetricsRealmObjectV1> GetNotSynchronizedUserClientWidgetCountMetricsRealmObjects();

        /// <summary>
        /// <see cref="UserClientWidgetCountMetricsRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserClientWidgetCountMetricsRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserClientWidgetCountMetricsRealmObjectV1> GetAllUserClientWidgetCountMetricsRealmObjects();

        /// <summary>
        /// <see cref="UserDefaultAllDayReminderPreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserDefaultAllDayReminderPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserDefaultAllDayReminderPreferenceRealmObjectV1> GetNotSynchronizedUserDefaultAllDayReminderPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserDefaultAllDayReminderPreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserDefaultAllDayReminderPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserDefaultAllDayReminderPreferenceRealmObjectV1> GetAllUserDefaultAllDayReminderPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1> GetNotSynchronizedUserDefaultCalendarLabelDefinitionPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1> GetAllUserDefaultCalendarLabelDefinitionPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserDefaultScheduleReminderPreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserDefaultScheduleReminderPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserDefaultScheduleReminderPreferenceRealmObjectV1> GetNotSynchronizedUserDefaultScheduleReminderPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserDefaultScheduleReminderPreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserDefaultScheduleReminderPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserDefaultScheduleReminderPreferenceRealmObjectV1> GetAllUserDefaultScheduleReminderPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserExternalScheduleHistoryRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserExternalScheduleHistoryRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserExternalScheduleHistoryRealmObjectV1> GetNotSynchronizedUserExternalScheduleHistoryRealmObjects();

        /// <summary>
        /// <see cref="UserExternalScheduleHistoryRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserExternalScheduleHistoryRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserExternalScheduleHistoryRealmObjectV1> GetAllUserExternalScheduleHistoryRealmObjects();

        /// <summary>
        /// <see cref="UserPreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserPreferenceRealmObjectV1> GetNotSynchronizedUserPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserPreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserPreferenceRealmObjectV1> GetAllUserPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserReadOnlyCalendarPreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserReadOnlyCalendarPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserReadOnlyCalendarPreferenceRealmObjectV1> GetNotSynchronizedUserReadOnlyCalendarPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserReadOnlyCalendarPreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserReadOnlyCalendarPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserReadOnlyCalendarPreferenceRealmObjectV1> GetAllUserReadOnlyCalendarPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserRoutineFamilyPreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserRoutineFamilyPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserRoutineFamilyPreferenceRealmObjectV1> GetNotSynchronizedUserRoutineFamilyPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserRoutineFamilyPreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserRoutineFamilyPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserRoutineFamilyPreferenceRealmObjectV1> GetAllUserRoutineFamilyPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserScheduleHistoryRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserScheduleHistoryRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserScheduleHistoryRealmObjectV1> GetNotSynchronizedUserScheduleHistoryRealmObjects();

        /// <summary>
        /// <see cref="UserScheduleHistoryRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserScheduleHistoryRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserScheduleHistoryRealmObjectV1> GetAllUserScheduleHistoryRealmObjects();

        /// <summary>
        /// <see cref="UserStampHistoryRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserStampHistoryRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserStampHistoryRealmObjectV1> GetNotSynchronizedUserStampHistoryRealmObjects();

        /// <summary>
        /// <see cref="UserStampHistoryRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserStampHistoryRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserStampHistoryRealmObjectV1> GetAllUserStampHistoryRealmObjects();

        /// <summary>
        /// <see cref="UserStampSetPositionRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserStampSetPositionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserStampSetPositionRealmObjectV1> GetNotSynchronizedUserStampSetPositionRealmObjects();

        /// <summary>
        /// <see cref="UserStampSetPositionRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserStampSetPositionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserStampSetPositionRealmObjectV1> GetAllUserStampSetPositionRealmObjects();

        /// <summary>
        /// <see cref="UserTaskFamilyPositionRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserTaskFamilyPositionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserTaskFamilyPositionRealmObjectV1> GetNotSynchronizedUserTaskFamilyPositionRealmObjects();

        /// <summary>
        /// <see cref="UserTaskFamilyPositionRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserTaskFamilyPositionRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserTaskFamilyPositionRealmObjectV1> GetAllUserTaskFamilyPositionRealmObjects();

        /// <summary>
        /// <see cref="UserTaskPreferenceRealmObjectV1"/>の未同期リストを取得する。
        /// </summary>
        /// <returns><see cref="UserTaskPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserTaskPreferenceRealmObjectV1> GetNotSynchronizedUserTaskPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserTaskPreferenceRealmObjectV1"/>の全要素のリストを取得する。
        /// </summary>
        /// <returns><see cref="UserTaskPreferenceRealmObjectV1"/>のビューの列挙。</returns>
        IReadOnlyList<UserTaskPreferenceRealmObjectV1> GetAllUserTaskPreferenceRealmObjects();
    }
}
