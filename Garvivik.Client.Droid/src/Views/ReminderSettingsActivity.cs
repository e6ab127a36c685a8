/*
 * Shows a portrait list screen of reminder settings backed by ReminderSettingsViewModel: a daily
 * reminder entry that opens a single-choice dialog, a hint, and switches for announcements and
 * promotions. The constructor logs an analytics event on first creation and registers a handler
 * that passes the dialog's chosen value to the view model. The list stays empty until the view
 * model reports Prepared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.App;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Views
{
    [JetBrains.Annotations.UsedImplicitly]
    [Activity(Label = "@string/view_reminder_settings", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ReminderSettingsActivity : ListViewActivityBase<ReminderSettingsActivity.Args, ReminderSettingsViewModel>
    {
        protected override bool RequireApplicationStarted => false;

        protected override ToolbarType ToolbarType => ToolbarType.Back;

        public ReminderSettingsActivity()
        {
            // The IsFirstCall filter keeps later re-creations of the activity from logging the
            // event again; the subscription is released through LifetimeCleanable.
            OnCreateAsObservable
                .Where(x => x.IsFirstCall)
                .SubscribeWeakWithLogging(_ => GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new SettingsReminder()))
                .AddTo(LifetimeCleanable);

            this.RegisterOnViewResult<DailyReminderSelectionDialog.Result>(async result =>
            {
                // A cancelled dialog leaves the current daily reminder unchanged.
                if (result.IsCanceled)
                    return;

                // Parameter is the margin array the dialog was built with, so SelectedIndex maps
                // straight back to a value, which may be null because the array holds
                // MarginMinutes?.
                await ViewModel.UpdateDailyReminder(result.Parameter[result.SelectedIndex]);
            });
        }

        protected override ReminderSettingsViewModel CreateViewModel(Garvivik.Client.Droid.Infrastructures.IViewStateLifecycle lifecycle)
        {
            return new ReminderSettingsViewModel(lifecycle);
        }

        protected override void InitializeViewModel(ReminderSettingsViewModel viewModel, Args args)
        {
            // The task is not awaited, so the screen builds before data exists; GetItemsCore
            // guards this with Prepared.
            viewModel.InitializeAsync().Forget();
        }

        protected override IEnumerable<IListViewItem> GetItemsCore()
        {
            if (!ViewModel.Prepared.Value)
                yield break;

            yield return new ListViewItem.Navigation(
                GetString(Resource.String.view_reminder_settings_daily),
                description: ViewModel.DailyReminderString,
                onClick: () => DailyReminderSelectionDialog.Create(this, ViewModel).ShowAsync(this));

            yield return new ListViewItem.Hint(GetString(Resource.String.view_reminder_settings_daily_hint));

            yield return new ListViewItem.Switch(
                GetString(Resource.String.view_reminder_settings_announcement),
                isChecked: ViewModel.AnnouncementEnabled,
                onToggle: ViewModel.UpdateAnnouncementEnabled) { HasDivider = true };

            yield return new ListViewItem.Switch(
                GetString(Resource.String.view_reminder_settings_promotion),
                isChecked: ViewModel.PromotionEnabled,
                onToggle: ViewModel.UpdatePromotionEnabled);
        }

        public class Args : ActivityArgs<ReminderSettingsActivity> { }

        public class DailyReminderSelectionDialog : SingleChoiceItemsDialog<MarginMinutes?[]>
        {
            public class Result : AnonymousResult { }

            public static DailyReminderSelectionDialog Create(Context context, ReminderSettingsViewModel viewModel)
            {
                // Each entry pairs a margin (Item1) with its display label (Item2).
                var values = viewModel.GetSelectableDailyReminderMarginMinutes().ToArray();
                // The comparer matches only on Item1, so the current DailyReminder value picks the
                // preselected row.
                var selectedIndex = values.IndexOf(viewModel.DailyReminder.Value, (x, y) => x.Item1 == y);

                // Margins go in as the parameter and labels as the items, both in the same order,
                // so an index picked from the labels resolves to its margin.
                return Create<DailyReminderSelectionDialog, Result>(
                    values.Select(x => x.Item1).ToArray(),
                    context.GetString(Resource.String.view_reminder_settings_daily), cancelable: true,
                    items: values.Select(x => x.Item2).ToArray(), selectedIndex: selectedIndex);
            }
        }
    }
}
