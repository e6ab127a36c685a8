/*
 * Forwards values from each ViewPager2 tab fragment of type T to a callback, together with the
 * tab's position. RegisterFragmentObservable first subscribes to fragments already in the manager,
 * then listens for later attachments. The position is parsed from the fragment tag, which
 * ViewPager2's FragmentStateAdapter sets to "f" followed by the item id, so "f2" gives 2. Each
 * position keeps one subscription slot, so a fragment re-created at the same position replaces the
 * old subscription instead of adding a second one. Disposing the listener disposes all slots.
 */
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Java;
using Garvivik.Client.Droid.Reactive;

namespace Garvivik.Client.Droid.Views.Components
{
    public class ViewPager2TabFragmentOnAttachListener<T, U> : Java.Lang.Object, IFragmentOnAttachListener
        where T : Fragment
    {
        private readonly Func<T, IObservable<U>> _fragmnetObservable;
        private readonly Action<U, int> _subscribeAction;
        private readonly Dictionary<int, SerialDisposable> _fragmentDisposables = new Dictionary<int, SerialDisposable>();

        public ViewPager2TabFragmentOnAttachListener(Func<T, IObservable<U>> fragmnetObservable, Action<U, int> subscribeAction)
        {
            _fragmnetObservable = fragmnetObservable;
            _subscribeAction = subscribeAction;
        }

        /// <summary>
        /// Existing fragments are registered before the listener is added, so fragments attached
        /// earlier are covered too.
        /// </summary>
        public void RegisterFragmentObservable(FragmentManager fragmentManager)
        {
            foreach (var fragment in fragmentManager.Fragments)
            {
                Register(fragment);
            }

            fragmentManager.AddFragmentOnAttachListener(this);
        }

        public void OnAttachFragment(FragmentManager p0, Fragment p1)
        {
            Register(p1);
        }

        /// <summary>
        /// Fragments of other types, and fragments with no tag or a tag that is not a number once
        /// every "f" is removed, are skipped.
        /// </summary>
        private void Register(Fragment fragment)
        {
            if (fragment is T targetFragment)
            {
                var fragmentTag = fragment.Tag;
                if (fragmentTag == null) return;

                if (int.TryParse(fragmentTag.Replace("f", ""), out var position))
                {
                    // One SerialDisposable is created per position and reused on later
                    // attachments.
                    if (!_fragmentDisposables.ContainsKey(position))
                    {
                        _fragmentDisposables[position] = new SerialDisposable();
                    }
                    // Assigning to the slot disposes that position's previous subscription, so
                    // each position reports from only its latest fragment.
                    _fragmentDisposables[position].Disposable = _fragmnetObservable(targetFragment).SubscribeWeakWithLogging(x =>
                    {
                        _subscribeAction(x, position);
                    });
                }
            }
        }

        /// <summary>
        /// Ends every per-position subscription before the Java peer is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var kvp in _fragmentDisposables)
            {
                kvp.Value.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
