/*
 * Adapts the stamp paired with a single schedule. Its date follows the schedule's start, deleting
 * it always needs confirmation and removes the whole schedule, and no routine scope is ever
 * offered. A move writes the stamp row and the shifted schedule row in one transaction, asks the
 * calendar to refresh that schedule, then focuses the schedule for editing.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class ScheduleAttachedStamp : Stamp
    {
        [NotNull] private readonly ScheduleStampData _stampData;
        /// <summary>
        /// Source of OriginDate, the label and deletion.
        /// </summary>
        private readonly Schedule _schedule;


        public override UserDate OriginDate => _schedule.Term.StartsAt.Date;

        public override StampId StampId => _stampData.StampId;

        public override StampPosition Position { get; }

        public override JstClientDateTime PlacedAt => _stampData.PlacedAt;

        public override bool RequireDeleteConfirmation => true;

        public override RoutineApplicableScopeOptions DeleteOptions => RoutineApplicableScopeOptions.NoSelection;


        public ClientScheduleId ScheduleId => _stampData.ScheduleId;


        public ScheduleAttachedStamp([NotNull] ScheduleStampData stampData, [NotNull] Schedule schedule)
        {
            _stampData = stampData;
            _schedule = schedule;
            Position = new StampPosition(stampData.PositionX, stampData.PositionY);
        }

        public override StampIdKey GetId()
        {
            return new StampIdKey(ScheduleId);
        }

        /// <exception cref="GarvivikDataNotFoundException">ラベルが見当たらない.</exception>
        [NotNull]
        public CalendarLabel GetLabel()
        {
            return _schedule.GetLabel();
        }


        public override void Delete(RoutineApplicableScope scope)
        {
            // scopeは予定に対しては見ない。無意味なルーティン処理が呼ばれないように注意。

            _schedule.Delete();
        }

        /// <exception cref="GarvivikObjectDisposedException">
        /// 対象の予定が片付けられている.
        /// </exception>
        /// <exception cref="GarvivikDataNotFoundException">
        /// 保存情報が見当たらない.
        /// </exception>
        /// <exception cref="GarvivikLogicException">
        /// 予定と対となるスタンプが存在しなかった.
        /// </exception>
        public override RoutineApplicableScopeOptions GetMoveOptions(UserDate targetDate)
        {
            return RoutineApplicableScopeOptions.NoSelection;
        }

        /// <summary>
        /// 与えられた情報に基づいて当該予定を移動します。
        /// </summary>
        /// <param name="targetDate">変更したい表示日付</param>
        /// <param name="position">変更したい表示位置</param>
        /// <param name="scope">変更範囲。現在の予定では無視されます</param>
        /// <exception cref="GarvivikTemporaryException">実行時例外。ナビゲーションで戻れません</exception>
        /// <exception cref="GarvivikDataNotFoundException">保存情報が見当たらない（すでに削除されています）</exception>
        /// <exception cref="GarvivikObjectDisposedException">編集中のスタンプが片付けられている</exception>
        /// <exception cref="GarvivikNotFoundException">編集対象データが見当たらない</exception>
        /// <seealso cref="GetMoveOptions"/>
        public override void Move(UserDate targetDate, StampPosition position, RoutineApplicableScope scope)
        {
            // One timestamp is used for the stamp's PlacedAt and ClientUpdatedAt and for the
            // schedule's ClientUpdatedAt.
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            var scheduleId = _stampData.ScheduleId;

            // Changes go to a shallow copy, so this instance keeps its old position and time; the
            // calendar is told to reload the schedule through AddOrUpdate below.
            var stampClone = _stampData.ShallowClone();

            // 直接更新
            using (var transaction = DbRepositories.CalendarScheduleWithTransaction())
            {
                stampClone.PositionX = position.X;
                stampClone.PositionY = position.Y;
                stampClone.PlacedAt = now;
                stampClone.ClientUpdatedAt = now;
                transaction.Update(stampClone);

                // If the schedule row is missing, only the stamp row is updated.
                if (transaction.GetScheduleOrNull(scheduleId) is { } originalSchedule)
                {
                    // Start and end keep their time of day and the number of days between them.
                    // Example: a schedule from the 3rd 22:00 to the 4th 01:00 moved to the 10th
                    // gets a one-day difference and runs from the 10th 22:00 to the 11th 01:00.
                    var dayDiff = originalSchedule.EndsAt.Date - originalSchedule.StartsAt.Date;
                    originalSchedule.StartsAt = targetDate.Add(originalSchedule.StartsAt.TimeOfDay);
                    originalSchedule.EndsAt = targetDate.AddDays(dayDiff).Add(originalSchedule.EndsAt.TimeOfDay);
                    originalSchedule.ClientUpdatedAt = now;
                    transaction.Update(originalSchedule);
                }

                // Both rows are committed before the calendar is asked to refresh.
                transaction.CompleteTransaction();
            }

            // 差分更新
            using (var updater = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                // Asks the calendar to reload this schedule by id; the updater is disposed at the
                // end of the using block.
                updater.MarkAsUrgent();
                updater.AddOrUpdate(scheduleId);
            }

            // Runs last, so if GetLabel throws because the label is missing, the data has already
            // been saved.
            GarvivikApplication.Current.CalendarItemFocus.FromScheduleEditing(scheduleId, targetDate, GetLabel());
        }
    }
}
