/*
 * Defines the serializable launch parameters for the schedule editor screen. Each
 * MessagePack-serializable variant records just enough to rebuild a ScheduleEditor for editing,
 * creating or copying one kind of schedule. The view model stores the chosen variant in its saved
 * state. When preparing, it casts the variant to the private IInternalEditorParameters and calls
 * CreateEditor on a background task, which looks up the source item if needed. Edit variants share
 * GetEditingParameters, creation variants share GetCreationParameters and copy variants share
 * GetCopyingParameters. After a save, the view model calls RefetchItems only when
 * RefetchItemsOnSave is true.
 */
using System;
using System.Collections.Generic;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Procedures.Attachment;
using MessagePack;
using Newtonsoft.Json;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Interop;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.ViewModels
{
	public partial class ScheduleEditViewModel
	{
		/// <summary>
		/// MessagePack writes these integer tags into the serialized data to pick the concrete type
		/// when reading it back, so renumbering or reusing a tag makes saved state decode as a
		/// different variant; each concrete class passed here must carry one tag.
		/// </summary>
		[Union(0, typeof(EditorParameters.NormalScheduleEdit))]
		[Union(1, typeof(EditorParameters.AnomalyScheduleEdit))]
		[Union(2, typeof(EditorParameters.RoutineScheduleEdit))]
		[Union(3, typeof(EditorParameters.CalendarProviderScheduleEdit))]
		[Union(4, typeof(EditorParameters.Create))]
		[Union(5, typeof(EditorParameters.StampCreate))]
		[Union(6, typeof(EditorParameters.NormalScheduleCopy))]
		[Union(7, typeof(EditorParameters.AnomalyScheduleCopy))]
		[Union(8, typeof(EditorParameters.RoutineScheduleCopy))]
		[Union(9, typeof(EditorParameters.CalendarProviderScheduleCopy))]
		[Union(10, typeof(EditorParameters.ReturnFromStampPlacement))]
		[Union(11, typeof(EditorParameters.FromIntent))]
		public interface IEditorParameters
		{
			/// <summary>
			/// InitializeAsync copies this into the view model's FocusOperation unless
			/// OverrideFocusOperation was called first, in which case the override wins.
			/// </summary>
			CalendarItemCreationFocusOperation InitialFocusOperation { get; }

			/// <summary>
			/// After SaveWithScopeAsync or ExecuteSave finishes, RefetchItems is called only when
			/// this is true; of the variants here, only CalendarProviderScheduleEdit can make it
			/// true, through its serialized setting.
			/// </summary>
			bool RefetchItemsOnSave { get; }
		}

		/// <summary>
		/// Kept private so only the variants in this class can build editors; CreateEditorAsync
		/// throws ArgumentException for an IEditorParameters that does not implement it.
		/// </summary>
		private interface IInternalEditorParameters : IEditorParameters
		{
			/// <summary>
			/// Called inside Task.Run by CreateEditorAsync, so it runs off the calling thread;
			/// variants that look up a source item throw when the item is missing.
			/// </summary>
			ScheduleEditor CreateEditor([NotNull] ScheduleDisplayTexts displayTexts);

			/// <summary>
			/// Invoked after a completed save, and only when RefetchItemsOnSave is true; most
			/// variants leave it empty.
			/// </summary>
			void RefetchItems();
		}

		/// <summary>
		/// 予定編集画面作成用の情報を提供します。
		/// </summary>
		public static class EditorParameters
		{
			#region Base

			/// <summary>
			/// Used by the four edit variants; attachments already on the schedule are wrapped as
			/// LoadedAttachmentFile, whereas copying wraps them as CopiedAttachmentFile.
			/// </summary>
			private static ScheduleEditor.IEditingParameters GetEditingParameters(ScheduleDisplayTexts displayTexts) =>
				new ScheduleEditingParameters(displayTexts,
					attachmentFileFactory: x => new LoadedAttachmentFile(x));

			#endregion

			#region ICreationParameters / ICopyingParameters

			/// <summary>
			/// Shared by Create, StampCreate, ReturnFromStampPlacement and FromIntent; no
			/// attachment factory is involved because a new schedule starts from no source
			/// attachments.
			/// </summary>
			private static ScheduleEditor.ICreationParameters GetCreationParameters(ScheduleDisplayTexts displayTexts) =>
				new CreationParameters(displayTexts);

			/// <summary>
			/// Shared by the four copy variants.
			/// </summary>
			private static ScheduleEditor.ICopyingParameters GetCopyingParameters(ScheduleDisplayTexts displayTexts) =>
				new CopyingParameters(displayTexts);

			class CreationParameters : ScheduleEditor.ICreationParameters
			{
				public ScheduleDisplayTexts DisplayTexts { get; }

				/// <summary>
				/// Read from AndroidExternalCalendarService on every access rather than captured at
				/// construction, so the editor sees the creators available at that moment.
				/// </summary>
				public IReadOnlyDictionary<ExternalCalendarType, IExternalScheduleCreator> ExternalScheduleEditors
					=> AndroidExternalCalendarService.AvailableScheduleCreators;

				public CreationParameters(ScheduleDisplayTexts displayTexts)
				{
					DisplayTexts = displayTexts;
				}
			}

			class CopyingParameters : ScheduleEditor.ICopyingParameters
			{
				public ScheduleDisplayTexts DisplayTexts { get; }

				public IReadOnlyDictionary<ExternalCalendarType, IExternalScheduleCreator> ExternalScheduleEditors
					=> AndroidExternalCalendarService.AvailableScheduleCreators;

				/// <summary>
				/// Each attachment of the copied source item is wrapped as a CopiedAttachmentFile.
				/// </summary>
				public Func<AttachmentFileListItem, IAttachmentFile> AttachmentFileFactory { get; } =
					x => new CopiedAttachmentFile(x);

				public CopyingParameters(ScheduleDisplayTexts displayTexts)
				{
					DisplayTexts = displayTexts;
				}
			}

			#endregion

			#region IEditParameters
			/// <summary>
			/// <see cref="Schedule" /> の編集画面を作成します。
			/// </summary>
			[MessagePackObject]
			public class NormalScheduleEdit : IEditEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// 予定の ID。
				/// </summary>
				[Key(0)]
				public ClientScheduleId Id { get; set; }

				/// <summary>
				/// Not serialized: the value is fixed by the type, so after a restore it comes from
				/// the type again, not from stored bytes.
				/// </summary>
				[IgnoreMember]
				public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public NormalScheduleEdit()
				{
				}

				/// <summary>
				/// The id is the only serialized state; the schedule itself is loaded only when
				/// CreateEditor runs.
				/// </summary>
				public NormalScheduleEdit(ClientScheduleId id)
				{
					Id = id;
				}

				/// <summary>
				/// Hands the id to ScheduleEditor.Edit along with the shared editing parameters;
				/// any lookup of the schedule happens inside Edit.
				/// </summary>
				ScheduleEditor IInternalEditorParameters.CreateEditor(ScheduleDisplayTexts displayTexts) =>
					ScheduleEditor.Edit(Id, GetEditingParameters(displayTexts));

				/// <summary>
				/// Nothing to refetch, since RefetchItemsOnSave is always false for this type.
				/// </summary>
				void IInternalEditorParameters.RefetchItems() { }
			}

			/// <summary>
			/// <see cref="RoutineScheduleItem" /> の編集画面を作成します。
			/// </summary>
			[MessagePackObject]
			public class RoutineScheduleEdit : IEditEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// <see cref="Routine" /> の ID。
				/// </summary>
				[Key(0)]
				public ClientRoutineId Id { get; set; }

				/// <summary>
				/// リピート順の ID。
				///
				/// マイスケジュールのリピートイベントで使います。
				/// </summary>
				[Key(1)]
				public RepeatOrder RepeatOrder { get; set; }

				[IgnoreMember]
				public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public RoutineScheduleEdit()
				{
				}

				/// <summary>
				/// Both values are needed because the id names the routine and the repeat order
				/// picks one occurrence of it.
				/// </summary>
				public RoutineScheduleEdit(ClientRoutineId id, RepeatOrder repeatOrder)
				{
					Id = id;
					RepeatOrder = repeatOrder;
				}

				/// <summary>
				/// Passes the repeat order so the editor opens the chosen occurrence rather than
				/// the routine as a whole.
				/// </summary>
				ScheduleEditor IInternalEditorParameters.CreateEditor(ScheduleDisplayTexts displayTexts) =>
					ScheduleEditor.Edit(Id, RepeatOrder, GetEditingParameters(displayTexts));

				void IInternalEditorParameters.RefetchItems() { }
			}

			/// <summary>
			/// <see cref="AnomalySchedule" /> の編集画面を作成します。
			/// </summary>
			[MessagePackObject]
			public class AnomalyScheduleEdit : IEditEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// <see cref="AnomalyRoutine" /> の ID。
				/// </summary>
				[Key(0)]
				public ClientAnomalyRoutineId Id { get; set; }

				[IgnoreMember]
				public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public AnomalyScheduleEdit()
				{
				}

				public AnomalyScheduleEdit(ClientAnomalyRoutineId id)
				{
					Id = id;
				}

				ScheduleEditor IInternalEditorParameters.CreateEditor(ScheduleDisplayTexts displayTexts) =>
					ScheduleEditor.Edit(Id, GetEditingParameters(displayTexts));

				void IInternalEditorParameters.RefetchItems() { }
			}

			/// <summary>
			/// <see cref="CalendarProviderSchedule" /> の編集画面を作成します。
			/// </summary>
			[MessagePackObject]
			public class CalendarProviderScheduleEdit : IEditEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// <see cref="ExternalSchedule" /> の ID。
				/// </summary>
				[Key(0)]
				public CalendarProviderInstanceIdentifier Id { get; set; }

				/// <summary>
				/// Not serialized, so an edit of a provider schedule always starts with focus
				/// cleared.
				/// </summary>
				[IgnoreMember]
				public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

				/// <summary>
				/// 保存操作の実行後にサーバーから予定の一覧を再取得するかどうか。
				/// </summary>
				[Key(1)]
				public bool RefetchItemsOnSave { get; set; }

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public CalendarProviderScheduleEdit()
				{
				}

				/// <summary>
				/// Unlike the other edit variants, the caller decides whether a save should trigger
				/// a refetch, and that choice survives serialization under key 1.
				/// </summary>
				public CalendarProviderScheduleEdit(CalendarProviderInstanceIdentifier id, bool refetchItemsOnSave)
				{
					Id = id;
					RefetchItemsOnSave = refetchItemsOnSave;
				}

				ScheduleEditor IInternalEditorParameters.CreateEditor(ScheduleDisplayTexts displayTexts)
				{
					// Fetched from the device calendar provider at editor creation, not at
					// construction, so the editor sees the current provider data.
					var original = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.GetSchedule(Id);
					// A missing schedule yields null and fails this type test too, so null and
					// read-only schedules both reach the exception below.
					if (!(original is WritableCalendarProviderSchedule writable))
					{
						throw new InvalidOperationException($"{Id} は編集可能な予定ではありません。");
					}

					// Wraps the writable schedule so ScheduleEditor can change it through the
					// provider.
					var externalEditor = new CalendarProviderScheduleEditor(writable);

					return ScheduleEditor.Edit(externalEditor, GetEditingParameters(displayTexts));
				}

				/// <summary>
				/// Reloads every item from the calendar provider source so views show the saved
				/// change.
				/// </summary>
				void IInternalEditorParameters.RefetchItems() =>
					ExternalCalendarHelper.RefetchAllExternalItems<CalendarProviderCalendarItemProvider>();
			}
			#endregion

			#region ICreationParameters
			/// <summary>
			/// 予定の作成画面（ホーム画面に表示するタイプの作成画面）を作成します。
			/// </summary>
			[MessagePackObject]
			public class Create : ICreateEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// 予定を終日設定にするかどうか。
				/// </summary>
				[Key(0)]
				public bool IsAllday { get; set; }

				/// <summary>
				/// 予定の開始日時。
				/// </summary>
				[Key(1)]
				public UserDateTime StartsAt { get; set; }

				/// <summary>
				/// 予定の終了日時。
				/// </summary>
				[Key(2)]
				public UserDateTime EndsAt { get; set; }

				/// <summary>
				/// 予定の新規作成画面が強制する、編集画面の表示直後に实施すべきフォーカス操作。
				/// </summary>
				[Key(3)]
				public CalendarItemCreationFocusOperation InitialFocusOperation { get; set; }

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public Create()
				{
				}

				/// <summary>
				/// The term is split into StartsAt and EndsAt because those are stored under
				/// separate keys; CreateEditor joins them again. hasInitialFocus true gives
				/// TitleFocus, false gives ClearFocus.
				/// </summary>
				public Create(bool isAllday, EditorScheduleTerm term, bool hasInitialFocus)
				{
					IsAllday = isAllday;
					StartsAt = term.StartsAt;
					EndsAt   = term.EndsAt;

					InitialFocusOperation = hasInitialFocus
						? CalendarItemCreationFocusOperation.TitleFocus
						: CalendarItemCreationFocusOperation.ClearFocus;
				}

				/// <summary>
				/// Always passes true, so a creation started from the calendar opens with the title
				/// focused.
				/// </summary>
				public static Create FromCalendarItemCreation(CalendarItemCreation calendarItemCreation) =>
					new Create(
						calendarItemCreation.IsAllday,
						calendarItemCreation.Term,
						true);

				/// <summary>
				/// The editor gets only the all-day flag and the term; other fields keep the
				/// editor's defaults.
				/// </summary>
				ScheduleEditor IInternalEditorParameters.CreateEditor(ScheduleDisplayTexts displayTexts) =>
					ScheduleEditor.Create(
						isAllday: IsAllday,
						term: new EditorScheduleTerm(StartsAt, EndsAt),
						parameters: GetCreationParameters(displayTexts));

				void IInternalEditorParameters.RefetchItems() { }
			}

			/// <summary>
			/// <see cref="Stamp" /> から予定の作成画面を作成します。
			/// </summary>
			[MessagePackObject]
			public class StampCreate : ICreateEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// 独立したスタンプの <see cref="ClientStandaloneStampId" /> の ID。
				/// </summary>
				[Key(0)]
				public ClientStandaloneStampId Id { get; set; }

				/// <summary>
				/// Opens with the title focused, since the stamp supplies the rest of the new
				/// schedule.
				/// </summary>
				[IgnoreMember]
				public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.TitleFocus;

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public StampCreate()
				{
				}

				public StampCreate(ClientStandaloneStampId standaloneStampId)
				{
					Id = standaloneStampId;
				}

				ScheduleEditor IInternalEditorParameters.CreateEditor(ScheduleDisplayTexts displayTexts)
				{
					// The id is looked up only when the editor is built, so a stamp deleted after
					// these parameters were saved causes the exception below.
					var stamp = Garvivik.Client.Logics.Domains.Calendar.Stamp.GetOrNull(new StampIdKey(Id));
					if (stamp == null) throw new ArgumentException($"StandaloneStampId {Id} に一致するスタンプは見つかりませんでした。");

					return ScheduleEditor.Create(stamp, GetCreationParameters(displayTexts));
				}

				void IInternalEditorParameters.RefetchItems() { }
			}

			/// <summary>
			/// 予定のスタンプを作成し、再度予定の作成に戻ります。
			/// </summary>
			[MessagePackObject]
			public class ReturnFromStampPlacement : ICreateEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// A full snapshot of an earlier editing session; CreateEditor reads its
				/// IntermediateData without a null check, so that part must be set.
				/// </summary>
				[Key(0)]
				public SerializableData SerializableData { get; set; }

				/// <summary>
				/// Stored under key 1, unlike most variants, so the focus chosen when leaving for
				/// stamp placement is kept.
				/// </summary>
				[Key(1)]
				public CalendarItemCreationFocusOperation InitialFocusOperation { get; set; }

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public ReturnFromStampPlacement()
				{
				}

				public ReturnFromStampPlacement(SerializableData serializableData, bool hasInitialFocus)
				{
					SerializableData = serializableData;

					InitialFocusOperation = hasInitialFocus
						? CalendarItemCreationFocusOperation.TitleFocus
						: CalendarItemCreationFocusOperation.ClearFocus;
				}

				/// <summary>
				/// Builds a plain creation editor first, then restores the snapshot onto it. The
				/// restore step writes the dates and all-day flag again and also sets the calendar,
				/// label, reminders, routine, attachments and detail state, so leaving it out would
				/// lose everything except the term.
				/// </summary>
				public ScheduleEditor CreateEditor(ScheduleDisplayTexts displayTexts)
				{
					var term = new EditorScheduleTerm(SerializableData.IntermediateData.StartsAt, SerializableData.IntermediateData.EndsAt);

					var editor = ScheduleEditor.Create(
						isAllday: SerializableData.IntermediateData.IsAllday,
						term: term,
						parameters: GetCreationParameters(displayTexts));

					SerializableData.IntermediateData.RestoreToEditor(editor);
					return editor;
				}

				void IInternalEditorParameters.RefetchItems() { }
			}
			#endregion

			#region ICopyingParameters
			/// <summary>
			/// <see cref="Schedule" /> の複製画面を作成します。
			/// </summary>
			[MessagePackObject]
			public class NormalScheduleCopy : ICreateEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// 予定の ID。
				/// </summary>
				[Key(0)]
				public ClientScheduleId Id { get; set; }

				[IgnoreMember]
				public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public NormalScheduleCopy()
				{
				}

				public NormalScheduleCopy(ClientScheduleId id)
				{
					Id = id;
				}

				public ScheduleEditor CreateEditor(ScheduleDisplayTexts displayTexts)
				{
					// A schedule that no longer exists ends the copy with
					// InvalidOperationException.
					var original = Schedule.GetOrNull(Id) ??
						throw new InvalidOperationException($"{Id} の予定が見つかりませんでした。");

					return ScheduleEditor.CopyFrom(original, GetCopyingParameters(displayTexts));
				}

				void IInternalEditorParameters.RefetchItems() { }
			}

			/// <summary>
			/// <see cref="RoutineScheduleItem" /> の複製画面を作成します。
			/// </summary>
			[MessagePackObject]
			public class RoutineScheduleCopy : ICreateEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// <see cref="Routine" /> の ID。
				/// </summary>
				[Key(0)]
				public ClientRoutineId Id { get; set; }

				/// <summary>
				/// リピート順の ID。
				///
				/// マイスケジュールのリピートイベントで使います。
				/// </summary>
				[Key(1)]
				public RepeatOrder RepeatOrder { get; set; }

				[IgnoreMember]
				public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public RoutineScheduleCopy()
				{
				}

				public RoutineScheduleCopy(ClientRoutineId id, RepeatOrder repeatOrder)
				{
					Id = id;
					RepeatOrder = repeatOrder;
				}

				ScheduleEditor IInternalEditorParameters.CreateEditor(ScheduleDisplayTexts displayTexts)
				{
					// An item that exists but is not a RoutineScheduleItem becomes null through
					// the as cast and throws the same exception as a missing one.
					var original = Garvivik.Client.Logics.Domains.Calendar.Routine.GetItemOrNull(Id, RepeatOrder) as RoutineScheduleItem ??
						throw new InvalidOperationException($"{Id} {RepeatOrder} の予定が見つかりませんでした。");

					return ScheduleEditor.CopyFrom(original, GetCopyingParameters(displayTexts));
				}

				void IInternalEditorParameters.RefetchItems() { }
			}

			/// <summary>
			/// <see cref="AnomalyScheduleItem" /> の複製画面を作成します。
			/// </summary>
			[MessagePackObject]
			public class AnomalyScheduleCopy : ICreateEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// <see cref="AnomalyRoutine" /> の ID。
				/// </summary>
				[Key(0)]
				public ClientAnomalyRoutineId Id { get; set; }

				[IgnoreMember]
				public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public AnomalyScheduleCopy()
				{
				}

				public AnomalyScheduleCopy(ClientAnomalyRoutineId id)
				{
					Id = id;
				}

				ScheduleEditor IInternalEditorParameters.CreateEditor(ScheduleDisplayTexts displayTexts)
				{
					// The result is cast to AnomalySchedule; any other item type is treated as not
					// found.
					var original = Garvivik.Client.Logics.Domains.Calendar.Routine.GetItemOrNull(Id) as AnomalySchedule ??
						throw new InvalidOperationException($"{Id} の予定が見つかりませんでした。");

					return ScheduleEditor.CopyFrom(original, GetCopyingParameters(displayTexts));
				}

				void IInternalEditorParameters.RefetchItems() { }
			}

			/// <summary>
			/// <see cref="CalendarProviderSchedule" /> の複製画面を作成します。
			/// </summary>
			[MessagePackObject]
			public class CalendarProviderScheduleCopy : ICreateEditorParameters, IInternalEditorParameters
			{
				/// <summary>
				/// <see cref="ExternalSchedule" /> の ID。
				/// </summary>
				[Key(0)]
				public CalendarProviderInstanceIdentifier Id { get; set; }

				[IgnoreMember]
				public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public CalendarProviderScheduleCopy()
				{
				}

				public CalendarProviderScheduleCopy(CalendarProviderInstanceIdentifier id)
				{
					Id = id;
				}

				ScheduleEditor IInternalEditorParameters.CreateEditor(ScheduleDisplayTexts displayTexts)
				{
					// Only null is checked here; the IExternalSchedule cast below throws
					// InvalidCastException for a schedule that does not implement it.
					var original = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.GetSchedule(Id) ??
						throw new InvalidOperationException($"{Id} の予定が見つかりませんでした。");

					return ScheduleEditor.CopyFrom((IExternalSchedule)original, GetCopyingParameters(displayTexts));
				}

				/// <summary>
				/// Reloads every item from the calendar provider source.
				/// </summary>
				void IInternalEditorParameters.RefetchItems() =>
					ExternalCalendarHelper.RefetchAllExternalItems<CalendarProviderCalendarItemProvider>();
			}
			#endregion

			#region IExportedParameters
			/// <summary>
			/// インテントから受け取った情報から予定の作成画面を作成します。
			/// </summary>
			[MessagePackObject]
			public class FromIntent : ICreateEditorParameters, IInternalEditorParameters
			{
				[Key(0)]
				public bool IsAllday { get; set; }

				[Key(1)]
				public UserDateTime StartsAt { get; set; }

				[Key(2)]
				public UserDateTime EndsAt { get; set; }

				/// <summary>
				/// Title, Location and Comment are stored as passed in and handed unchanged to
				/// ScheduleEditor.Create.
				/// </summary>
				[Key(3)]
				public string Title { get; set; }

				[Key(4)]
				public string Location { get; set; }

				[Key(5)]
				public string Comment { get; set; }

				[IgnoreMember]
				public CalendarItemCreationFocusOperation InitialFocusOperation => CalendarItemCreationFocusOperation.ClearFocus;

				[IgnoreMember]
				public bool RefetchItemsOnSave => false;

				/// <summary>
				/// シリアライザー専用です。
				/// </summary>
				[UsedImplicitly]
				[Obsolete("シリアライザー専用です。", true)]
				public FromIntent()
				{
				}

				/// <summary>
				/// Leaves Title, Location and Comment unset; FromCalendarItemCreation fills them
				/// through an object initializer.
				/// </summary>
				public FromIntent(bool isAllday, EditorScheduleTerm term)
				{
					IsAllday = isAllday;
					StartsAt = term.StartsAt;
					EndsAt = term.EndsAt;
				}

				/// <summary>
				/// The focus is not taken from the creation request: InitialFocusOperation for this
				/// type is always ClearFocus.
				/// </summary>
				public static FromIntent FromCalendarItemCreation(CalendarItemCreation calendarItemCreation, string title, string location, string comment) =>
					new FromIntent(calendarItemCreation.IsAllday, calendarItemCreation.Term)
					{
						Title    = title,
						Location = location,
						Comment  = comment,
					};

				/// <summary>
				/// Unlike Create, this also seeds the title, location and comment received from the
				/// intent.
				/// </summary>
				ScheduleEditor IInternalEditorParameters.CreateEditor(ScheduleDisplayTexts displayTexts) =>
					ScheduleEditor.Create(
						isAllday: IsAllday,
						term: new EditorScheduleTerm(StartsAt, EndsAt),
						title: Title,
						location: Location,
						comment: Comment,
						parameters: GetCreationParameters(displayTexts));

				/// <summary>
				/// Reloads every item from the calendar provider source when called.
				/// </summary>
				void IInternalEditorParameters.RefetchItems() =>
					ExternalCalendarHelper.RefetchAllExternalItems<CalendarProviderCalendarItemProvider>();
			}
			#endregion
		}
	}
}
