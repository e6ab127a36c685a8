/*
 * Holds a stamp's id, position, original placement time, and whether it has been moved. None of
 * these can change after construction.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    internal class EditedStamp
    {
        public EditedStamp(StampId stampId, StampPosition position, JstClientDateTime originalPlacedAt, bool isPositionChanged)
        {
            StampId = stampId;
            Position = position;
            OriginalPlacedAt = originalPlacedAt;
            IsPositionChanged = isPositionChanged;
        }

        /// <summary>
        /// Copies an existing stamp as unmoved: IsPositionChanged is false and its PlacedAt becomes
        /// OriginalPlacedAt.
        /// </summary>
        public EditedStamp(Stamp stamp)
            : this(stamp.StampId, stamp.Position, stamp.PlacedAt, false)
        {
        }

        public StampId StampId { get; }

        public StampPosition Position { get; }

        public JstClientDateTime OriginalPlacedAt { get; }

        public bool IsPositionChanged { get; }
    }
}
