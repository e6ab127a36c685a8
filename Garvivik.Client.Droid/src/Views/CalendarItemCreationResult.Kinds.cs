using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    public partial class CalendarItemCreationResult
    {
        /// <summary>
        /// The outcome carried by a creation result. It is serialized through its interface, so each
        /// case is a MessagePack union member; the keys are part of the wire form.
        /// </summary>
        [Union(0, typeof(Canceled))]
        [Union(1, typeof(Saved))]
        [Union(2, typeof(StampPlacementCalled))]
        public interface IResult
        {
        }
    }
}
