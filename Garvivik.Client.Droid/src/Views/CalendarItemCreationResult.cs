/*
 * Packs the outcome of a calendar item creation screen into one MessagePack-serializable result,
 * whose Value holds exactly one IResult case. The static factories build each case: Canceled (no
 * data), Saved (an optional date of interest and a message) and StampPlacementCalled (a stamp
 * placement creation state). Only Cancel sets Result to Canceled. Save and StampPlacement leave
 * Result at whatever ViewResult starts with.
 */
namespace Garvivik.Client.Droid.Views
{
    using JetBrains.Annotations;
    using MessagePack;
    using static CalendarItemCreationResult;

    [MessagePackObject]
    public partial class CalendarItemCreationResult : Infrastructures.ViewResult
    {
        /// <summary>
        /// Every factory passes a freshly built, non-null case object here.
        /// </summary>
        [Key(0)]
        [NotNull]
        public IResult Value { get; set; }

        /// <summary>
        /// The serializer needs this public parameterless constructor. Marking it Obsolete with
        /// error set to true turns any direct call in source into a compile error.
        /// </summary>
        [UsedImplicitly]
        [System.Obsolete("シリアライザー専用です。", true)]
        public CalendarItemCreationResult()
        {
        }

        private CalendarItemCreationResult(IResult value)
        {
            Value = value;
        }

        public static CalendarItemCreationResult Cancel()
        {
            return new CalendarItemCreationResult(new Canceled {})
            {
                Result = Android.App.Result.Canceled
            };
        }

        public static CalendarItemCreationResult Save(Shared.UserDate? dateOfInterest, string message)
        {
            return new CalendarItemCreationResult(
                new Saved()
                {
                    DateOfInterest = dateOfInterest,
                    Message = message,
                });
        }

        public static CalendarItemCreationResult StampPlacement(Client.Droid.ViewModels.StampPlacementViewModel.CreationState creationState)
        {
            return new CalendarItemCreationResult(new StampPlacementCalled
            {
                CreationState = creationState,
            });
        }

        /// <summary>
        /// Canceled has no members; its type alone signals cancellation.
        /// </summary>
        [MessagePackObject]
        public class Canceled : IResult {}

        [MessagePackObject]
        public class Saved : IResult
        {
            [Key(0)]
            public Shared.UserDate? DateOfInterest { get; set; }

            [Key(1)]
            public string Message { get; set; }
        }

        [MessagePackObject]
        public class StampPlacementCalled : IResult
        {
            [Key(0)]
            public ViewModels.StampPlacementViewModel.CreationState CreationState { get; set; }
        }
    }
}
