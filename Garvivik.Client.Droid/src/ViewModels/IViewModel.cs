/*
 * Base view model contract: a reactive Prepared flag, a check for saved state in a bundle, async
 * reload, and disposal.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface IViewModel : IDisposable
    {
        IReadOnlyReactiveProperty<bool> Prepared { get; }

        bool ContainsRestoreState(Bundle bundle);

        Task ReloadAsync();
    }
}
