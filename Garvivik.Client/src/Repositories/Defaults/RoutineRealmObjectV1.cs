using System;
using System.Diagnostics.CodeAnalysis;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Realm stores every public auto-property as a column, so adding, renaming or retyping one changes
/// the persisted schema. The V1 suffix names this schema shape.
/// </summary>
[Preserve(AllMembers = true)] // https://github.com/realm/realm-dotnet/blob/master/CHANGELOG.md#1100-2025-08-12
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class RoutineRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<RoutineRealmObjectV1>, ISyncRealmObject
{
    #region Primary Key

    /// <summary>
    /// Local key, distinct from the server's id; the same value is exposed as PrimaryId and is the
    /// key that the schedule and stamp records of this routine use.
    /// </summary>
    [PrimaryKey, DoNotNotify]
    public long RoutineId { get; set; }

    #endregion Primary Key

    #region Server Referrer

    /// <summary>
    /// Null until the server has assigned an id to this routine.
    /// </summary>
    [DoNotNotify]
    public long? ServerRoutineId { get; set; }

    #endregion Server Referrer

    /// <summary>
    /// DoNotNotify on every property keeps the property-changed weaver from adding change
    /// notifications to these stored columns.
    /// </summary>
    [DoNotNotify]
    public int CreatorUserId { get; set; }

    [DoNotNotify]
    public int RoutineType { get; set; }

    [Required, DoNotNotify]
    public string Title { get; set; } = default!;

    [DoNotNotify]
    public int? StartTime { get; set; }

    [DoNotNotify]
    public int? EndTime { get; set; }

    [DoNotNotify]
    public bool IsAllDay { get; set; }

    [DoNotNotify]
    public int? TimeZone { get; set; }

    /// <summary>
    /// <see cref="RoutineRealmObjectFlags"/>
    /// </summary>
    [DoNotNotify]
    public int Attributes { get; set; }

    [DoNotNotify]
    public int Interval { get; set; }

    [DoNotNotify]
    public int RepeatType { get; set; }

    /// <summary>
    /// <see cref="RepeatType"/>이 매월인 경우, 매월 반복 메서드에 대한 정보를 설정하기 위해 사용된다.
    /// 0 - 1~31일
    /// 1 - 1~4째 평일
    /// 2 - 1~5째 주말
    /// 3 - 1~4째 (영업일 참고)
    /// 4 - 마지막 일
    /// 5 - 마지막 평일
    /// 6 - 마지막 주말
    /// 7 - 마지막 (영업일 참고)
    /// </summary>
    [DoNotNotify]
    public int? RepeatParameter1 { get; set; }

    /// <summary>
    /// <see cref="RepeatType"/>이 매월인 경우, 매월 일자 정보를 추가적으로 설정하기 위해 사용된다.
    /// </summary>
    [DoNotNotify]
    public int? RepeatParameter2 { get; set; }

    /// <summary>
    /// Anchors the repeat rule; Interval, RepeatType and the finish fields all count from this
    /// moment.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset RepeatStartsOn { get; set; } = default!;

    /// <summary>
    /// 0: Never - 반복을 완료하지 않음
    /// 1: After - 반복 횟수에 도달한 이후 반복 종료
    /// 2: EndsOn - 지정된 시간 이후 반복 종료 
    /// </summary>
    [DoNotNotify]
    public int FinishType { get; set; }

    /// <summary>
    /// Meaningful together with FinishType; the documented value 1 (After) stops the repetition
    /// once this count is reached.
    /// </summary>
    [DoNotNotify]
    public int? RepeatCount { get; set; }

    /// <summary>
    /// Null일 수 없으나 Nullable은 component에서 binding 대상이 되지 않으므로 Null 검사 코드는 제외하였음
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? RepeatEndsOn { get; set; }

    #region Client Columns

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    /// <summary>
    /// Null while the routine is live; a set value keeps the row as a deletion marker so it can
    /// still be synchronised.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }

    #endregion Client Columns

    #region Garvivik Members

    /// <summary>
    /// Explicit so that generic repository code reads the key without knowing the column name.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => RoutineId;

    #endregion Garvivik Members
}
