/*
 * Turns a schedule or termed task into a display band clipped to a given date term. It takes type,
 * color, text and whether the band draws a background from the item and the user's appearance
 * preferences. Any other item type is rejected.
 */
using System;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class CalendarBand : ICalendarBand
    {
        public ICalendarItem BaseItem { get; }

        public CalendarBandType Type { get; }
        public UserDateTime Start { get; set; }
        public UserDateTime End { get; set; }
        public Color Color { get; }
        public string Text { get; }
        public int Step { get; set; }
        public bool HasBackground { get; }

        public CalendarBand(ICalendarItem item, UserTerm term)
        {
            BaseItem = item;

            switch (BaseItem)
            {
                case ISchedule schedule:
                {
                    this.Type = CalendarBandType.Schedule;
                    // Only the date is clipped; the time of day is kept. For example, an item from
                    // day 3 10:00 to day 9 15:00 shown in a day 5 to day 7 term gives a band from
                    // day 5 10:00 to day 7 15:00.
                    this.Start = schedule.Term.StartsAt.Date.Later(term.Start).Add(schedule.Term.StartsAt.TimeOfDay);
                    this.End = schedule.Term.EndsAt.Date.Earlier(term.End).Add(schedule.Term.EndsAt.TimeOfDay);
                    this.Color = schedule.GetColor();
                    // An empty or null title falls back to one fixed label for stamp schedules and
                    // another for all other schedules.
                    this.Text = string.IsNullOrEmpty(schedule.Title) ?
                        (schedule is IStampSchedule ? "スタンプ予定" : "タイトルなし") :
                        schedule.Title;
                    // All-day and timed items follow separate appearance preferences; the band has
                    // a background only when the matching preference is BackgroundColored.
                    this.HasBackground = schedule.IsAllday
                        ? GarvivikApplication.Current.UserContext.UserPreference.AlldayEventAppearance.Value == CalendarEventAppearance.BackgroundColored
                        : GarvivikApplication.Current.UserContext.UserPreference.NormalEventAppearance.Value == CalendarEventAppearance.BackgroundColored;
                    break;
                }
                case ITermedTask task:
                {
                    // Finished tasks and incomplete tasks get different band types.
                    this.Type = task.HasFinished ? CalendarBandType.FinishedTask : CalendarBandType.IncompletedTask;
                    this.Start = task.Term.StartsAt.Date.Later(term.Start).Add(task.Term.StartsAt.TimeOfDay);
                    this.End = task.Term.EndsAt.Date.Earlier(term.End).Add(task.Term.EndsAt.TimeOfDay);
                    this.Color = task.Color;
                    this.Text = task.Title;
                    this.HasBackground = task.IsAllday
                        ? GarvivikApplication.Current.UserContext.UserPreference.AlldayEventAppearance.Value == CalendarEventAppearance.BackgroundColored
                        : GarvivikApplication.Current.UserContext.UserPreference.NormalEventAppearance.Value == CalendarEventAppearance.BackgroundColored;
                    break;
                }
                default:
                    // Only ISchedule and ITermedTask items can become bands.
                    throw new NotSupportedException();
            }
        }
    }
}
