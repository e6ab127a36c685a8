/*
 * Holds the snapshot of an editing session that survives serialization: the launch parameters, an
 * IntermediateData copy of the editor's field values and the pending focus operation. FromEditor
 * reads the editor's reactive values into plain serializable fields, and RestoreToEditor writes
 * them back through the editor's change methods, so a rebuilt editor can be returned to the state
 * the user left. CalendarInfo reduces the editor's calendar to a type and id pair and yields null
 * for calendars it cannot represent, which RestoreToEditor treats as the user's inbox calendar.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Droid.Attachment;
using MessagePack;
using System.Linq;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Interop;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Shared;
using JetBrains.Annotations;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Client.Logics.Domains;

namespace Garvivik.Client.Droid.ViewModels
{
	public partial class ScheduleEditViewModel
	{
		/// <summary>
		/// シリアライズ用のクラスを提供します。
		/// </summary>
		[MessagePackObject]
		public class SerializableData
		{
			/// <summary>
			/// 予定編集画面作成用の情報。
			/// </summary>
			[Key(0)]
			public IEditorParameters Parameters { get; set; }

			/// <summary>
			/// 中間データ。
			/// </summary>
			[Key(1)]
			public IntermediateData IntermediateData { get; set; }

			/// <summary>
			/// 予定の新規作成画面が強制する、編集画面の表示直後に実施すべきフォーカス操作。
			/// </summary>
			[Key(2)]
			public CalendarItemCreationFocusOperation FocusOperation { get; set; }
		}

		/// <summary>
		/// シリアライズする情報を提供します。
		/// </summary>
		[MessagePackObject]
		public class IntermediateData
		{
			/// <summary>
			/// 予定の名前。
			/// </summary>
			[Key(0)]
			public string Title { get; set; }

			/// <summary>
			/// 独立したスタンプのID。
			/// </summary>
			[Key(1)]
			public ClientStandaloneStampId? StandaloneStampId { get; set; }

			/// <summary>
			/// 予定の開始日時。
			/// </summary>
			[Key(2)]
			public UserDateTime StartsAt { get; set; }

			/// <summary>
			/// 予定の終了日時。
			/// </summary>
			[Key(3)]
			public UserDateTime EndsAt { get; set; }

			/// <summary>
			/// 予定が終日設定であることを示す値。
			/// </summary>
			[Key(4)]
			public bool IsAllday { get; set; }

			/// <summary>
			/// 予定のラベルのID。
			/// </summary>
			[Key(5)]
			public ClientCalendarLabelDefinitionId? LabelId { get; set; }

			/// <summary>
			/// 予定のカレンダー情報。
			/// </summary>
			[Key(6)]
			public CalendarInfo Calendar { get; set; }

			/// <summary>
			/// 予定のリマインダー。
			/// </summary>
			[Key(7)]
			public IReadOnlyCollection<MarginMinutes> Reminders { get; set; }

			/// <summary>
			/// 予定の繰り返しルール。
			/// </summary>
			[Key(8)]
			public RoutineParameters RoutineParameters { get; set; }

			/// <summary>
			/// 予定の場所。
			/// </summary>
			[Key(9)]
			public string Location { get; set; }

			/// <summary>
			/// 予定のコメント。
			/// </summary>
			[Key(10)]
			public string Comment { get; set; }

			/// <summary>
			/// 予定に添付されているファイル。
			/// </summary>
			[Key(11)]
			public IReadOnlyList<IIntermediateAttachmentFile> AttachmentFiles { get; set; }

			/// <summary>
			/// 予定の詳細設定の開閉状態の値。
			/// </summary>
			[Key(12)]
			public bool ShowDetail { get; set; }

			/// <summary>
			/// <see cref="ScheduleEditor" /> から新しいインスタンスを初期化します。
			/// </summary>
			/// <param name="editor">
			/// 中間データのインスタンスを初期化するために使う <see cref="ScheduleEditor"/>。
			/// </param>
			/// <returns>
			/// 初期化された中間データのデータ。
			/// </returns>
			public static IntermediateData FromEditor(ScheduleEditor editor)
			{
				var result = new IntermediateData();
				result.Title              = editor.Title.Value;
				// Only a StandaloneStamp keeps its id; any other stamp type, or no stamp, stores
				// null.
				result.StandaloneStampId  = (editor.Stamp.Value as StandaloneStamp)?.Id;
				result.StartsAt           = editor.DateTimes.Value.StartsAt;
				result.EndsAt             = editor.DateTimes.Value.EndsAt;
				result.IsAllday           = editor.IsAllday.Value;
				result.LabelId            = editor.Label.Value?.Id;
				// May be null when the calendar type has no serialized form.
				result.Calendar           = CalendarInfo.FromWritableCalendar(editor.Calendar.Value);
				// Only selected reminders are kept, as their minute offsets; for example, 10
				// minutes selected and 30 unselected store just [10].
				result.Reminders          = editor.Reminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes).ToArray();
				result.RoutineParameters  = editor.Routine.Value;
				result.Location           = editor.Location.Value;
				result.Comment            = editor.Comment.Value;
				// Attachments that do not implement IIntermediateAttachmentFile are dropped from
				// the snapshot.
				result.AttachmentFiles    = editor.AttachmentFiles.OfType<IIntermediateAttachmentFile>().ToArray();
				result.ShowDetail         = editor.ShowDetail.Value;
				return result;
			}

			/// <summary>
			/// <see cref="ScheduleEditor" /> に現在の予定のデータを反映します。
			/// </summary>
			/// <param name="editor">
			/// 予定の情報を変更するインスタンス。
			/// </param>
			public void RestoreToEditor(ScheduleEditor editor)
			{
				editor.Title.Value = Title;

				// The all-day flag and term go through one call so the editor checks them together
				// instead of seeing a mismatched intermediate pair.
				editor.ChangeDateTimes(isAllday: IsAllday, dateTimes: new EditorScheduleTerm(StartsAt, EndsAt));

				// A null Calendar, from an unsupported calendar type, falls back to the current
				// user's inbox calendar.
				if (Calendar != null)
				{
					editor.ChangeCalendar(Calendar.Type, Calendar.Id);
				}
				else
				{
					editor.ChangeCalendar(CalendarType.Garvivik, new AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>(GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxCalendarId));
				}

				// With no stored label, the editor's current label is left as it is rather than
				// cleared.
				if (LabelId is { } labelId)
				{
					editor.ChangeLabel(labelId);
				}

				// Every stored reminder is restored as selected, because FromEditor stored only
				// selected ones; Reminders must not be null here.
				editor.ChangeReminders(Reminders.Select(x => new ReminderSelection(x, true)).ToImmutableSortedSet());
				editor.ChangeRoutine(RoutineParameters);
				editor.Location.Value = Location;
				editor.Comment.Value  = Comment;

				// Clearing first replaces the editor's attachments instead of appending duplicates
				// to them.
				editor.AttachmentFiles.Clear();
				editor.AttachmentFiles.AddRange(AttachmentFiles);

				// Restored last, after the other fields have been applied.
				editor.ShowDetail.Value = ShowDetail;
			}
		}

		/// <summary>
		/// シリアライズする情報を提供します。
		/// </summary>
		[MessagePackObject]
		public class CalendarInfo
		{
			/// <summary>
			/// カレンダーの種類。
			/// </summary>
			[Key(0)]
			public CalendarType Type { get; set; }

			/// <summary>
			/// カレンダーのID。
			/// </summary>
			[Key(1)]
			public AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> Id { get; set; }

			/// <summary>
			/// シリアライザー専用です。
			/// </summary>
			[Obsolete("シリアライザー専用です。", true)]
			public CalendarInfo()
			{
			}

			/// <summary>
			/// Private, so instances are built only through FromWritableCalendar or by the
			/// serializer.
			/// </summary>
			private CalendarInfo(CalendarType type, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> id)
			{
				Type = type;
				Id = id;
			}

			/// <summary>
			/// Garvivik calendars map to CalendarType.Garvivik and writable external calendars to
			/// CalendarType.External; anything else, including null, logs a warning and returns
			/// null.
			/// </summary>
			public static CalendarInfo FromWritableCalendar(IWritableCalendar calendar)
			{
				switch (calendar)
				{
					case GarvivikCalendarInfo garvivikCalendarInfo:
						return new CalendarInfo(CalendarType.Garvivik, new AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>(garvivikCalendarInfo.Id));

					case IWritableExternalCalendar writableExternalCalendarInfo:
						return new CalendarInfo(CalendarType.External, new AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>(writableExternalCalendarInfo.Id));

					default:
						// For a null calendar the null-conditional yields an empty type name in
						// the message instead of throwing.
						Logger.Warn($"Calendar '{calendar?.GetType().Name}' はシリアライズできません。");
						return null;
				}
			}
		}
	}
}
