/*
 * Default interface methods that give a drawer view model a day-items provider from the
 * application calendar, and that run task status changes and attachment deletions on the task
 * pool.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Serialization.Calendar;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface ICalendarDrawerViewModel : IViewModel, IDisposable
    {
        public CalendarDrawerItemsProvider GetDrawerItemsProvider(UserDate date)
            => new CalendarDrawerItemsProvider(GarvivikApplication.Current.Calendar.GetDay(date));

        public Task UpdateTaskStatusAsync(ITermedTask task, bool finished)
            => Task.Run(
                () =>
                {
                    task.SetStatus(finished);
                });

        public Task DeleteAttachmentFileAsync(ICalendarItemParameters parameters, ClientAttachmentFileId attachmentFileId)
            => Task.Run(
                () =>
                {
                    // Nothing happens if the parameters are null, fail to load, or load an item
                    // without attachment support.
                    var item = parameters?.LoadOrNull();
                    (item as IAttachmentEditable)?.DeleteAttachmentFile(attachmentFileId);
                });
    }
}
