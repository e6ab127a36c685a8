using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 루틴 작업 상태 Realm 객체 V1입니다.
/// </summary>
[Realms.Preserve(AllMembers = true, Conditional = false)]
#pragma warning disable OBJ001
public class RoutineTaskStatusRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<RoutineTaskStatusRealmObjectV1>, ISyncRealmObject
#pragma warning restore OBJ001
{
    /// <summary>
    /// 루틴 작업 상태 로컬 ID입니다.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public long RoutineTaskStatusId { get; set; }

    /// <summary>
    /// 서버 루틴 작업 상태 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long? ServerRoutineTaskStatusId { get; set; }

    /// <summary>
    /// 루틴 로컬 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long RoutineId { get; set; }

    /// <summary>
    /// 반복 순서입니다.
    /// </summary>
    [DoNotNotify]
    public int RepeatOrder { get; set; }

    /// <summary>
    /// 활성 여부입니다.
    /// </summary>
    [DoNotNotify]
    public bool IsActive { get; set; }

    /// <summary>
    /// 상태입니다.
    /// </summary>
    [DoNotNotify]
    public int Status { get; set; }

    /// <summary>
    /// 상태 변경 시각입니다.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset StatusChangedAt { get; set; }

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
    long IUserDataRealmObject.PrimaryId => RoutineTaskStatusId;
}
