/*
 * Carries two flags that decide which actions a time keyboard offers, set through InitializeAsync
 * or a restored SerializableData and copied back out by GetSerializableData. The private setters
 * mean these paths are the only way the flags change.
 */
using MessagePack;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.ViewModels
{
    public class TimeKeyboardViewModel : MessagePackViewModelBase<TimeKeyboardViewModel.SerializableData>
    {
        /// <summary>
        /// Set only through PrepareCoreAsync, from either InitializeAsync or restored state.
        /// </summary>
        public bool CanComplete { get; private set; }

        public bool CanChooseUnconfigured { get; private set; }
        
        public TimeKeyboardViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        public Task InitializeAsync(bool canComplete, bool canChooseUnconfigured)
        {
            return PrepareAsync(new SerializableData { CanComplete = canComplete, CanChooseUnconfigured = canChooseUnconfigured });
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData { CanComplete = CanComplete, CanChooseUnconfigured = CanChooseUnconfigured };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            this.CanComplete = data.CanComplete;
            this.CanChooseUnconfigured = data.CanChooseUnconfigured;
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Key numbers fix field positions in the serialized form, so changing them breaks reading
        /// data saved earlier.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public bool CanComplete { get; set; }
            
            [Key(1)]
            public bool CanChooseUnconfigured { get; set; }
        }
    }

}
