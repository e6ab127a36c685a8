using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 일정 가족 라벨 Realm 객체 V1입니다.
/// </summary>
[Realms.Preserve(AllMembers = true, Conditional = false)]
#pragma warning disable OBJ001
public class ScheduleFamilyLabelRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ScheduleFamilyLabelRealmObjectV1>, ISyncRealmObject
#pragma warning restore OBJ001
{
    /// <summary>
    /// 일정 가족 라벨 로컬 ID입니다.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public long ScheduleFamilyLabelId { get; set; }

    /// <summary>
    /// 서버 일정 가족 라벨 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long? ServerScheduleFamilyLabelId { get; set; }

    /// <summary>
    /// 일정 가족 타입입니다.
    /// </summary>
    [DoNotNotify]
    public int ScheduleFamilyType { get; set; }

    /// <summary>
    /// 일정 가족 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long ScheduleFamilyId { get; set; }

    /// <summary>
    /// 달력 라벨 정의 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long CalendarLabelDefinitionId { get; set; }

    /// <summary>
    /// 활성 여부입니다.
    /// </summary>
    [DoNotNotify]
    public bool IsActive { get; set; }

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
    long IUserDataRealmObject.PrimaryId => ScheduleFamilyLabelId;
}
