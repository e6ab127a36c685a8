/*
 * Hosts each pager page as a fragment from the subclass's GetItem and keeps no page state, so a
 * destroyed page is rebuilt from scratch. _visibleFragments ties positions to live fragments.
 * InstantiateItem fills it, DestroyItem empties it, and NotifyDataSetChanged rekeys it to the
 * positions that GetItemPosition reports. Removals, and any adds made while a removal is pending,
 * share one transaction that FinishUpdate commits. SaveState records only fragment references, and
 * RestoreState puts the instances the manager restored back under their old positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Garvivik.Shared.Collections.Generic;

namespace Garvivik.Client.Droid.Views.Components
{
    public abstract class FragmentStatelessPagerAdapter : PagerAdapterBase
    {
        private readonly FragmentManager _fragmentManager;
        /// <summary>
        /// Live fragments keyed by the position the pager last knew them at; InstantiateItem,
        /// DestroyItem and NotifyDataSetChanged keep it in step with the pager.
        /// </summary>
        private readonly Dictionary<int, Fragment> _visibleFragments = new();
        /// <summary>
        /// Transaction shared by DestroyItem and InstantiateItem until FinishUpdate commits it;
        /// null when nothing is pending.
        /// </summary>
        private FragmentTransaction _currentTransaction;

        protected FragmentStatelessPagerAdapter(FragmentManager fragmentManager)
        {
            _fragmentManager = fragmentManager;
        }

        protected abstract Fragment GetItem(int position);

        public override void NotifyDataSetChanged()
        {
            // Positions are computed before clearing, since GetItemPosition is asked about each
            // fragment while it is still tracked under its old key. The map is remapped before the
            // pager is notified, because the pager re-creates pages during that call and those
            // must be tracked under their new keys.
            var newItemPositions = _visibleFragments
                .Select(x => (oldPosition: x.Key, newPosition: GetItemPosition(x.Value), x.Value))
                .ToArray();

            _visibleFragments.Clear();
            foreach (var (oldPosition, newPosition, fragment) in newItemPositions)
            {
                if (newPosition == PositionNone)
                {
                    continue;
                }
                var position = newPosition == PositionUnchanged ? oldPosition : newPosition;
                _visibleFragments[position] = fragment;
            }

            base.NotifyDataSetChanged();
        }

        public sealed override int GetItemPosition(Java.Lang.Object @object)
        {
            return GetItemPosition((Fragment)@object);
        }

        /// <summary>
        /// The default PositionNone makes the pager treat every page as removed on each data
        /// change; override it to keep pages whose item still exists.
        /// </summary>
        protected virtual int GetItemPosition(Fragment fragment)
        {
            return PositionNone;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            return _visibleFragments.GetOrAdd(position, _ =>
            {
                var fragment = GetItem(position);
                // Pages start with their menu hidden; SetPrimaryItemCore shows the primary page's
                // menu.
                fragment.SetMenuVisibility(false);

                // With no removal pending, the add is committed and executed at once; otherwise it
                // joins the pending transaction and waits for FinishUpdate.
                if (_currentTransaction == null)
                {
                    _fragmentManager
                        .BeginTransaction()
                        .Add(container.Id, fragment)
                        .CommitAllowingStateLoss();
                    _fragmentManager.ExecutePendingTransactions();
                }
                else
                {
                    GetOrBeginFragmentTransaction()
                        .Add(container.Id, fragment);
                }

                return fragment;
            });
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment) @object;
            // No state is saved; the page comes back fresh from GetItem. The pager names the
            // position it knew, so only this fragment's entry goes, not one remapped there.
            if (_visibleFragments.TryGetValue(position, out var tracked) && tracked == fragment)
                _visibleFragments.Remove(position);
            // The removal is deferred into the shared transaction until FinishUpdate.
            GetOrBeginFragmentTransaction()
                .Remove(fragment);
        }

        protected override void SetPrimaryItemCore(ViewGroup container, int position, Java.Lang.Object oldItem, Java.Lang.Object newItem)
        {
            (oldItem as Fragment)?.SetMenuVisibility(false);
            (newItem as Fragment)?.SetMenuVisibility(true);
        }

        private FragmentTransaction GetOrBeginFragmentTransaction()
        {
            return _currentTransaction ??= _fragmentManager.BeginTransaction();
        }

        public override void StartUpdate(ViewGroup container)
        {
        }

        /// <summary>
        /// Commits all removals and adds gathered since the last call together, and
        /// ExecutePendingTransactions applies them before returning.
        /// </summary>
        public override void FinishUpdate(ViewGroup container)
        {
            if (_currentTransaction == null)
            {
                return;
            }

            _currentTransaction.CommitAllowingStateLoss();
            _currentTransaction = null;
            _fragmentManager.ExecutePendingTransactions();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // Matches only after the fragment has created its root view.
            return view == ((Fragment) @object).View;
        }

        public override IParcelable SaveState()
        {
            var bundle = new Bundle();

            var bundleArray = new SparseArray();
            foreach (var (position, fragment) in _visibleFragments)
            {
                var fragmentBundle = new Bundle();
                // Only a reference the manager can resolve later is stored, not the page's
                // contents.
                _fragmentManager.PutFragment(fragmentBundle, "f", fragment);
                bundleArray.Put(position, fragmentBundle);
            }
            bundle.PutSparseParcelableArray("fragments", bundleArray);

            return bundle;
        }

        public override void RestoreState(IParcelable state, Java.Lang.ClassLoader loader)
        {
            if (state == null)
            {
                return;
            }

            var bundle = (Bundle) state;
            // The class loader is set before reading so the nested bundles can be unmarshalled.
            bundle.SetClassLoader(loader);

            var fragmentsBundleArray = bundle.GetSparseParcelableArray("fragments");
            if (fragmentsBundleArray != null)
            {
                for (var i = 0; i < fragmentsBundleArray.Size(); i++)
                {
                    var key = fragmentsBundleArray.KeyAt(i);
                    var fragmentBundle = fragmentsBundleArray.Get(key) as Bundle;
                    // A null result leaves the position untracked, so GetItem rebuilds it.
                    var fragment = _fragmentManager.GetFragment(fragmentBundle, "f");
                    if (fragment != null)
                    {
                        // Restored fragments start hidden, as in InstantiateItem.
                        fragment.SetMenuVisibility(false);
                        _visibleFragments[key] = fragment;
                    }
                }
            }
        }
    }
}
