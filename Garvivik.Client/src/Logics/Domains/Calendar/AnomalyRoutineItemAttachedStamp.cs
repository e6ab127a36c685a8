/*
 * Adapts a stamp attached to an anomaly routine item to the Stamp base and holds the
 * AnomalySchedule it came from. Deletion, labels and updates are passed on to that schedule. This
 * class itself decides which RoutineApplicableScope choices a move may offer and overrides the
 * scope given to Move. A move goes through EditedSchedule.FromStampMoving and the schedule's
 * Update, and a message from a successful update is written to the log.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class AnomalyRoutineItemAttachedStamp : Stamp
    {
        /// <summary>
        /// The backing schedule supplies the anomaly routine id, the label, the independence flag
        /// and the routine's repeat end date, and it receives every delete and update.
        /// </summary>
        private readonly AnomalySchedule _anomalySchedule;


        public override UserDate OriginDate { get; }

        public override StampId StampId { get; }

        public override StampPosition Position { get; }

        public override JstClientDateTime PlacedAt { get; }

        public override bool RequireDeleteConfirmation => false;

        public override RoutineApplicableScopeOptions DeleteOptions => RoutineApplicableScopeOptions.Any;


        public ClientAnomalyRoutineId AnomalyRoutineId => _anomalySchedule.AnomalyRoutineId;


        /// <summary>
        /// Both constructors copy the same id, position and placement time, from either a routine
        /// stamp row or an anomaly routine stamp row. OriginDate comes from the caller, not from
        /// the row.
        /// </summary>
        public AnomalyRoutineItemAttachedStamp([NotNull] RoutineStampData stampData, [NotNull] AnomalySchedule anomalySchedule, UserDate originDate)
        {
            _anomalySchedule = anomalySchedule;
            OriginDate = originDate;

            StampId = stampData.StampId;
            Position = new StampPosition(stampData.PositionX, stampData.PositionY);
            PlacedAt = stampData.PlacedAt;
        }

        public AnomalyRoutineItemAttachedStamp([NotNull] AnomalyRoutineStampData stampData, [NotNull] AnomalySchedule anomalySchedule, UserDate originDate)
        {
            _anomalySchedule = anomalySchedule;
            OriginDate = originDate;

            StampId = stampData.StampId;
            Position = new StampPosition(stampData.PositionX, stampData.PositionY);
            PlacedAt = stampData.PlacedAt;
        }


        public override StampIdKey GetId()
        {
            // The key holds only the anomaly routine id and no repeat order, so it equals any
            // other key built for the same anomaly routine.
            return new StampIdKey(AnomalyRoutineId);
        }

        /// <exception cref="GarvivikDataNotFoundException">ラベルが見当たらない.</exception>
        [NotNull]
        public CalendarLabel GetLabel()
        {
            return _anomalySchedule.GetLabel();
        }


        public override void Delete(RoutineApplicableScope scope)
        {
            _anomalySchedule.Delete(scope);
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
            // This check runs first, so an independent anomaly offers no choice even when the
            // target equals OriginDate.
            if (_anomalySchedule.IsIndependent)
            {
                return RoutineApplicableScopeOptions.NoSelection;
            }

            if (OriginDate == targetDate)
            {
                return RoutineApplicableScopeOptions.Any;
            }

            // Example: if the repeat ends on the 10th, a move to the 12th offers no choice, while
            // a move from the 5th to the 8th falls through to Only or After.
            if (_anomalySchedule.Routine.RepeatEndsOn is { } repeatEndsOn && (targetDate > repeatEndsOn))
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
            // Same rules as GetMoveOptions, but here the caller's scope is replaced with Only
            // instead of the move being refused, and the independence check comes second.
            if (_anomalySchedule.Routine.RepeatEndsOn is { } repeatEndsOn && (targetDate > repeatEndsOn))
            {
                // 繰り返し終了日を超えて移動させるのは禁止
                // 将来的にルーティン編集メニューに移行するまではスタンプ編集で特例的にルーティン編集ができてしまう状況は改善しない
                scope = RoutineApplicableScope.Only;
            }
            else if (_anomalySchedule.IsIndependent)
            {
                // 単独異常の場合は「異常だけ移動させる」限定
                scope = RoutineApplicableScope.Only;
            }

            // The stamp keeps its original PlacedAt; only its date and position change.
            var editedStamp = new EditedStamp(StampId, position, PlacedAt, true);
            var editedSchedule = EditedSchedule.FromStampMoving(_anomalySchedule, targetDate, editedStamp);

            var result = _anomalySchedule.Update(scope, editedSchedule);

            if (result.IsSucceeded && !string.IsNullOrEmpty(result.Message))
            {
                Logger.Info(result.Message);
            }
        }
    }
}
