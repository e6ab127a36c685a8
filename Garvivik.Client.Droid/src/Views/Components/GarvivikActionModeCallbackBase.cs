/*
 * Dispatches clicks on action mode menu items to handlers registered by item id, while subclasses
 * supply the create, prepare and destroy steps. Each handler runs through the attached activity's
 * InvokeViewAction or InvokeViewActionAsync. OnAttach must come before clicks for handlers to run,
 * and after OnDetach a registered click is still reported as handled but does nothing.
 */
using Android.Views;
using AndroidX.AppCompat.View;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Infrastructures;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ActionMode = AndroidX.AppCompat.View.ActionMode;

namespace Garvivik.Client.Droid.Views.Components
{
    public abstract class GarvivikActionModeCallbackBase : Java.Lang.Object, ActionMode.ICallback
    {
        /// <summary>
        /// Keyed by menu item id, so registering the same id again replaces the earlier handler.
        /// </summary>
        private readonly Dictionary<int, Action<ActionMode, IMenuItem>> _menuActionsByItemId = new Dictionary<int, Action<ActionMode, IMenuItem>>();
        private GarvivikActivityBase? _activity;

        public GarvivikActivityBase.IStatusBarSettings? StatusBarSettings => GarvivikActivityBase.KnownStatusBarSettings.Light;

        public abstract bool OnCreateActionMode(ActionMode mode, IMenu menu);
        public abstract bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        public abstract void OnDestroyActionMode(ActionMode mode);

        /// <summary>
        /// The wrapper uses a null-conditional call, so with no attached activity the click is
        /// swallowed without running the action.
        /// </summary>
        protected void RegisterMenuAction([IdRes] int itemId, Action<ActionMode, IMenuItem> action)
            => _menuActionsByItemId[itemId] = (mode, _) => _activity?.InvokeViewAction(() => action(mode, _));

        /// <summary>
        /// The task from InvokeViewActionAsync goes to Forget, so the click returns without waiting
        /// for the action to finish.
        /// </summary>
        protected void RegisterMenuAction([IdRes] int itemId, Func<ActionMode, IMenuItem, Task> action)
            => _menuActionsByItemId[itemId] = (mode, _) => _activity?.InvokeViewActionAsync(() => action(mode, _)).Forget();

        protected void RemoveMenuAction([IdRes] int itemId)
            => _menuActionsByItemId.Remove(itemId);

        public void OnAttach(GarvivikActivityBase activity) => _activity = activity;

        public void OnDetach() => _activity = null;

        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            // Unregistered ids return false, so the click is reported as unhandled.
            if (!_menuActionsByItemId.TryGetValue(item.ItemId, out var action)) return false;

            action(mode, item);
            return true;
        }
    }
}
