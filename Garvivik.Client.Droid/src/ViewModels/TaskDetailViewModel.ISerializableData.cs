using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class TaskDetailViewModel
    {
        /// <summary>
        /// The saved screen state: one of the SerializableData kinds. The union keys are written into
        /// saved state; changing or reusing them breaks restoring data saved earlier.
        /// </summary>
        [Union(0, typeof(SerializableData.NormalTask))]
        [Union(1, typeof(SerializableData.RoutineTask))]
        [Union(2, typeof(SerializableData.AnomalyTask))]
        public interface ISerializableData
        {
        }
    }
}
