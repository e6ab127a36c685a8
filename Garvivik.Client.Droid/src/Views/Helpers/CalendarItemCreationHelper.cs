/*
 * Turns a CalendarItemCreation into a parameter object that opens the matching creation screen. An
 * editor built from the creation selects the kind: schedule and task both launch
 * CalendarItemCreationActivity for a result through an intent. A stamp opens stamp placement with
 * a CreationState taken from the all-day flag and term. Each parameter's ShowAsyncIfAttached does
 * nothing when the context is null.
 */
using Android.Content;
using Garvivik.Shared;
using Garvivik.Client.Logics.Domains;
using static Garvivik.Client.Droid.ViewModels.CalendarItemCreationViewModel;
using static Garvivik.Client.Droid.ViewModels.StampPlacementViewModel;
using static Garvivik.Client.Droid.ViewModels.ScheduleEditViewModel;
using static Garvivik.Client.Droid.ViewModels.TaskEditViewModel;
using System;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Views.Helpers
{
    /// <summary>
    /// <see cref="CalendarItemCreation"/> 関連のビュープロシージャをまとめるクラス
    /// </summary>
    public static class CalendarItemCreationHelper
    {
        /// <summary>
        /// Built once and shared by every conversion. It holds the default display texts for
        /// schedules and tasks and the external calendar schedule creators available on the device.
        /// </summary>
        private static readonly CalendarItemEditor.ICreationParameters _creationParameters =
            new CalendarItemCreationParameters(
                ScheduleDisplayTexts.Default,
                TaskDisplayTexts.Default,
                Interop.AndroidExternalCalendarService.AvailableScheduleCreators);

        /// <summary>
        /// <see cref="CalendarItemEditor"/> に変換する
        /// </summary>
        public static CalendarItemEditor ToCalendarItemEditor(this CalendarItemCreation calendarItemCreation)
        {
            return CalendarItemEditor.Create(calendarItemCreation, _creationParameters);
        }

        /// <summary>
        /// カレンダーアイテム作成パラメータに変換する
        /// </summary>
        public static ICalendarItemCreationParameter ToCreationParameter(this CalendarItemCreation calendarItemCreation)
        {
            // The editor is built only to read Current.Value, the item type the creation resolves
            // to under the shared parameters.
            var calendarItemEditor = calendarItemCreation.ToCalendarItemEditor();

            switch (calendarItemEditor.Current.Value) {
                case CalendarItemCreationType.Schedule:
                    return new ScheduleOrTask(new CreationArgs.Create(CreationType.Schedule, calendarItemCreation));
                case CalendarItemCreationType.Task:
                    return new ScheduleOrTask(new CreationArgs.Create(CreationType.Task, calendarItemCreation));
                case CalendarItemCreationType.Stamp:
                    return new Stamp(calendarItemCreation);

                default:
                    // Any other item type throws, so a new CalendarItemCreationType value must get
                    // its own case here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// カレンダーアイテム作成パラメータに変換する
        /// </summary>
        public static ICalendarItemCreationParameter ToCreationParameter(this ICreationArgs creationArgs)
        {
            // Creation arguments are wrapped directly, with no editor step, so they always lead to
            // the schedule or task screen.
            return new ScheduleOrTask(creationArgs);
        }

        private class ScheduleOrTask : ICalendarItemCreationParameter
        {
            private readonly ICreationArgs _creationArgs;

            public ScheduleOrTask(ICreationArgs creationArgs)
            {
                _creationArgs = creationArgs;
            }

            public Task ShowAsync(ICalendarItemCreationViewCaller viewCaller, Context context)
            {
                // The activity is started for a result through the caller. The returned task
                // completes at once, so awaiting it does not wait for that result.
                var intent = new CalendarItemCreationActivity.Args(_creationArgs).ToIntent(context);
                viewCaller.StartActivityForResult(intent);
                return Task.CompletedTask;
            }

            public Task ShowAsyncIfAttached(ICalendarItemCreationViewCaller viewCaller, Context context)
            {
                // A null context means the caller is not attached. Nothing is shown and the task
                // completes normally.
                if (context is null) {
                    return Task.CompletedTask;
                }
                return ShowAsync(viewCaller, context);
            }
        }

        private class Stamp : ICalendarItemCreationParameter
        {
            private readonly CalendarItemCreation _calendarItemCreation;

            public Stamp(CalendarItemCreation calendarItemCreation)
            {
                _calendarItemCreation = calendarItemCreation;
            }

            public async Task ShowAsync(ICalendarItemCreationViewCaller viewCaller, Context context)
            {
                // Only the all-day flag and the term's start and end are carried into stamp
                // placement; the last two state values are null.
                var state = new CreationState(
                    _calendarItemCreation.IsAllday,
                    _calendarItemCreation.Term.StartsAt,
                    _calendarItemCreation.Term.EndsAt,
                    null,
                    null);
                // Unlike the schedule or task path, this awaits the stamp placement view call.
                await viewCaller.ShowStampPlacement(state);
            }

            public Task ShowAsyncIfAttached(ICalendarItemCreationViewCaller viewCaller, Context context)
            {
                // Same guard as ScheduleOrTask: with no context, nothing is shown.
                if (context is null) {
                    return Task.CompletedTask;
                }
                return ShowAsync(viewCaller, context);
            }
        }
    }
}
