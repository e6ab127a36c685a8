using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 루틴 작업 Realm 객체 V1입니다.
/// </summary>
[Realms.Preserve(AllMembers = true, Conditional = false)]
#pragma warning disable OBJ001
public class RoutineTaskRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<RoutineTaskRealmObjectV1>, ISyncRealmObject
#pragma warning restore OBJ001
{
    /// <summary>
    /// 루틴 로컬 ID입니다.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public long RoutineId { get; set; }

    /// <summary>
    /// 서버 루틴 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long? ServerRoutineId { get; set; }

    /// <summary>
    /// 활성 여부입니다.
    /// </summary>
    [DoNotNotify]
    public bool IsActive { get; set; }

    /// <summary>
    /// 프로젝트 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long ProjectId { get; set; }

    /// <summary>
    /// 속성 비트 플래그입니다.
    /// </summary>
    [DoNotNotify]
    public int Attributes { get; set; }

    /// <summary>
    /// 달력 색상입니다.
    /// </summary>
    [DoNotNotify]
    public int? CalendarColor { get; set; }

    /// <summary>
    /// 코멘트입니다.
    /// </summary>
    [DoNotNotify]
    public string? Comment { get; set; }

    /// <summary>
    /// 위치 정보입니다.
    /// </summary>
    [DoNotNotify]
    public string? Location { get; set; }

    /// <summary>
    /// 첨부 파일 세트의 로컬 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long? AttachmentFileSetId { get; set; }

    /// <summary>
    /// 클라이언트 생성 시각입니다.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    /// <summary>
    /// 클라이언트 수정 시각입니다.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    /// <summary>
    /// 클라이언트 삭제 시각입니다.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    /// <summary>
    /// 동기화 상태입니다.
    /// </summary>
    [DoNotNotify]
    public int SynchronizationState { get; set; }

    /// <summary>
    /// 기본 키 값입니다.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => RoutineId;
}
