/*
 * Base for providers that save a loaded Garvivik item as a different kind, either a repeating item
 * as a plain one or the reverse. It inherits the fixed calendar and label rules of the Garvivik
 * edit base. It checks attachments against LoadedData.Images, validates Status with
 * GeneralValidator and the editor's display texts, and captures Status with GetEditedSchedule for
 * saving.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System.Linq;
using Garvivik.Client.Logics.Procedures.Attachment;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        /// <summary>
        /// <see cref="IGarvivikSchedule"/> から別の状態に切り替えるためのプロバイダです．
        /// </summary>
        /// <typeparam name="T"></typeparam>
        abstract class GarvivikScheduleConvertProviderBase<T> : GarvivikScheduleEditProviderBase
            where T : IGarvivikSchedule
        {
            /// <summary>
            /// The item as loaded. Conversions read ids and images from it.
            /// </summary>
            protected T LoadedData { get; }

            /// <summary>
            /// 予定本体の保存を要求します．
            /// 通常の保存のように保存→変更チェック→保存確認→画面を閉じる　の動作をするため，
            /// 必ず true を返します．
            /// </summary>
            protected override bool IsScheduleDirty => true;
            /// <summary>
            /// Sealed so that every conversion provider compares attachments the same way.
            /// </summary>
            protected sealed override bool IsAttachmentDirty
                => AttachmentFileEdit.CreateInstance().IsDirty(LoadedData.Images, Status.AttachmentFiles.ToArray());

            protected GarvivikScheduleConvertProviderBase(ScheduleEditor editor, T loadedData) : base(editor)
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
