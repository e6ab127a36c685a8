/*
 * MessagePack-serialized result of task editing, carrying a cancel flag, an optional date of
 * interest and a message for the caller, with the base `Result` set to canceled or ok to match.
 */
using Android.App;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using MessagePack;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views
{
    [MessagePackObject]
    public class TaskEditResult : ViewResult
    {
        [Key(0)]
        public bool IsCanceled { get; set; }

        [Key(1)]
        public UserDate? DateOfInterest { get; set; }

        [Key(2)]
        public string Message { get; set; } = null!;

        /// <summary>
        /// The parameterless constructor lets the MessagePack deserializer build the object before
        /// filling its keys.
        /// </summary>
        [UsedImplicitly]
        public TaskEditResult()
        {
        }

        public TaskEditResult(bool isCanceled, UserDate? dateOfInterest, string message)
        {
            IsCanceled = isCanceled;
            DateOfInterest = dateOfInterest;
            Message = message;
            Result = isCanceled ? Result.Canceled : Result.Ok;
        }

        public static TaskEditResult Cancel()
        {
            // A canceled result carries a null message, which the calendar handlers treat as
            // nothing to show.
            return new TaskEditResult(true, null, null!);
        }

        public static TaskEditResult Save(UserDate? dateOfInterest, string message)
        {
            return new TaskEditResult(false, dateOfInterest, message);
        }
    }
}
