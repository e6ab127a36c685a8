/*
 * Adapts a stamp attached to one occurrence of a normal routine, identified by the routine id plus
 * a repeat order. Deletes, labels and updates are passed on to the RoutineScheduleItem. This class
 * chooses the scope options a move may offer and overrides the scope given to Move. A move keeps
 * the original placement time and goes through EditedSchedule.FromStampMoving before the item's
 * Update; a message from a successful update is logged.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class NormalRoutineItemAttachedStamp : Stamp
    {
        [NotNull] private readonly RoutineStampData _stampData;
        [NotNull] private readonly RoutineScheduleItem _routineScheduleItem;
        private readonly RepeatOrder _repeatOrder;

        /// <summary>
        /// OriginDate and Position are fixed at construction, while StampId and PlacedAt are read
        /// from the stored row on each access.
        /// </summary>
        public override UserDate OriginDate { get; }
        public override StampId StampId => _stampData.StampId;
        public override StampPosition Position { get; }
        public override JstClientDateTime PlacedAt => _stampData.PlacedAt;

        public override bool RequireDeleteConfirmation => false;

        public override RoutineApplicableScopeOptions DeleteOptions => RoutineApplicableScopeOptions.Any;

        public ClientRoutineId RoutineId => _stampData.RoutineId;


        /// <summary>
        /// OriginDate is supplied by the caller, not read from the row.
        /// </summary>
        public NormalRoutineItemAttachedStamp([NotNull] RoutineStampData stampData, [NotNull] RoutineScheduleItem routineScheduleItem, UserDate originDate, RepeatOrder repeatOrder)
        {
            _stampData = stampData;
            _routineScheduleItem = routineScheduleItem;
            OriginDate = originDate;
            _repeatOrder = repeatOrder;
            Position = new StampPosition(stampData.PositionX, stampData.PositionY);
        }


        public override StampIdKey GetId()
        {
            // The repeat order makes each occurrence of the same routine a distinct key.
            return new StampIdKey(RoutineId, _repeatOrder);
        }

        /// <exception cref="GarvivikDataNotFoundException">ラベルが見当たらない.</exception>
        [NotNull]
        public CalendarLabel GetLabel()
        {
            return _routineScheduleItem.GetLabel();
        }


        public override void Delete(RoutineApplicableScope scope)
        {
            _routineScheduleItem.Delete(scope);
        }

        /// <exception cref="GarvivikDataNotFoundException">
        /// 保存情報が見当たらない.
        /// <see cref="Routine.GetItemOrNull"/> が null を返した.
        /// </exception>
        /// <exception cref="GarvivikLogicException">
        /// 変更対象が存在しない.
        /// </exception>
        public override RoutineApplicableScopeOptions GetMoveOptions(UserDate targetDate)
        {
            // Staying on the same date offers every scope; unlike the anomaly stamp, no
            // independence check comes before this.
            if (OriginDate == targetDate)
            {
                return RoutineApplicableScopeOptions.Any;
            }

            // Example: if the repeat ends on the 10th, a move to the 12th offers no choice, while
            // a move to the 9th offers Only or After.
            if (_routineScheduleItem.Routine.RepeatEndsOn is { } repeatEndsOn && (targetDate > repeatEndsOn))
            {
                // 繰り返し終了日を超えて移動させるのは禁止
                // 将来的にルーティン編集メニューに移行するまではスタンプ編集で特例的にルーティン編集ができてしまう状況は改善しない
                return RoutineApplicableScopeOptions.NoSelection;
            }

            return new RoutineApplicableScopeOptions(RoutineApplicableScope.Only, RoutineApplicableScope.After);
        }

        /// <exception cref="GarvivikDataNotFoundException">
        /// 保存情報が見当たらない.
        /// </exception>
        /// <exception cref="GarvivikLogicException">
        /// 編集不可能なルーティンである.
        /// 変更場所の指定が間違っている.
        /// なにもデータが存在しない.
        /// 保存情報が見当たらない.
        /// </exception>
        public override void Move(UserDate targetDate, StampPosition position, RoutineApplicableScope scope)
        {
            // A move past the repeat end still happens, but it applies only to this occurrence,
            // whatever scope the caller chose.
            if (_routineScheduleItem.Routine.RepeatEndsOn is { } repeatEndsOn && (targetDate > repeatEndsOn))
            {
                // 繰り返し終了日を超えて移動させるのは禁止
                // 将来的にルーティン編集メニューに移行するまではスタンプ編集で特例的にルーティン編集ができてしまう状況は改善しない
                scope = RoutineApplicableScope.Only;
            }

            var editedStamp = new EditedStamp(StampId, position, PlacedAt, true);
            var editedSchedule = EditedSchedule.FromStampMoving(_routineScheduleItem, targetDate, editedStamp);

            var result = _routineScheduleItem.Update(scope, editedSchedule);

            if (result.IsSucceeded && !string.IsNullOrEmpty(result.Message))
            {
                Logger.Info(result.Message);
            }
        }
    }
}
