using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 일정 알림 Realm 객체 V1입니다.
/// </summary>
[Realms.Preserve(AllMembers = true, Conditional = false)]
#pragma warning disable OBJ001
public class ScheduleReminderRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ScheduleReminderRealmObjectV1>, ISyncRealmObject
#pragma warning restore OBJ001
{
    /// <summary>
    /// 일정 알림 로컬 ID입니다.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public long ScheduleReminderId { get; set; }

    /// <summary>
    /// 서버 일정 알림 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long? ServerScheduleReminderId { get; set; }

    /// <summary>
    /// 사용자 ID입니다.
    /// </summary>
    [DoNotNotify]
    public int UserId { get; set; }

    /// <summary>
    /// 일정 로컬 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long ScheduleId { get; set; }

    /// <summary>
    /// 알림 여백 시간(분)입니다.
    /// </summary>
    [DoNotNotify]
    public int MarginMinutes { get; set; }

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
    long IUserDataRealmObject.PrimaryId => ScheduleReminderId;
}
