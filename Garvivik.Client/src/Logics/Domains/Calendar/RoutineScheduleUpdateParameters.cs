/*
 * Bundles seven SelectiveUpdateValue entries describing a change to a routine schedule into one
 * object. The constructor stores each argument unchanged, and the getter-only properties cannot be
 * reassigned afterwards, so consumers read exactly what the caller built.
 */
using System.Collections.Generic;
using Garvivik.Shared;
using Garvivik.Client.Data;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// ルーティンの予定の更新パラメーター。
    /// </summary>
    class RoutineScheduleUpdateParameters
    {
        /// <summary>
        /// 件名。
        /// </summary>
        public SelectiveUpdateValue<string> Title { get; }

        /// <summary>
        /// カレンダーラベルのID。
        /// </summary>
        public SelectiveUpdateValue<ClientCalendarLabelDefinitionId> LabelId { get; }

        /// <summary>
        /// 場所。
        /// </summary>
        public SelectiveUpdateValue<string?> Location { get; }

        /// <summary>
        /// 説明。
        /// </summary>
        public SelectiveUpdateValue<string?> Comment { get; }

        /// <summary>
        /// リマインダー。
        /// </summary>
        public SelectiveUpdateValue<IReadOnlyList<MarginMinutes>?> Reminders { get; }

        /// <summary>
        /// 添付ファイルセットのID。
        /// </summary>
        public SelectiveUpdateValue<ClientAttachmentFileSetId?> AttachmentFileSetId { get; }

        /// <summary>
        /// ユーザーによる最終編集日時。
        /// </summary>
        public SelectiveUpdateValue<EditedStamp> Stamp { get; }

        /// <summary>
        /// Takes one argument per property in declaration order without validation; location and
        /// comment share the type SelectiveUpdateValue&lt;string?&gt;, so swapping them still
        /// compiles.
        /// </summary>
        public RoutineScheduleUpdateParameters(
            SelectiveUpdateValue<string> title,
            SelectiveUpdateValue<ClientCalendarLabelDefinitionId> labelId,
            SelectiveUpdateValue<string?> location,
            SelectiveUpdateValue<string?> comment,
            SelectiveUpdateValue<IReadOnlyList<MarginMinutes>?> reminders,
            SelectiveUpdateValue<ClientAttachmentFileSetId?> attachmentFileSetId,
            SelectiveUpdateValue<EditedStamp> stamp)
        {
            // Location, comment, reminders and the attachment file set use nullable type
            // arguments, so their inner values may be null; title, label and stamp are declared
            // non-nullable.
            Title = title;
            LabelId = labelId;
            Location = location;
            Comment = comment;
            Reminders = reminders;
            AttachmentFileSetId = attachmentFileSetId;
            Stamp = stamp;
        }
    }
}
