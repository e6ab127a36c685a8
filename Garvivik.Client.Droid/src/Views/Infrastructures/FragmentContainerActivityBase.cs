/*
 * Base class for activities that only host one fragment. The view model is fixed to the shared
 * empty instance and its setup steps are sealed no-ops. Once the view exists, the fragment is
 * placed into the container view, and subclasses supply it through CreateFragment.
 */
using System;
using Android.OS;
using AndroidX.Fragment.App;
using Garvivik.Client.Droid.ViewModels;
using Object = Java.Lang.Object;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// 任意のFragmentを挿入するだけのActivityの基底クラスです
    public abstract class FragmentContainerActivityBase<TActivityArgs, TFragment> : ViewModelActivityBase<TActivityArgs, EmptyViewModel> where TActivityArgs : ActivityArgs where TFragment : GarvivikFragmentBase
    {
        protected override int LayoutResource => 2131492955;

        protected TFragment Fragment { get; private set; }

        private string FragmentTag { get; }

        protected FragmentContainerActivityBase()
        {
            // Combines the activity and fragment type names, for example
            // "HomeActivity_HomeFragment" for a HomeActivity hosting a HomeFragment. Each host and
            // fragment pair therefore finds only its own fragment.
            FragmentTag = $"{GetType().Name}_{typeof(TFragment).Name}";
        }

        protected sealed override EmptyViewModel CreateViewModel(Garvivik.Client.Droid.Infrastructures.IViewStateLifecycle lifecycle)
        {
            return EmptyViewModel.Instance;
        }

        protected sealed override void InitializeViewModel(EmptyViewModel viewModel, TActivityArgs args)
        {
            // do nothing
        }

        protected override void OnViewCreated()
        {
            PlaceFragment();
        }

        protected override void SetupView(EmptyViewModel viewModel)
        {
            // do nothing
        }

        private void PlaceFragment()
        {
            if(Fragment == null || !Fragment.IsAdded)
            {
                if(Fragment == null)
                {
                    // After the activity is recreated, the fragment manager may already hold the
                    // fragment under this tag. Reusing it avoids a second copy, and CreateFragment
                    // runs only when none is found.
                    Fragment = SupportFragmentManager.FindFragmentByTag(FragmentTag) as TFragment ?? CreateFragment();
                }

                SupportFragmentManager.BeginTransaction()
                                      .Replace(2131296662, Fragment, FragmentTag)
                                      .Commit();
            }
        }

        protected abstract TFragment CreateFragment();
    }
}
