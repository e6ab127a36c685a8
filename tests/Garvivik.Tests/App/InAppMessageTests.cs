using System;
using System.Collections.Generic;
using Garvivik.Client;
using Garvivik.Client.Logics.Domains.ToDo;
using Xunit;

namespace Garvivik.Tests.App
{
    [Collection(CurrentApplication.Name)]
    public class InAppMessageTests : IClassFixture<PlannerApp>
    {
        private class Creation : TaskEditor.ICreationParameters
        {
            public bool CallFromCalendar => false;
            public TaskDisplayTexts DisplayTexts => TaskDisplayTexts.Default;
        }

        /// <summary>
        /// The task screen pushes the refusal of a routine on a task without a date to the app's in-app notification
        /// (LogicResultDisplay's NotifyCritical); it is held until the application starts the notification, then shown.
        /// </summary>
        [Fact]
        public void Routine_refused_on_a_task_without_a_date_is_shown_once_the_notification_starts()
        {
            var refused = TaskEditor.Create("Pay rent", null, new Creation()).GetCanChangeRoutine();
            Assert.False(refused.IsSucceeded);

            var notification = GarvivikApplication.Current.GarvivikNotification;
            var shown = new List<string>();
            using var _ = notification.Notifier.Subscribe(x => shown.Add(x.Message));
            notification.PushCritical(refused.Message);
            Assert.Empty(shown);

            notification.Start();
            Assert.Equal(new[] { "日付を設定すると繰り返しを設定できます。" }, shown);
        }
    }
}
