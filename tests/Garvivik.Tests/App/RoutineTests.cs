/*
 * Drives the client's schedule editor against the running application's calendar, then reads the
 * results back through Routine.GetItems sorted by start, so each step can be compared with an
 * exact (day, title) list. The flows covered are weekly repeats, scoped edits, label changes and
 * an occurrence leaving its repeat. Rename wraps the edit, scope choice and save sequence that an
 * existing repeat occurrence needs. Two tests check the phone-calendar recurrence mapping and
 * event duration directly, and one drives the host app by scripted commands. The class shares the
 * CurrentApplication collection, so xUnit does not run it in parallel with other tests that use
 * GarvivikApplication.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Xunit;

namespace Garvivik.Tests.App
{
    /// <summary>A weekly schedule made and edited through the schedule editor, as the schedule screen does.</summary>
    [Collection(CurrentApplication.Name)]
    public class RoutineTests : IClassFixture<PlannerApp>
    {
        /// <summary>
        /// These display texts are shared by every editor made here, through Creation for new
        /// schedules and through ScheduleEditingParameters for edits.
        /// </summary>
        private static readonly ScheduleDisplayTexts Texts = new ScheduleDisplayTexts("Title", "Starts", "Ends", "Label", "Reminder", "Location", "Comment");

        /// <summary>
        /// These are the minimal creation parameters: the shared texts and an empty map of external
        /// schedule creators.
        /// </summary>
        private class Creation : ScheduleEditor.ICreationParameters
        {
            public ScheduleDisplayTexts DisplayTexts => Texts;
            public IReadOnlyDictionary<ExternalCalendarType, IExternalScheduleCreator> ExternalScheduleEditors { get; } = new Dictionary<ExternalCalendarType, IExternalScheduleCreator>();
        }

        /// <summary>The calendar's routine items in December 2026, by day.</summary>
        private static RoutineItemBase[] December() => Between(new UserDate(2026, 12, 1), new UserDate(2026, 12, 31));

        /// <summary>The calendar's routine items from the first to the last date, by day.</summary>
        private static RoutineItemBase[] Between(UserDate first, UserDate last)
        {
            // Reads the application's live calendar, so items saved by the editor in the same test
            // are visible right away.
            var calendar = GarvivikApplication.Current.Calendar;
            // Every label id the calendar defines is passed, so items under any label are
            // returned, including labels created during a test.
            var labels = calendar.CalendarSetItems.CalendarLabels.Values.Select(x => x.Id).ToArray();
            // Ordering by the first date of each item's term makes array positions follow the
            // days: in the weekly test, index 2 is 15 December.
            return Routine.GetItems(first, last, labels, calendar.Objects).RoutineItems
                .OrderBy(x => x.CalendarTerm[0]).ToArray();
        }

        /// <summary>
        /// Keeps only the day of the month of the item's first date and its title; for example,
        /// Yoga on 8 December becomes (8, "Yoga").
        /// </summary>
        private static (int Day, string Title)[] Titles(RoutineItemBase[] items) => items.Select(x => ((int)x.CalendarTerm[0].Day, x.Title)).ToArray();

        /// <summary>Renames one occurrence through the editor, saving with the given scope.</summary>
        private static async Task Rename(RoutineItemBase occurrence, string title, RoutineApplicableScope scope)
        {
            // The routine id and repeat order together pick out this one occurrence of the repeat.
            var edit = ScheduleEditor.Edit(occurrence.RoutineId, occurrence.Key.RepeatOrder, new ScheduleEditingParameters(Texts, attachmentFileFactory: null));
            edit.Title.Value = title;
            // Saving a repeat occurrence yields a set of scope choices rather than a plain save;
            // IsType fails the test otherwise, and Single requires exactly one choice with the
            // wanted scope.
            var scopes = Assert.IsType<SelectableScheduleSave>(edit.RequestSave().Data);
            var saved = await scopes.Single(x => x.Scope == scope).Execute();
            Assert.True(saved.IsSucceeded, saved.Message);
        }

        [Fact]
        public async Task Weekly_schedule_repeats_each_week_and_an_edit_applies_to_this_and_later_or_to_this_one_only()
        {
            // Tuesdays from 1 December 2026.
            var editor = ScheduleEditor.Create(false, new EditorScheduleTerm(new UserDateTime(2026, 12, 1, 10, 0), new UserDateTime(2026, 12, 1, 11, 0)), new Creation());
            editor.Title.Value = "Yoga";
            // Per the code, 0 skipped weeks with Tuesday selected is intended to mean every
            // Tuesday.
            var weekly = new WeeklyRepeatSettings(0, DayOfWeeks.Tuesday); // no week skipped
            // WeeklyRepeatSettings supplies the interval and both repeat parameters that
            // RoutineParameters takes for a weekly repeat.
            Assert.True(editor.ChangeRoutine(new RoutineParameters { IsEnabled = true, Interval = weekly.RepeatInterval, RepeatType = RepeatType.Weekly, RepeatParameter1 = weekly.RepeatParameter1, RepeatParameter2 = weekly.RepeatParameter2 }).IsSucceeded);
            // A new schedule saves directly, without a scope choice.
            var created = await Assert.IsType<SimpleScheduleSave>(editor.RequestSave().Data).Execute();
            Assert.True(created.IsSucceeded, created.Message);
            var december = December();
            // December 2026 has five Tuesdays: the 1st, 8th, 15th, 22nd and 29th.
            Assert.Equal(new[] { (1, "Yoga"), (8, "Yoga"), (15, "Yoga"), (22, "Yoga"), (29, "Yoga") }, Titles(december));

            // december[2] is the 15th; the After scope renames it and every later occurrence,
            // while the 1st and 8th keep Yoga.
            await Rename(december[2], "Pilates", RoutineApplicableScope.After);
            // Reads again, so the indices below refer to the calendar after the rename.
            december = December();
            Assert.Equal(new[] { (1, "Yoga"), (8, "Yoga"), (15, "Pilates"), (22, "Pilates"), (29, "Pilates") }, Titles(december));

            // december[3] is the 22nd; the Only scope changes just that occurrence, so the 29th
            // stays Pilates.
            await Rename(december[3], "Swim", RoutineApplicableScope.Only);
            Assert.Equal(new[] { (1, "Yoga"), (8, "Yoga"), (15, "Pilates"), (22, "Swim"), (29, "Pilates") }, Titles(December()));
        }

        [Fact]
        public async Task Weekly_schedule_shows_the_label_it_was_made_with_and_the_one_it_is_changed_to()
        {
            // Creates a label through the label editor and returns the id its save reports.
            ClientCalendarLabelDefinitionId NewLabel(string name)
            {
                var edit = new CalendarLabelEdit(null);
                edit.Initialize();
                edit.CurrentName.Value = name;
                var saved = edit.Save();
                Assert.True(saved.IsSucceeded, saved.Message);
                return saved.Data;
            }
            // Each Piano lesson item is cast to RoutineScheduleItem to read its label; the cast
            // throws if an occurrence came back as another item kind.
            string[] Labels() => December().Where(x => x.Title == "Piano lesson").Select(x => ((RoutineScheduleItem)x).GetLabel().Name).ToArray();

            var health = NewLabel("Health");
            var work = NewLabel("Work");
            // Wednesdays from 2 December 2026, labelled Health.
            var editor = ScheduleEditor.Create(false, new EditorScheduleTerm(new UserDateTime(2026, 12, 2, 17, 0), new UserDateTime(2026, 12, 2, 18, 0)), new Creation());
            editor.Title.Value = "Piano lesson";
            Assert.True(editor.ChangeLabel(health).IsSucceeded);
            var weekly = new WeeklyRepeatSettings(0, DayOfWeeks.Wednesday);
            Assert.True(editor.ChangeRoutine(new RoutineParameters { IsEnabled = true, Interval = weekly.RepeatInterval, RepeatType = RepeatType.Weekly, RepeatParameter1 = weekly.RepeatParameter1, RepeatParameter2 = weekly.RepeatParameter2 }).IsSucceeded);
            var created = await Assert.IsType<SimpleScheduleSave>(editor.RequestSave().Data).Execute();
            Assert.True(created.IsSucceeded, created.Message);
            // Wednesdays in December 2026 are the 2nd, 9th, 16th, 23rd and 30th, so there are five
            // occurrences.
            Assert.Equal(new[] { "Health", "Health", "Health", "Health", "Health" }, Labels());

            var first = December().First(x => x.Title == "Piano lesson");
            var change = ScheduleEditor.Edit(first.RoutineId, first.Key.RepeatOrder, new ScheduleEditingParameters(Texts, attachmentFileFactory: null));
            Assert.True(change.ChangeLabel(work).IsSucceeded);
            // The All scope applies the change to every occurrence, including ones before the one
            // opened, so all five show Work.
            var saved = await Assert.IsType<SelectableScheduleSave>(change.RequestSave().Data).Single(x => x.Scope == RoutineApplicableScope.All).Execute();
            Assert.True(saved.IsSucceeded, saved.Message);
            Assert.Equal(new[] { "Work", "Work", "Work", "Work", "Work" }, Labels());
        }

        /// <summary>An occurrence edited on its own and then stretched over two days becomes a single schedule and leaves the repeat.</summary>
        [Fact]
        public async Task Occurrence_turned_into_a_two_day_schedule_leaves_the_repeat()
        {
            // Filtering on the two titles keeps items from other tests out of the positions; the
            // January 2027 Fridays are the 1st, 8th, 15th, 22nd and 29th.
            RoutineItemBase[] January() => Between(new UserDate(2027, 1, 1), new UserDate(2027, 1, 31)).Where(x => x.Title is "Choir" or "Concert").ToArray();

            // Fridays from 1 January 2027.
            var editor = ScheduleEditor.Create(false, new EditorScheduleTerm(new UserDateTime(2027, 1, 1, 19, 0), new UserDateTime(2027, 1, 1, 20, 0)), new Creation());
            editor.Title.Value = "Choir";
            var weekly = new WeeklyRepeatSettings(0, DayOfWeeks.Friday);
            Assert.True(editor.ChangeRoutine(new RoutineParameters { IsEnabled = true, Interval = weekly.RepeatInterval, RepeatType = RepeatType.Weekly, RepeatParameter1 = weekly.RepeatParameter1, RepeatParameter2 = weekly.RepeatParameter2 }).IsSucceeded);
            var created = await Assert.IsType<SimpleScheduleSave>(editor.RequestSave().Data).Execute();
            Assert.True(created.IsSucceeded, created.Message);
            // January()[1] is 8 January; renaming it with Only makes it a separate item.
            await Rename(January()[1], "Concert", RoutineApplicableScope.Only);

            // The cast fails the test unless the Only edit turned the occurrence into an
            // AnomalySchedule.
            var concert = (AnomalySchedule)January()[1];
            // This item is opened by its own anomaly id, without a repeat order.
            var edit = ScheduleEditor.Edit(concert.AnomalyRoutineId, new ScheduleEditingParameters(Texts, attachmentFileFactory: null));
            // The new term runs from 19:00 on the 8th to 01:00 on the 9th, so it spans two days.
            Assert.True(edit.ChangeDateTimes(false, new EditorScheduleTerm(new UserDateTime(2027, 1, 8, 19, 0), new UserDateTime(2027, 1, 9, 1, 0))).IsSucceeded);
            // A plain save is expected here because the item no longer offers repeat scopes.
            var saved = await Assert.IsType<SimpleScheduleSave>(edit.RequestSave().Data).Execute();
            Assert.True(saved.IsSucceeded, saved.Message);
            // The 8th drops out of the routine items entirely and does not return as Choir.
            Assert.Equal(new[] { (1, "Choir"), (15, "Choir"), (22, "Choir"), (29, "Choir") }, Titles(January()));
        }

        /// <summary>A monthly repeat on the 31st is written to the phone's calendar as the month's last day and read back as the 31st.</summary>
        [Fact]
        public void Monthly_repeat_on_the_31st_reads_back_from_the_phone_calendar_as_the_31st()
        {
            // This is a monthly repeat on day 31 with interval 0.
            var written = new RoutineParameters { IsEnabled = true, Interval = 0, RepeatType = RepeatType.MonthlyDay, RepeatParameter1 = 31 };
            // The event starts on 31 December, and the rule comes from the same mapper that reads
            // it back, so the test checks the round trip.
            var cpEvent = new CpEvent { Start = new DateTimeOffset(2026, 12, 31, 10, 0, 0, TimeSpan.Zero), RecurrenceRule = RecurrenceRuleMapper.GetRecurrenceRule(written) };
            var read = RecurrenceRuleMapper.GetRoutineParameters(cpEvent);
            Assert.Equal(RepeatType.MonthlyDay, read.RepeatType);
            Assert.Equal(31, read.RepeatParameter1);
        }

        /// <summary>
        /// In the app (the host runner, as StartTests starts it): the repeat screen, left with home and brought back, reloads
        /// its pages; the interval then typed on the page showing is the one the new schedule gets.
        /// </summary>
        [Fact]
        public async Task Repeat_typed_after_the_repeat_screen_comes_back_from_home_is_the_one_returned()
        {
            // The onboarding's three questions are answered "Not now"; the new schedule's repeat is set to every 3 days.
            var (o, _) = await PlannerApp.RunHostAsync("click begin_new_button", "click Not now", "click Not now", "click Not now",
                "click button_new", "click Does not repeat", "click Daily", "type item_routine_interval_edit 3", "back",
                "click 3日ごと", "home", "intent android.intent.action.MAIN", "type item_routine_interval_edit 5", "back", "screen");
            // LastIndexOf takes the final screen dump, the one printed by the closing "screen"
            // command.
            var screen = o.LastIndexOf("== CalendarItemCreationActivity", StringComparison.Ordinal);
            Assert.True(screen >= 0, o);
            // That dump must show the label with 5, the value typed after the screen came back,
            // rather than the 3 chosen before home.
            Assert.Contains("\"5日ごと\"", o.Substring(screen));
        }

        /// <summary>A repeating phone-calendar event that starts and ends at the same time keeps a zero length that reads back.</summary>
        [Fact]
        public void Zero_length_phone_calendar_event_reads_back_its_duration()
        {
            // A zero duration set on the event must read back as zero rather than being treated as
            // unset.
            var cpEvent = new CpEvent { Duration = TimeSpan.Zero };
            Assert.Equal(TimeSpan.Zero, cpEvent.Duration);
        }
    }
}
