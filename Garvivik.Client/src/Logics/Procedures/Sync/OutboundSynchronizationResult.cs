/*
 * Collects what an outbound synchronization changed, then applies it to the app's in-memory state
 * once the sync is done. While the sync runs, callers set change flags, accumulate preference
 * bits, queue per-item calendar actions and register post-process callbacks. After
 * MarkAsSucceeded, UpdateStatesAsync reads all of this and, for the requested category mask,
 * refreshes the user context, the calendar and the post-process callbacks on
 * GarvivikApplication.Current in that order. Nothing is cleared afterwards, so a second call
 * applies the same changes again.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Logics.Domains.Calendar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class OutboundSynchronizationResult : IOutboundSynchronizationResult
    {
        /// <summary>
        /// Per-item calendar edits, each closure bound to one matching data item. They are replayed
        /// only when no full calendar reset is chosen.
        /// </summary>
        private readonly List<Action<CalendarUpdater>> _updateActions = new List<Action<CalendarUpdater>>();
        private readonly List<PostProcessAction> _postprocessActions = new List<PostProcessAction>();
        private bool _userPreferenceUpdated;
        private bool _calendarUpdated;
        private bool _stampUpdated;
        private bool _stampSetStatusUpdated;
        private bool _themeUpdated;
        private Preferences _preferences;

        public bool IsSucceeded { get; private set; }

        /// <summary>
        /// Only stored here; UpdateStatesAsync gates on IsSucceeded alone and never reads it.
        /// </summary>
        public Exception? Exception { get; private set; }

        internal void AddPostprocessAction(Action action, OutboundResultCategory category)
        {
            _postprocessActions.Add(new PostProcessAction(action, category));
        }

        internal void AddUpdateAction<T>(T[] data, Predicate<T> match, Action<CalendarUpdater, T> action)
        {
            // Once a preference or calendar change is flagged, the calendar is fully reset anyway,
            // so per-item actions are not queued. Actions queued before a flag is set stay in the
            // list but are ignored, because UpdateStatesAsync then takes the reset branch.
            if (!_userPreferenceUpdated && !_calendarUpdated)
            {
                // Filters by match and wraps each surviving item in its own closure. For example,
                // three items with two matches add two actions, each calling action with its own
                // item.
                var actions = data
                    .Where(x => match(x))
                    .Select(x => new Action<CalendarUpdater>(upd => action(upd, x)));
                _updateActions.AddRange(actions);
            }
        }

        public void MarkAsSucceeded()
        {
            IsSucceeded = true;
        }

        public void SetException(Exception ex)
        {
            Exception = ex;
        }

        public void MarkUserPreferenceUpdated()
        {
            _userPreferenceUpdated = true;
        }

        public void MarkCalendarUpdated()
        {
            _calendarUpdated = true;
        }

        public void MarkStampUpdated()
        {
            _stampUpdated = true;
        }

        public void MarkStampSetStatusUpdated()
        {
            _stampSetStatusUpdated = true;
        }

        public void MarkThemeUpdated()
        {
            _themeUpdated = true;
        }

        public void MarkUpdated(Preferences preferences)
        {
            // Bits accumulate across calls and are never removed. For example, User (0x01) then
            // UserClient (0x04) leaves 0x05, and both are refreshed later.
            _preferences |= preferences;
        }

        public async Task UpdateStatesAsync(OutboundResultCategory targetCategory)
        {
            // An unsuccessful sync applies nothing, not even post-process callbacks.
            if (!IsSucceeded)
                return;

            // Every later Profile call uses ?., so a null session only skips the timing, not the
            // work.
            using var profilerSession = Profiler.Instance.CreateSession("ApplyOutboundSynchronizationResult", detachFromCurrentThread: false);

            // The mask test needs every bit of UserContext to be present in targetCategory, not
            // just one of them.
            if ((targetCategory & OutboundResultCategory.UserContext) == OutboundResultCategory.UserContext
                && _userPreferenceUpdated)
            {
                using (profilerSession?.Profile("UserContext.Refresh", ProfilerCategory.Logics))
                {
                    GarvivikApplication.Current.UserContext.Refresh();
                }
            }

            // A preference or calendar change forces a full reset. Otherwise the queued per-item
            // actions are replayed inside one updater scope.
            if ((targetCategory & OutboundResultCategory.Calendar) == OutboundResultCategory.Calendar)
            {
                if (_calendarUpdated || _userPreferenceUpdated)
                {
                    using (profilerSession?.Profile("Calendar.ResetAllAsync", ProfilerCategory.Logics))
                    {
                        await GarvivikApplication.Current.Calendar.ResetAllAsync();
                    }
                }
                else
                {
                    using (profilerSession?.Profile("CalendarUpdate", ProfilerCategory.Logics))
                    using (var updater = GarvivikApplication.Current.Calendar.BeginUpdate())
                    {
                        foreach (var action in _updateActions)
                        {
                            action(updater);
                        }
                    }
                }
            }

            if ((targetCategory & OutboundResultCategory.UserContext) == OutboundResultCategory.UserContext)
            {
                using (profilerSession?.Profile("UserContextUpdate", ProfilerCategory.Logics))
                {
                    // The StampSetStatus branch also refreshes StampSets, so else-if keeps
                    // StampSets from refreshing twice when both flags are set.
                    if (_stampSetStatusUpdated)
                    {
                        GarvivikApplication.Current.UserContext.StampSetStatus.Refresh();
                        GarvivikApplication.Current.UserContext.StampSets.Refresh();
                    }
                    else if (_stampUpdated)
                    {
                        GarvivikApplication.Current.UserContext.StampSets.Refresh();
                    }

                    if (_themeUpdated)
                    {
                        GarvivikApplication.Current.UserContext.ThemeStatus.Refresh();
                    }

                    // Each preference bit is checked on its own, so any combination of refreshes
                    // can run.
                    if (_preferences.HasFlag(Preferences.User))
                    {
                        GarvivikApplication.Current.UserContext.UserPreference.Refresh();
                    }

                    if (_preferences.HasFlag(Preferences.UserApp))
                    {
                        GarvivikApplication.Current.UserContext.UserAppPreference.Refresh();
                    }

                    if (_preferences.HasFlag(Preferences.UserClient))
                    {
                        // This is the only refresh that takes an argument: the current client id
                        // from the same user context.
                        GarvivikApplication.Current.UserContext.UserClientPreference.Refresh(
                            GarvivikApplication.Current.UserContext.UserClientId);
                    }

                    if (_preferences.HasFlag(Preferences.DefaultReminder))
                    {
                        GarvivikApplication.Current.UserContext.DefaultReminders.Refresh();
                    }

                    if (_preferences.HasFlag(Preferences.DailyReminder))
                    {
                        GarvivikApplication.Current.UserContext.DailyReminderPreference.Refresh();
                    }

                    if (_preferences.HasFlag(Preferences.DefaultCalendarLabelDefinition))
                    {
                        GarvivikApplication.Current.UserContext.DefaultCalendarLabelDefinitionPreference.Refresh();
                    }
                }
            }

            // Callbacks run last, after the calendar and user context have been refreshed, and in
            // the order they were registered.
            using (profilerSession?.Profile("Postprocess", ProfilerCategory.Logics))
            {
                foreach (var a in _postprocessActions)
                {
                    // A callback runs only if the target holds all of its category bits. A
                    // callback registered for two categories is skipped when only one is targeted,
                    // and a zero category matches every target.
                    if ((targetCategory & a.Category) == a.Category)
                    {
                        a.Action();
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a post-process callback with the category mask that decides whether
        /// UpdateStatesAsync runs it.
        /// </summary>
        private readonly struct PostProcessAction
        {
            public Action Action { get; }

            public OutboundResultCategory Category { get; }

            public PostProcessAction(Action action, OutboundResultCategory category)
            {
                this.Action = action;
                this.Category = category;
            }
        }

        /// <summary>
        /// Each member is a distinct power of two, so MarkUpdated can OR them and HasFlag can test
        /// each one separately.
        /// </summary>
        [Flags]
        public enum Preferences
        {
            User = 0x01,
            UserApp = 0x02,
            UserClient = 0x04,
            DefaultReminder = 0x08,
            DailyReminder = 0x10,
            DefaultCalendarLabelDefinition = 0x20,
        }
    }
}
