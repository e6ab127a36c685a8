using System.Linq;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Procedures.Reminder;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class ScheduleDetailViewModel
    {
        private abstract partial class GarvivikScheduleDataProviderBase<T>
        {
            /// <inheritdoc/>
            public string Title => Model.Title;

            /// <inheritdoc/>
            public UserDateTime StartsAt => Model.Term.StartsAt;

            /// <inheritdoc/>
            public UserDateTime EndsAt => Model.Term.EndsAt;

            /// <inheritdoc/>
            public bool IsAllday => Model.IsAllday;

            /// <summary>
            /// No reminders gives null, as the other providers do, so the view hides the row.
            /// </summary>
            public string ReminderDescription => !Model.Reminders.Any() ? null : ReminderHelper.ToScheduleDetailString(Model.Reminders, IsAllday);

            /// <inheritdoc/>
            public string Location => Model.Location;

            /// <inheritdoc/>
            public string Comment => Model.Comment;

            /// <summary>
            /// The attachments are a snapshot taken here; later changes show with a new provider.
            /// </summary>
            protected GarvivikScheduleDataProviderBase(T model, IStringResourceResolver resolver)
            {
                Model = model;
                Resolver = resolver;
                AttachmentFiles = model.Images.Select(x => x.ToAttachmentFileListItem()).ToArray();
            }
        }
    }
}
