/*
 * Numbers the statistic kinds, with a create count and a delete count for each item type.
 */
namespace Garvivik.Shared;

/// <summary>
/// Values start at 1, so the default value 0 matches no named member.
/// </summary>
public enum UserClientStatisticsKind
{
    GarvivikScheduleCreateCount = 1,

    GarvivikScheduleDeleteCount = 2,

    ExternalScheduleCreateCount = 3,

    ExternalScheduleDeleteCount = 4,

    TaskCreateCount = 5,

    TaskDeleteCount = 6,

    NoteCreateCount = 7,

    NoteDeleteCount = 8,

    DiaryCreateCount = 9,

    DiaryDeleteCount = 10,
}
