using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 일정 Realm 객체를 정의합니다.
/// </summary>
[Realms.Preserve(AllMembers = true, Conditional = false)]
#pragma warning disable OBJ001
public class ScheduleRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ScheduleRealmObjectV1>, ISyncRealmObject
#pragma warning restore OBJ001
{
    /// <summary>
    /// 일정 로컬 ID입니다.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public long ScheduleId { get; set; }

    /// <summary>
    /// 서버 일정 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long? ServerScheduleId { get; set; }

    /// <summary>
    /// 캘린더 로컬 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long CalendarId { get; set; }

    /// <summary>
    /// 생성자 사용자 ID입니다.
    /// </summary>
    [DoNotNotify]
    public int CreatorUserId { get; set; }

    /// <summary>
    /// 제목입니다.
    /// </summary>
    [Required]
    [DoNotNotify]
    public string? Title { get; set; }

    /// <summary>
    /// 시작 시각입니다.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset StartsAt { get; set; }

    /// <summary>
    /// 종료 시각입니다.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset EndsAt { get; set; }

    /// <summary>
    /// 종일 여부입니다.
    /// </summary>
    [DoNotNotify]
    public bool IsAllDay { get; set; }

    /// <summary>
    /// 시간대입니다.
    /// </summary>
    [DoNotNotify]
    public int? TimeZone { get; set; }

    /// <summary>
    /// 색상입니다.
    /// </summary>
    [DoNotNotify]
    public int? Color { get; set; }

    /// <summary>
    /// 코멘트입니다.
    /// </summary>
    [DoNotNotify]
    public string? Comment { get; set; }

    /// <summary>
    /// 위치입니다.
    /// </summary>
    [DoNotNotify]
    public string? Location { get; set; }

    /// <summary>
    /// 속성 비트 플래그입니다.
    /// </summary>
    [DoNotNotify]
    public int Attributes { get; set; }

    /// <summary>
    /// 첨부 파일 세트의 로컬 ID입니다.
    /// </summary>
    [DoNotNotify]
    public long? AttachmentFileSetId { get; set; }

    /// <summary>
    /// 스탬프 표시 여부입니다.
    /// </summary>
    [DoNotNotify]
    public bool StampVisibility { get; set; }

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
    long IUserDataRealmObject.PrimaryId => ScheduleId;
}
