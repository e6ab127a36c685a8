/*
 * Reorders one calendar label among the calendar labels of a calendar set by rewriting their
 * stored positions inside a single transaction. Move places the source directly before or after
 * the destination. It then renumbers all labels into a contiguous sequence starting at 0, writing
 * only rows whose position actually changed.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Logics.Procedures.Calendar
{
    /// <summary>
    /// カレンダー項目ソース一覧表示のビジネスロジック。
    /// </summary>
    public class CalendarItemSourceList
    {
        public void Move(
            ClientCalendarSetId calendarSetId,
            ClientCalendarLabelDefinitionId sourceId,
            ClientCalendarLabelDefinitionId destinationId,
            bool moveNextToDestination)
        {
            JstClientDateTime now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            // Moving a label onto itself changes nothing, so no transaction is opened.
            if (sourceId == destinationId)
                return;

            using (var repo = DbRepositories.CalendarWithTransaction())
            {
                // Keyed by label id; the indexers below throw if either id has no position row in
                // this set, and ToDictionary throws on a duplicate id.
                var positions = repo.GetCalendarSetItemPositions(calendarSetId, CalendarSetItemType.CalendarLabel)
                    .ToDictionary(x => x.ItemId.Cast(ClientObjectId.CalendarLabelDefinition), x => x);

                var srcPos = positions[sourceId];
                var dstPosData = positions[destinationId];
                positions.Remove(sourceId);
                positions.Remove(destinationId);

                // The remaining labels, ordered by position and split into those at or before the
                // destination's position (true) and those after it (false); an empty side yields
                // an empty sequence.
                var lookup = positions.GroupBy(x => x.Value.Position)
                    .OrderBy(x => x.Key)
                    .Select(x => (Key: x.Key, Value: x.Select(y => y.Key).ToArray()))
                    .ToLookup(x => (x.Key <= dstPosData.Position));

                int index = 0;
                foreach (var id in lookup[true].SelectMany(x => x.Value))
                {
                    UpdatePosition(positions[id], index++);
                }

                // Example: with A0 B1 C2 D3, moving D onto B gives A0 B1 D2 C3 when true and A0 D1
                // B2 C3 when false.
                if (moveNextToDestination)
                {
                    UpdatePosition(dstPosData, index++);
                    UpdatePosition(srcPos, index++);
                }
                else
                {
                    UpdatePosition(srcPos, index++);
                    UpdatePosition(dstPosData, index++);
                }

                foreach (var id in lookup[false].SelectMany(x => x.Value))
                {
                    UpdatePosition(positions[id], index++);
                }

                repo.CompleteTransaction();

                // Captures repo and now, so every write shares the transaction and the timestamp;
                // rows already at their new position are not written.
                void UpdatePosition(CalendarSetItemPositionData positionData, int newPosition)
                {
                    if (positionData.Position != newPosition)
                    {
                        positionData.Position = newPosition;
                        positionData.ClientUpdatedAt = now;
                        repo.Update(positionData);
                    }
                }
            };
        }
    }
}
