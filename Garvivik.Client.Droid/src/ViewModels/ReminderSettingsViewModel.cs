/*
 * A reminder settings screen that mirrors the daily reminder margin, its display string and the
 * announcement and promotion switches from user preferences into read-only reactive properties.
 * PrepareCoreAsync wires the subscriptions. The Update methods write changes on thread-pool tasks
 * and never touch the local properties, which change only when the preference streams emit.
 */
using System.Reactive;
using System.Threading.Tasks;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Logics.Procedures.Reminder;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Client.Droid.Infrastructures;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Droid.ViewModels
{
    public class ReminderSettingsViewModel : MessagePackViewModelBase<Unit>
    {
        private readonly ReminderSettings _model = new ReminderSettings();

        /// <summary>
        /// Holds the current batch of subscriptions. Assigning a new batch disposes the previous
        /// one, so calling PrepareCoreAsync again does not duplicate listeners.
        /// </summary>
        private readonly SerialDisposable _listeners;

        private readonly ReactiveProperty<MarginMinutes?> _dailyReminder = new ReactiveProperty<MarginMinutes?>();
        public IReadOnlyReactiveProperty<MarginMinutes?> DailyReminder => _dailyReminder;

        private readonly ReactiveProperty<string?> _dailyReminderString = new ReactiveProperty<string?>();
        public IReadOnlyReactiveProperty<string?> DailyReminderString => _dailyReminderString;

        private readonly ReactiveProperty<bool> _announcementEnabled = new ReactiveProperty<bool>();
        public IReadOnlyReactiveProperty<bool> AnnouncementEnabled => _announcementEnabled;

        private readonly ReactiveProperty<bool> _promotionEnabled = new ReactiveProperty<bool>();
        public IReadOnlyReactiveProperty<bool> PromotionEnabled => _promotionEnabled;

        public ReminderSettingsViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
            _listeners = new SerialDisposable().AddTo(Disposables);
        }

        protected override Unit GetSerializableData() => Unit.Default;

        public Task InitializeAsync()
            => PrepareAsync(Unit.Default);

        protected override Task PrepareCoreAsync(Unit a)
        {
            var context = GarvivikApplication.Current.UserContext;
            var clientPrefs = context.UserClientPreference;

            var disposable = new CompositeDisposable();

            // The margin preference is subscribed twice: once for the raw value and once, below,
            // for the text produced by ReminderHelper.ToHourlyMarginString.
            context.DailyReminderPreference.MarginMinutes
                .SubscribeWeakOnOriginalThread(x =>
                {
                    _dailyReminder.Value = x;
                })
                .AddTo(disposable);

            context.DailyReminderPreference.MarginMinutes
                .Select(ReminderHelper.ToHourlyMarginString)
                .SubscribeWeakOnOriginalThread(x =>
                {
                    _dailyReminderString.Value = x;
                })
                .AddTo(disposable);

            clientPrefs.AnnouncementEnabled
                .SubscribeWeakOnOriginalThread(x =>
                {
                    _announcementEnabled.Value = x;
                })
                .AddTo(disposable);

            clientPrefs.PromotionEnabled
                .SubscribeWeakOnOriginalThread(x =>
                {
                    _promotionEnabled.Value = x;
                })
                .AddTo(disposable);

            // All four subscriptions are swapped in as one unit and are disposed together on the
            // next preparation or on teardown.
            _listeners.Disposable = disposable;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Pairs each selectable margin with the same display string used for DailyReminderString.
        /// It is evaluated again on each enumeration.
        /// </summary>
        public IEnumerable<(MarginMinutes? marginMinutes, string displayString)> GetSelectableDailyReminderMarginMinutes()
            => ReminderHelper.SelectableDailyMarginMinutes
            .Select(x => (x, ReminderHelper.ToHourlyMarginString(x)));

        /// <summary>
        /// This call goes through a new DailyReminderSelection each time rather than through
        /// _model, which handles only the two switches below.
        /// </summary>
        public Task UpdateDailyReminder(MarginMinutes? marginMinutes)
            => Task.Run(() => new DailyReminderSelection().Update(marginMinutes));

        public Task UpdateAnnouncementEnabled(bool isEnabled)
            => Task.Run(() => _model.UpdateAnnouncementEnabled(isEnabled));

        public Task UpdatePromotionEnabled(bool isEnabled)
            => Task.Run(() => _model.UpdatePromotionEnabled(isEnabled));
    }
}
