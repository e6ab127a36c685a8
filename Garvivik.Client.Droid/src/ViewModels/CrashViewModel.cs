/*
 * Backs a crash screen that has no state: its saved data is Unit and preparing does no work, so
 * InitializeAsync only runs the base preparation.
 */
using System.Reactive;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.ViewModels
{
    public class CrashViewModel : MessagePackViewModelBase<Unit>
    {
        public CrashViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        public Task InitializeAsync()
        {
            return PrepareAsync(Unit.Default);
        }

        protected override Unit GetSerializableData()
        {
            return Unit.Default;
        }

        protected override Task PrepareCoreAsync(Unit data)
        {
            return Task.CompletedTask;
        }
    }
}
