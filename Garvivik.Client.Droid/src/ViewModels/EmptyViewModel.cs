/*
 * Provides a do-nothing view model for screens that need an IViewModel but have no state. It is
 * shared as one instance, reports itself as prepared from the start, and never claims saved state.
 */
using System.Threading.Tasks;
using Android.OS;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels
{
    public class EmptyViewModel : IViewModel
    {
        public static EmptyViewModel Instance { get; } = new EmptyViewModel();

        public IReadOnlyReactiveProperty<bool> Prepared => _prepared;
        private readonly ReactiveProperty<bool> _prepared = new ReactiveProperty<bool>(true);
        
        private EmptyViewModel()
        {
        }

        public void Dispose()
        {
        }

        public bool ContainsRestoreState(Bundle bundle) => false;

        public Task ReloadAsync()
        {
            // Re-sends true even though the value is already true, so subscribers waiting on
            // Prepared react to a reload the same way they would for a real view model.
            _prepared.SetValueAndForceNotify(true);
            return Task.CompletedTask;
        }
    }
}
