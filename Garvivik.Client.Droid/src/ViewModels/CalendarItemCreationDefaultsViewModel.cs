/*
 * A settings screen for calendar item creation defaults: the default calendar and label for new
 * schedules, the default label for stamps, whether new schedules default to all-day, and the
 * default reminders. PrepareCoreAsync reads the current user preferences and fills the display
 * properties. Only IsDefaultScheduleAll keeps following its preference afterwards. The Update,
 * Switch and Create methods hand each change to the CalendarItemCreationDefaults model or a
 * CalendarLabelEdit on a thread-pool task. The Get methods list candidate calendars and labels for
 * pickers from the application's calendar providers.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Logics.Procedures.Reminder;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.ViewModels
{
    public class CalendarItemCreationDefaultsViewModel : MessagePackViewModelBase<Unit>
    {
        /// <summary>
        /// A single model instance handles both the label lookups during preparation and every
        /// later preference write.
        /// </summary>
        private readonly CalendarItemCreationDefaults _model = new CalendarItemCreationDefaults();

        public Android.Graphics.Color ScheduleDefaultCalendarColor { get; private set; }
        public string ScheduleDefaultCalendarText { get; private set; } = "";
        public Android.Graphics.Color StampDefaultCalendarColor { get; private set; }
        public string StampDefaultCalendarText { get; private set; } = "";

        /// <summary>
        /// Holds the DefaultScheduleType subscription. Assigning a new subscription disposes the
        /// previous one, so calling PrepareCoreAsync again does not add a second listener.
        /// Registering it in Disposables ends the subscription when the view model is torn down.
        /// </summary>
        private readonly SerialDisposable _isDefaultScheduleAllListener;

        private readonly ReactiveProperty<bool> _isDefaultScheduleAll = new ReactiveProperty<bool>();
        public IReadOnlyReactiveProperty<bool> IsDefaultScheduleAll => _isDefaultScheduleAll;

        public string AlldayDefaultReminderText { get; private set; } = "";
        /// <summary>
        /// Rebuilt from the current DefaultReminders on every read, with each margin wrapped as an
        /// already selected entry. The sorted set keeps only one of any entries that its comparer
        /// treats as equal.
        /// </summary>
        public ImmutableSortedSet<ReminderSelection> AlldayDefaultSelections
            => GarvivikApplication.Current.UserContext.DefaultReminders.AlldayMarginMinutes
            .Select(x => new ReminderSelection(x, true))
            .ToImmutableSortedSet();

        public string DefaultReminderText { get; private set; } = "";
        public ImmutableSortedSet<ReminderSelection> ScheduleDefaultSelections
            => GarvivikApplication.Current.UserContext.DefaultReminders.ScheduleMarginMinutes
            .Select(x => new ReminderSelection(x, true))
            .ToImmutableSortedSet();

        public CalendarItemCreationDefaultsViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
            _isDefaultScheduleAllListener = new SerialDisposable()
                .AddTo(Disposables);
        }

        /// <summary>
        /// Nothing is persisted, because every value is rebuilt from preferences in
        /// PrepareCoreAsync.
        /// </summary>
        protected override Unit GetSerializableData() => Unit.Default;

        public Task InitializeAsync()
            => PrepareAsync(Unit.Default);

        protected override Task PrepareCoreAsync(Unit a)
        {
            var prefs = GarvivikApplication.Current.UserContext.UserPreference;

            // The preference is reduced to a bool that is true only for AllDay, and it is pushed
            // into _isDefaultScheduleAll whenever the preference emits.
            _isDefaultScheduleAllListener.Disposable = prefs.DefaultScheduleType
                .Select(x => x == DefaultScheduleType.AllDay)
                .SubscribeWeakOnOriginalThread(x =>
                {
                    _isDefaultScheduleAll.Value = x;
                });

            (var color, var text) = prefs.DefaultCalendarType.Value switch
            {
                CalendarType.Garvivik => GetLabelText(),
                CalendarType.External => GetExternalCalendarText(),
                _ => throw new System.ArgumentException("")
            };

            // The tuple comes from DefaultCalendarType as it is at preparation time. Any value
            // other than Garvivik or External throws ArgumentException before these properties are
            // assigned.
            ScheduleDefaultCalendarColor = color;
            ScheduleDefaultCalendarText = text;

            (Android.Graphics.Color, string) GetLabelText()
            {
                // In the built-in calendar case, the schedule default is a label id that is
                // resolved to its color and name through the model.
                var id = GarvivikApplication.Current.UserContext.DefaultCalendarLabelDefinitionPreference.Schedule;
                var dat = _model.GetLabelById(id);
                return (dat.Color.ToAndroidColor(), dat.Name);
            }

            (Android.Graphics.Color, string) GetExternalCalendarText()
            {
                var key = prefs.DefaultExternalCalendarKey.Value;
                var extCal = GarvivikApplication.Current.Calendar.CalendarSetItems.TryGetExternalCalendar<IWritableExternalCalendar>(key);
                // If no writable external calendar matches the stored key, the inbox label is
                // shown instead. It is also written as the new schedule default through _model, so
                // the saved preference and the displayed text agree.
                if (extCal == null)
                {
                    var inbox = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendarLabelForInboxCalendar;
                    _model.UpdateDefaultScheduleCalendar(inbox.Id);
                    return (inbox.Color.ToAndroidColor(), inbox.Name);
                }
                else
                {
                    return (extCal.Color.ToAndroidColor(), extCal.Name);
                }
            }

            {
                // The stamp default is always a label, whatever the calendar type, so it needs no
                // external-calendar branch.
                var dat = _model.GetLabelById(GarvivikApplication.Current.UserContext.DefaultCalendarLabelDefinitionPreference.StampSchedule);
                StampDefaultCalendarColor = dat.Color.ToAndroidColor();
                StampDefaultCalendarText = dat.Name;
            }

            {
                var defaults = GarvivikApplication.Current.UserContext.DefaultReminders;

                // The boolean argument tells ReminderHelper whether the margins are for all-day
                // items: true here, false for timed schedules below.
                AlldayDefaultReminderText = ReminderHelper.ToScheduleDetailString(defaults.AlldayMarginMinutes, true);

                DefaultReminderText = ReminderHelper.ToScheduleDetailString(defaults.ScheduleMarginMinutes, false);
            }

            // All preparation work is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// The update methods below only run the model call on the thread pool. They do not
        /// reassign the calendar and reminder text properties, which change only when
        /// PrepareCoreAsync runs again.
        /// </summary>
        public Task UpdateDefaultScheduleCalendarAsync(ClientCalendarLabelDefinitionId id)
            => Task.Run(() => _model.UpdateDefaultScheduleCalendar(id));

        public Task UpdateDefaultScheduleCalendarAsync(string externalCalendarKey)
            => Task.Run(() => _model.UpdateDefaultScheduleCalendar(externalCalendarKey));

        public Task UpdateDefaultStampCalendarAsync(ClientCalendarLabelDefinitionId id)
            => Task.Run(() => _model.UpdateDefaultStampCalendar(id));

        public Task SwitchAlldayDefaultsAsync(bool isAllday)
            => Task.Run(() => _model.UpdateDefaultScheduleType(isAllday));

        public Task UpdateDefaultAlldayReminderAsync(IReadOnlyList<ReminderSelection> selections)
            => Task.Run(() => _model.UpdateDefaultAlldayReminderPreference(selections));

        public Task UpdateDefaultScheduleReminderAsync(IReadOnlyList<ReminderSelection> selections)
            => Task.Run(() => _model.UpdateDefaultScheduleReminderPreference(selections));

        /// <summary>
        /// Flattens the ordered sources of every complex provider, in provider order. It keeps only
        /// labels and writable external calendars, the two kinds that IsDefaultCalendarItemSource
        /// can match.
        /// </summary>
        public IReadOnlyList<ICalendarItemSource> GetItemSourcesForSchedules()
            => GarvivikApplication.Current.Calendar.CalendarSetItems
            .Providers
            .OfType<IComplexCalendarItemProvider>()
            .SelectMany(prov => prov.GetOrderedSources())
            .Where(x => x is CalendarLabel || x is IWritableExternalCalendar)
            .ToArray();

        /// <summary>
        /// Stamps can only use labels, so external calendars are filtered out here.
        /// </summary>
        public IReadOnlyList<CalendarLabel> GetItemSourcesForStamps()
            => GarvivikApplication.Current.Calendar.CalendarSetItems
            .Providers
            .OfType<IComplexCalendarItemProvider>()
            .SelectMany(prov => prov.GetOrderedSources())
            .OfType<CalendarLabel>()
            .ToArray();

        /// <summary>
        /// Checks the same preference as PrepareCoreAsync, but an unexpected calendar type returns
        /// false here instead of throwing.
        /// </summary>
        public bool IsDefaultCalendarItemSource(ICalendarItemSource source)
            => GarvivikApplication.Current.UserContext.UserPreference.DefaultCalendarType.Value switch
            {
                CalendarType.Garvivik => source is CalendarLabel label && label.Id == GarvivikApplication.Current.UserContext.DefaultCalendarLabelDefinitionPreference.Schedule,
                CalendarType.External => source is IWritableExternalCalendar cal && cal.Key == GarvivikApplication.Current.UserContext.UserPreference.DefaultExternalCalendarKey.Value,
                _ => false
            };

        public ClientCalendarLabelDefinitionId GetDefaultStampScheduleLabelDefinitionId()
            => GarvivikApplication.Current.UserContext.DefaultCalendarLabelDefinitionPreference.StampSchedule;

        public Task<(Color initialColor, IReadOnlyList<Color> curColors)> GetLabelColorForCreationAsync()
            => Task.Run(() =>
            {
                // A fresh CalendarLabelEdit is initialized only to read the starting color and the
                // colors already used by labels. Nothing is saved.
                var edit = new CalendarLabelEdit(null);
                edit.Initialize();
                return (edit.InitialColor, edit.GetUsedCalendarLabelColors().ToArray() as IReadOnlyList<Color>);
            });

        public Task<LogicResult<ClientCalendarLabelDefinitionId>> CreateCalendarLabelAsync(string name, Color color)
            => Task.Run(() =>
            {
                // A new edit is initialized, given the name and color, and saved. The LogicResult
                // carries the new label id or the failure.
                var edit = new CalendarLabelEdit(null);
                edit.Initialize();

                edit.CurrentName.Value = name;
                edit.CurrentColor.Value = color;

                return edit.Save();
            });
    }
}
