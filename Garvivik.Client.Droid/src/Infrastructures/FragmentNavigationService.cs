/*
 * Swaps fragments in one container view through a FragmentManager. SetFragment replaces the
 * content without history. PushFragment replaces it with optional custom animations and records a
 * back-stack entry, and PopFragment undoes the latest push, returning false when the back stack is
 * empty.
 */
using System;
using AndroidX.Fragment.App;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Infrastructures
{
    public class FragmentNavigationService
    {
        private readonly int _containerId;
        private readonly FragmentManager _fragmentManager;
        public Fragment Current => _fragmentManager.FindFragmentById(_containerId);

        public FragmentNavigationService(
            int containerId,
            FragmentManager fragmentManager)
        {
            _containerId = containerId;
            _fragmentManager = fragmentManager;
        }

        public void SetFragment(Fragment fragment)
        {
            var t = _fragmentManager.BeginTransaction();
            t.Replace(_containerId, fragment);
            // CommitAllowingStateLoss lets the replacement go through even after the activity
            // state was saved, but the change can be lost if that state is restored.
            t.CommitAllowingStateLoss();
        }

        public void PushFragment(Fragment fragment, bool animate = true)
        {
            var t = _fragmentManager.BeginTransaction();
            if (animate)
            {
                t.SetCustomAnimations(Resource.Animation.screen_enter, Resource.Animation.screen_exit, Resource.Animation.screen_pop_enter, Resource.Animation.screen_pop_exit);
            }
            t.Replace(_containerId, fragment);
            t.AddToBackStack(null);
            // Commit only schedules the transaction, so Current can still return the previous
            // fragment until it executes.
            t.Commit();
        }

        public bool PopFragment(bool animate = true)
        {
            if (_fragmentManager.BackStackEntryCount == 0)
            {
                return false;
            }
            if (animate)
            {
                _fragmentManager.PopBackStack();
            }
            else
            {
                // Animations are switched off only around PopBackStackImmediate, which pops
                // synchronously, and are re-enabled right after.
                MainTabContentFragment.DisableAnimations();
                _fragmentManager.PopBackStackImmediate();
                MainTabContentFragment.EnableAnimations();
            }
            return true;
        }
    }
}
