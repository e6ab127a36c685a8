/*
 * Hosts each pager page as a fragment built by the subclass's GetItem, and keeps the saved state
 * of destroyed pages by position so they can come back as they were. _visibleFragments ties
 * positions to live fragments, and _savedStates ties positions to the state captured when a page
 * was destroyed. DestroyItem produces a stored state and InstantiateItem consumes it. Removals
 * gather in one transaction that FinishUpdate commits, and adds join that transaction only while
 * it is open. NotifyDataSetChanged rekeys live fragments to their new positions and drops every
 * stored state, and SaveState and RestoreState carry both maps across recreation.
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
    public abstract class FragmentReducedStatePagerAdapter : PagerAdapterBase
    {
        private readonly FragmentManager _fragmentManager;
        /// <summary>
        /// Positions whose fragment was destroyed, mapped to the state saved at that moment; an
        /// entry is used once, by the next InstantiateItem for that position.
        /// </summary>
        private readonly Dictionary<int, Fragment.SavedState> _savedStates = new();
        private readonly Dictionary<int, Fragment> _visibleFragments = new();
        /// <summary>
        /// Transaction shared by DestroyItem and InstantiateItem until FinishUpdate commits it;
        /// null when nothing is pending.
        /// </summary>
        private FragmentTransaction _currentTransaction;

        protected FragmentReducedStatePagerAdapter(FragmentManager fragmentManager)
        {
            _fragmentManager = fragmentManager;
        }

        protected abstract Fragment GetItem(int position);

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();

            // ToArray takes all positions before the map is cleared. Example: tracked {0: A, 1: B,
            // 2: C}, where A reports PositionUnchanged, B reports 2 and C reports PositionNone,
            // gives {0: A, 2: B}.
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

            // Stored states are keyed by old positions, which may no longer match the same items
            // after a data change.
            _savedStates.Clear();
        }

        public sealed override int GetItemPosition(Java.Lang.Object @object)
        {
            return GetItemPosition((Fragment)@object);
        }

        /// <summary>
        /// The default PositionNone tells the pager every page is gone on each data change;
        /// override it to keep fragments whose item still exists.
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
                // Remove reads and discards the stored state in one step, so it is applied only
                // once; it has to be set before the fragment is added.
                if (_savedStates.Remove(position, out var savedState))
                {
                    fragment.SetInitialSavedState(savedState);
                }
                // Pages start with their menu hidden; SetPrimaryItemCore shows the menu of the
                // primary page.
                fragment.SetMenuVisibility(false);

                // With no transaction pending, the add is committed and executed at once so it
                // takes effect before this returns; otherwise it joins the pending one and waits
                // for FinishUpdate.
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
            // State is captured while the fragment is still added, because the removal below only
            // runs when the transaction is committed.
            _savedStates[position] = _fragmentManager.SaveFragmentInstanceState(fragment);
            _visibleFragments.Remove(position);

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
        /// Commits every removal and every add gathered since the last call as one transaction, and
        /// ExecutePendingTransactions applies it before returning.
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
            // A page's view is the fragment's root view, so this matches only once the fragment
            // has created its view.
            return view == ((Fragment) @object).View;
        }

        public override IParcelable SaveState()
        {
            var bundle = new Bundle();

            var savedState = new SparseArray();
            foreach (var (key, value) in _savedStates)
            {
                savedState.Put(key, value);
            }
            bundle.PutSparseParcelableArray("states", savedState);

            var fragmentBundles = new SparseArray();
            foreach (var (position, fragment) in _visibleFragments)
            {
                var fragmentBundle = new Bundle();
                // PutFragment stores a reference that the manager can resolve after recreation,
                // not the fragment's contents.
                _fragmentManager.PutFragment(fragmentBundle, "f", fragment);
                fragmentBundles.Put(position, fragmentBundle);
            }
            bundle.PutSparseParcelableArray("fragments", fragmentBundles);

            return bundle;
        }

        public override void RestoreState(IParcelable state, Java.Lang.ClassLoader loader)
        {
            if (state == null)
            {
                return;
            }

            var bundle = (Bundle) state;
            // The class loader is set before reading so that the parcelled saved states and nested
            // bundles can be unmarshalled.
            bundle.SetClassLoader(loader);

            var savedStateArray = bundle.GetSparseParcelableArray("states");
            if (savedStateArray != null)
            {
                for (var i = 0; i < savedStateArray.Size(); i++)
                {
                    var key = savedStateArray.KeyAt(i);
                    // Entries that are not a Fragment.SavedState are skipped.
                    if (savedStateArray.Get(key) is Fragment.SavedState savedState)
                    {
                        _savedStates[key] = savedState;
                    }
                }
            }

            var fragmentBundlesArray = bundle.GetSparseParcelableArray("fragments");
            if (fragmentBundlesArray != null)
            {
                for (var i = 0; i < fragmentBundlesArray.Size(); i++)
                {
                    var key = fragmentBundlesArray.KeyAt(i);
                    var fragmentBundle = fragmentBundlesArray.Get(key) as Bundle;
                    // GetFragment returns the instance the manager restored. A null result leaves
                    // that position untracked, so GetItem rebuilds it.
                    var fragment = _fragmentManager.GetFragment(fragmentBundle, "f");
                    if (fragment != null)
                    {
                        fragment.SetMenuVisibility(false);
                        _visibleFragments[key] = fragment;
                    }
                }
            }
        }
    }
}
