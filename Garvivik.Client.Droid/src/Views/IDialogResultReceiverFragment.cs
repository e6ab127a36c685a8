/*
 * A dialog result receiver that is itself a fragment, exposing the fragment, its child fragment
 * manager and a running flag.
 */
using AndroidX.Fragment.App;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views
{
    public interface IDialogResultReceiverFragment : IDialogResultReceiver
    {
        IReadOnlyReactiveProperty<bool> IsRunning { get; }
        Fragment Self { get; }
        FragmentManager ChildFragmentManager { get; }
    }
}
