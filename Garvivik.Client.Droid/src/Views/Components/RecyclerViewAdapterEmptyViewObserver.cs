/*
 * Keeps an empty-state view and a RecyclerView mutually exclusive, switching between them when the
 * observed adapter reports a reset, insertion or removal. Construction and resets apply the state
 * instantly, while insertions and removals fade both views over 500 ms. Adapters implementing
 * IViewModelRecyclerViewAdapter count as empty only after their view model's Prepared flag is
 * true, so the empty view stays hidden while data is still loading.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Views.Helpers;
using AndroidX.Core.View;
using Android.Views.Animations;
using System;

namespace Garvivik.Client.Droid.Views.Components
{
    public class RecyclerViewAdapterEmptyViewObserver : RecyclerView.AdapterDataObserver
    {
        private readonly RecyclerView _recyclerView;
        private readonly View _emptyView;

        public RecyclerViewAdapterEmptyViewObserver(RecyclerView recyclerView, View emptyView)
        {
            _recyclerView = recyclerView;
            _emptyView = emptyView;

            // The initial state is applied without animation, so the views are right before any
            // notification arrives. Item changes and moves are not overridden and leave the state
            // as it is.
            UpdateEmptyViewState(false);
        }

        public override void OnChanged()
        {
            UpdateEmptyViewState(false);
        }

        public override void OnItemRangeInserted(int positionStart, int itemCount)
        {
            UpdateEmptyViewState(true);
        }

        public override void OnItemRangeRemoved(int positionStart, int itemCount)
        {
            UpdateEmptyViewState(true);
        }

        protected void UpdateEmptyViewState(bool animate)
        {
            var adapter = _recyclerView.GetAdapter();

            // A view-model adapter with zero items whose Prepared is false reports not empty, so
            // the list stays shown instead of flashing the empty view.
            bool IsEmpty()
            {
                if (adapter.ItemCount > 0)
                {
                    return false;
                }

                if (adapter is not IViewModelRecyclerViewAdapter viewModelRecyclerViewAdapter)
                {
                    return true;
                }

                return viewModelRecyclerViewAdapter.ViewModel.Prepared.Value;
            }

            var isEmpty = IsEmpty();
            var emptyShowState = isEmpty.ToViewState();
            var emptyHideState = (!isEmpty).ToViewState();

            if (animate)
            {
                ChangeVisibilityIfNeeded(_emptyView, emptyShowState); // 空のView
                ChangeVisibilityIfNeeded(_recyclerView, emptyHideState); // 通常動作

                return;
            }

            _emptyView.Visibility = emptyShowState; // 空のView
            _recyclerView.Visibility = emptyHideState; // 通常動作

            // Alpha is reset as well, because an earlier fade may have left a view at 0.
            _emptyView.Alpha = emptyShowState == ViewStates.Visible ? 1f : 0f;
            _recyclerView.Alpha = emptyHideState == ViewStates.Visible ? 1f : 0f;
        }


         internal static void ChangeVisibilityIfNeeded(View targetView, ViewStates targetVisibility)
        {
            // Cancelling first stops a fade still running from an earlier change, so two
            // animations never drive the same view.
            ViewCompat.Animate(targetView).Cancel();

            var currentVisibility = targetView.Visibility;
            var toAlpha = targetVisibility == ViewStates.Visible ? 1f : 0f;

            // Nothing to do when the view already matches the target: hidden and meant to stay
            // hidden, or visible and already at the final alpha.
            if (currentVisibility == targetVisibility
                && (currentVisibility != ViewStates.Visible || targetView.Alpha == toAlpha))
            {
                return;
            }

            // When a visible view is hidden, the fade starts at alpha 1 and the view stays Visible
            // while it fades to 0. It takes the target visibility only when the listener runs at
            // the end.
            var fromAlpha = currentVisibility == ViewStates.Visible ? 1f : 0f;

            targetView.Alpha = fromAlpha;
            targetView.Visibility = ViewStates.Visible;

            ViewCompat.Animate(targetView)
                .SetDuration(500)
                .Alpha(toAlpha)
                .SetInterpolator(new AccelerateDecelerateInterpolator())
                .SetListener(new EndVisibilityListener(targetVisibility))
                .Start();
        }

        class EndVisibilityListener : Java.Lang.Object, IViewPropertyAnimatorListener
        {
            private readonly ViewStates _endVisibility;

            public EndVisibilityListener(ViewStates endVisibility)
            {
                _endVisibility = endVisibility;
            }

            public void OnAnimationCancel(View view)
            {
            }

            /// <summary>
            /// Only a completed fade applies the final visibility; a cancelled one leaves that to
            /// the next call.
            /// </summary>
            public void OnAnimationEnd(View view)
            {
                view.Visibility = _endVisibility;
            }

            public void OnAnimationStart(View view)
            {
            }
        }
    }
}
