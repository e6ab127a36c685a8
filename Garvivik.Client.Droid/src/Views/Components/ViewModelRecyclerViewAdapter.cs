/*
 * Base adapter bound to a view model: whenever the view model's Prepared flag turns true, it
 * reloads through an injected reload operation or through NotifyDataSetChanged. The subscription
 * is weak and joins the adapter's lifetime cleanables. The empty-state observers read Prepared
 * through the explicit interface property.
 */
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Newtonsoft.Json;

namespace Garvivik.Client.Droid.Views.Components
{
    public abstract class ViewModelRecyclerViewAdapter<T> : CleanableRecyclerViewAdapter, IViewModelRecyclerViewAdapter where T : IViewModel
    {
        protected T ViewModel { get; }
        virtual protected bool ReloadOnPrepared => true;
        IViewModel IViewModelRecyclerViewAdapter.ViewModel => ViewModel;

        protected ViewModelRecyclerViewAdapter([NotNull] ILifecycleOwner owner, T viewModel)
            : base(owner)
        {
            ViewModel = viewModel;

            viewModel.Prepared
                .Where(x => x == true)
                .Where(_ => ReloadOnPrepared)
                .SubscribeWeakWithLogging(_ => Reload())
                .AddTo(LifetimeCleanable);
        }

        private IViewModelRecyclerViewAdapterReloadOperation? _reloadOperation;

        /// <summary>
        /// After this, a reload on Prepared goes through the given operation instead of
        /// NotifyDataSetChanged.
        /// </summary>
        public void InjectReloadOperation(IViewModelRecyclerViewAdapterReloadOperation reloadOperation)
            => _reloadOperation = reloadOperation;

        private void Reload()
        {
            // The null check happens at call time, so an operation injected after construction
            // still applies to later reloads.
            if (_reloadOperation != null) _reloadOperation.Reload(this);
            else NotifyDataSetChanged();
        }
    }
}
