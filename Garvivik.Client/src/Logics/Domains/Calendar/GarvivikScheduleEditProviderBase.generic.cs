/*
 * Adds the loaded item to the Garvivik edit base. Status is compared with LoadedData field by
 * field to decide dirtiness, and attachments are compared with the loaded images. Validation uses
 * GeneralValidator with the editor's display texts, and GetEditedSchedule captures Status for
 * saving.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System.Linq;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        abstract class GarvivikScheduleEditProviderBase<T> : GarvivikScheduleEditProviderBase
            where T : IGarvivikSchedule
        {
            protected T LoadedData { get; }

            protected override bool IsScheduleDirty
            {
                get
                {
                    // Strings compare by value, so a null title and an empty title count as
                    // different.
                    if (LoadedData.Title != Status.Title.Value) return true;
                    if (LoadedData.Location != Status.Location.Value) return true;
                    if (LoadedData.Comment != Status.Comment.Value) return true;

                    var startsAt = Status.DateTimes.Value.StartsAt;
                    var endsAt = Status.DateTimes.Value.EndsAt;
                    var isAllday = Status.IsAllday.Value;
                    // For all-day items only the dates are compared. Example: loaded 2nd 09:00 and
                    // Status 2nd 00:00, both all-day, are not dirty here.
                    if ((LoadedData.Term.StartsAt.Date != startsAt.Date)
                        || (!isAllday && LoadedData.Term.StartsAt != startsAt)) return true;
                    if ((LoadedData.Term.EndsAt.Date != endsAt.Date)
                        || (!isAllday && LoadedData.Term.EndsAt != endsAt)) return true;

                    if (LoadedData.IsAllday != isAllday) return true;

                    // A null label in Status always differs from the loaded label.
                    if (LoadedData.GetLabel().Id != Status.Label.Value?.Id) return true;

                    // Only selected reminders count, and they are compared by margin minutes with
                    // IsSameSet.
                    if (!Status.Reminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes)
                        .IsSameSet(LoadedData.Reminders)) return true;

                    return false;
                }
            }

            protected override bool IsAttachmentDirty
                => AttachmentFileEdit.CreateInstance().IsDirty(LoadedData.Images, Status.AttachmentFiles.ToArray());

            protected GarvivikScheduleEditProviderBase(ScheduleEditor editor, T loadedData) : base(editor)
            {
                LoadedData = loadedData;
            }

            protected override LogicResult ValidateCore()
            {
                var isStampSchedule = LoadedData is IStampSchedule;

                // 印にくっついているスケジュールは，タイトルが null でも良い
                // （独自の扱いがあるためこの判定はここに書いている）
                if (string.IsNullOrEmpty(Status.Title.Value) && !isStampSchedule) LogicResult.Failure();

                return GeneralValidator.ValidateSchedule(Status, Editor._displayTexts);
            }

            protected EditedSchedule GetEditedSchedule() => EditedSchedule.FromEditor(Status);
        }
    }
}
