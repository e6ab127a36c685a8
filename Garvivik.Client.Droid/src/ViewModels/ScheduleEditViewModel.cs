using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Client.Droid.Attachment;
using LogicResult = Garvivik.Client.Logics.LogicResult;
using Stamp = Garvivik.Client.Logics.Domains.Calendar.Stamp;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Interop;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
	/// <summary>
	/// 予定の編集画面の ViewModel を提供します。
	/// </summary>
	public partial class ScheduleEditViewModel :
		MessagePackViewModelBase<ScheduleEditViewModel.SerializableData>,
		ICalendarItemCreationTargetViewModel
	{
		#region プロパティ

		/// <summary>
		/// Holds the templates consulted by CanCreateNewTemplateAsync; it is kept for the life of
		/// the view model rather than created per call.
		/// </summary>
		private readonly ScheduleTemplateManagement _scheduleTemplateManagement = new ScheduleTemplateManagement();
		/// <summary>
		/// Holds the subscription to the current editor's ProviderChanged; assigning a new one
		/// disposes the previous, so a replaced editor stops updating the properties.
		/// </summary>
		private readonly SerialDisposable                  _editorDisposable            = new SerialDisposable();
		private readonly LabelSelection                    _labelSelection              = new LabelSelection();
		/// <summary>
		/// Starts empty and is refilled from the editor after every add or remove, so the view
		/// never sees the editor's mutable list directly.
		/// </summary>
		private readonly ReactiveProperty<IReadOnlyList<IIntermediateAttachmentFile>> _attachmentFiles = new ReactiveProperty<IReadOnlyList<IIntermediateAttachmentFile>>(Array.Empty<IIntermediateAttachmentFile>());
		/// <summary>
		/// Stays false until UpdateProperties finds the Attached flag in the editor's available
		/// properties.
		/// </summary>
		private readonly ReactiveProperty<bool> _canEditAttachmentFile = new ReactiveProperty<bool>(false);

		/// <inheritdoc />
		public IReadOnlyReactiveProperty<ScheduleEditProperties> AvailableProperties => _availableProperties;

		/// <summary>
		/// 編集モードであることを示す値を取得します。
		/// </summary>
		public bool IsEdit => _editor?.IsEdit ?? false;

		/// <summary>
		/// 入力値が変更されていることを示す値を取得します。
		/// </summary>
		public bool IsDirty => _editor?.IsDirty ?? false;

		/// <summary>
		/// 添付ファイルを編集できることを示す <see cref="IReadOnlyReactiveProperty" /> を提供します。
		/// </summary>
		public IReadOnlyReactiveProperty<bool> CanEditAttachmentFile => _canEditAttachmentFile;

		/// <inheritdoc />
		public IReadOnlyReactiveProperty<bool> CanSave => _editor?.CanSave;

		/// <summary>
		/// 予定の名前の <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReactiveProperty<string> Title => _editor?.Title;

		/// <summary>
		/// 予定のスタンプの <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReadOnlyReactiveProperty<Stamp> Stamp => _editor?.Stamp;

		/// <summary>
		/// 予定の日時範囲の <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReadOnlyReactiveProperty<EditorScheduleTerm> DateTimes => _editor?.DateTimes;

		/// <summary>
		/// 予定の終日設定の <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReadOnlyReactiveProperty<bool> IsAllday => _editor?.IsAllday;

		/// <summary>
		/// 予定が含まれるカレンダーの属性を含んだ <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReadOnlyReactiveProperty<IWritableCalendar> Calendar => _editor?.Calendar;

		/// <summary>
		/// 予定のラベルの <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReadOnlyReactiveProperty<CalendarLabel> Label => _editor?.Label;

		/// <summary>
		/// 予定のリマインダーの <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> Reminders => _editor?.Reminders;

		/// <summary>
		/// 予定の繰り返しの <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReadOnlyReactiveProperty<RoutineParameters> Routine => _editor?.Routine;

		/// <summary>
		/// 予定の場所の <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReactiveProperty<string> Location => _editor?.Location;

		/// <summary>
		/// 予定のコメントの <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReactiveProperty<string> Comment => _editor?.Comment;

		/// <summary>
		/// 予定に添付されているファイルの <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReadOnlyReactiveProperty<IReadOnlyList<IIntermediateAttachmentFile>> AttachmentFiles => _attachmentFiles;

		/// <summary>
		/// 予定の詳細設定の開閉状態の <see cref="IReactiveProperty{T}" /> を提供します。
		/// </summary>
		public IReactiveProperty<bool> ShowDetail => _editor?.ShowDetail;

		/// <summary>
		/// 予定の新規作成画面が強制する、編集画面の表示直後に实施すべきフォーカス操作を取得します。
		/// </summary>
		/// <remarks>
		/// この値は、編集画面が Android から再表示された場合は保持されません。
		/// Android から再表示された場合は <see cref="CalendarItemCreationFocusOperation.ClearFocus" /> と見なされます。
		/// </remarks>
		public CalendarItemCreationFocusOperation FocusOperation { get; private set; }

		/// <summary>
		/// テンプレートと履歴を表示するかどうかを取得します。
		/// </summary>
		public bool ShowTemplateHistory { get; private set; }

		#endregion

		#region ICalendarItemCreationTargetViewModel

		/// <inheritdoc />
		public IReactiveProperty<bool> HasTitleFocused { get; } = new ReactiveProperty<bool>(true);

		/// <summary>
		/// The interface exposes only a snapshot of the focus state, while the view binds to the
		/// reactive property of the same name.
		/// </summary>
		bool ICalendarItemCreationTargetViewModel.HasTitleFocused => HasTitleFocused.Value;

		/// <summary>
		/// The state of this view model's editor is restored onto the given target, so the caller
		/// keeps its own instance rather than sharing this one.
		/// </summary>
		ScheduleEditor ICalendarItemCreationTargetViewModel.CopyTo(ScheduleEditor target)
		{
			IntermediateData.FromEditor(_editor).RestoreToEditor(target);
			return target;
		}

		/// <summary>
		/// A task editor cannot take a schedule editor's place, so the shared fields are copied
		/// into the given target instead.
		/// </summary>
		TaskEditor ICalendarItemCreationTargetViewModel.CopyTo(TaskEditor target)
		{
			EditorHelper.CopyStatus(_editor, target);
			return target;
		}

		#endregion

		#region Internal

		/// <summary>
		/// Set by PrepareCoreAsync or CopyStatusAsync and serialized as is, so it must always be
		/// one of the union types registered on IEditorParameters.
		/// </summary>
		private ScheduleEditViewModel.IEditorParameters _editorParameters;
		private ScheduleEditor _editor;
		/// <summary>
		/// Filled by CopyStatusAsync and consumed by InitializeAsync, so state copied before
		/// initialization is restored onto the freshly created editor.
		/// </summary>
		private IntermediateData _preloadedData;
		/// <summary>
		/// Set once OverrideFocusOperation runs, so a later InitializeAsync does not replace the
		/// explicit focus with the parameters' default.
		/// </summary>
		private bool _ignoreFocusOperationInInitialize;
		/// <summary>
		/// Serializes InitializeAsync and CopyStatusAsync so that _preloadedData, _editor and
		/// FocusOperation are never read and written by both at once.
		/// </summary>
		private readonly SemaphoreSlim _preloadedDataLock = new SemaphoreSlim(1, 1);
		private readonly ReactiveProperty<ScheduleEditProperties> _availableProperties = new ReactiveProperty<ScheduleEditProperties>(ScheduleEditProperties.None);

		#endregion

		/// <summary>
		/// <see cref="ScheduleEditViewModel" /> の新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="lifecycle">
		/// この画面の生存期間。
		/// </param>
		public ScheduleEditViewModel(IViewStateLifecycle lifecycle)
			: base(lifecycle)
		{
		}

		/// <summary>
		/// 非同期に初期化の処理を実行します。
		/// </summary>
		/// <param name="editorParameters">
		/// 予定の編集で使うパラメータ。
		/// </param>
		public async Task InitializeAsync(IEditorParameters editorParameters)
		{
			// Awaited before anything else so that a CopyStatusAsync in progress finishes storing
			// _preloadedData first.
			await _preloadedDataLock.WaitAsync();
			try
			{
				if (!_ignoreFocusOperationInInitialize)
				{
					FocusOperation = editorParameters.InitialFocusOperation;
				}

				// Routes through the base class preparation, which ends in PrepareCoreAsync; the
				// preloaded data, if any, is applied on top of the new editor.
				await this.PrepareAsync(new SerializableData
				{
					Parameters = editorParameters,
					IntermediateData = _preloadedData,
				});
				_preloadedData = null;
			}
			finally
			{
				_preloadedDataLock.Release();
			}
		}

		/// <inheritdoc />
		protected override SerializableData GetSerializableData()
		{
			// Saving state is only possible after preparation has created both the editor and its
			// parameters.
			if (_editor == null) throw GetSaveStateBeforePreparedException();
			if (_editorParameters == null) throw GetSaveStateBeforePreparedException();

			// The focus operation is stored with the state, but PrepareCoreAsync does not read it
			// back, so a restored screen keeps whatever FocusOperation was set otherwise.
			return new SerializableData
			{
				Parameters = _editorParameters,
				IntermediateData = IntermediateData.FromEditor(_editor),
				FocusOperation = FocusOperation,
			};
		}

		/// <inheritdoc />
		protected override async Task PrepareCoreAsync(SerializableData data)
		{
			_editorParameters = data.Parameters;
			// Each preparation builds a new editor from the parameters, discarding any editor
			// created earlier by CopyStatusAsync.
			_editor = await CreateEditorAsync(data.Parameters);
			// Restoring after creation means the saved user input overrides whatever the
			// parameters seeded into the editor.
			data.IntermediateData?.RestoreToEditor(_editor);
			// Runs before the subscription below so the properties reflect the restored state
			// immediately rather than waiting for the first ProviderChanged.
			UpdateProperties();

			_editorDisposable.Disposable = _editor.ProviderChanged.Subscribe(_ => UpdateProperties());

			// Editing an existing item opens the detail section and hides templates and history;
			// every creation or copy path shows them.
			if (data.Parameters is IEditEditorParameters)
			{
				// This is set after RestoreToEditor, so for edits it overrides any saved closed
				// state of the detail section.
				_editor.ShowDetail.Value = true;
				ShowTemplateHistory = false;
			}
			else
			{
				ShowTemplateHistory = true;
			}
		}

		/// <summary>
		/// <see cref="FocusOperation" /> による操作要求を受け取り、フォーカスの操作が完了したことを通知します。
		/// </summary>
		public void NotifyFocusApplied()
		{
			// Once the view has applied the requested focus it is reset, so reshowing the view
			// does not repeat it.
			FocusOperation = CalendarItemCreationFocusOperation.Nothing;
		}

		/// <summary>
		/// <see cref="FocusOperation" /> の値をオーバーライドします。
		/// </summary>
		/// <param name="focusOperation">
		/// 適用するフォーカス操作。
		/// </param>
		public void OverrideFocusOperation(CalendarItemCreationFocusOperation focusOperation)
		{
			// The override must win over InitializeAsync even when it is called first, hence the
			// flag.
			_ignoreFocusOperationInInitialize = true;
			FocusOperation = focusOperation;
		}

		/// <summary>
		/// 予定のテンプレートの情報を非同期に取得します。
		/// </summary>
		public Task<(IReadOnlyList<ScheduleTemplateItem> templateItems, IReadOnlyList<ScheduleHistoryItemBase> historyItems)> GetTemplateAndHistoryItemsAsync()
			=> Task.Run(() =>
			{
				// Runs on a worker thread; template and history lookups are done sequentially
				// inside the same task.
				var templateProcess = new ScheduleTemplate();
				var templateItems = templateProcess.GetAvailableTemplates();

				var historyProcess = new ScheduleHistory();
				var historyItems = historyProcess.GetHistories();

				return (templateItems, historyItems);
			});

		/// <summary>
		/// 予定のテンプレートを適用します。
		/// </summary>
		/// <param name="templateId">
		/// 適用するテンプレートのID。
		/// </param>
		public Task ApplyTemplateAsync(ClientScheduleTemplateId templateId)
			=> Task.Run(() =>
			{
				var process = new ScheduleTemplate();
				var item = process.GetTemplate(templateId);
				// The template is applied to the editor from the worker thread; _editor must
				// already be prepared.
				_editor.ApplyTemplate(item);
			});

		/// <summary>
		/// 予定の履歴を適用します。
		/// </summary>
		public Task ApplyHistoryAsync(ClientUserScheduleHistoryId? historyId, ClientUserExternalScheduleHistoryId? externalHistoryId)
			=> Task.Run(() =>
			{
				var process = new ScheduleHistory();
				// A user history id takes precedence over an external one; when both are null
				// nothing is applied.
				ScheduleHistoryItemBase item = historyId != null
					? process.GetHistory(historyId.Value)
					: externalHistoryId != null
						? process.GetHistory(externalHistoryId.Value)
						: null;
				if (item == null) return;

				_editor.ApplyHistory(item);
			});

		/// <summary>
		/// 予定の終日設定を変更します。
		/// </summary>
		/// <param name="isAllday">
		/// 予定が終日設定に設定されているかどうか。
		/// </param>
		public void ChangeIsAllday(bool isAllday)
		{
			// Unlike most operations here, this one does nothing when the editor is not yet
			// prepared.
			_editor?.ChangeIsAllday(isAllday);
		}

		/// <summary>
		/// 予定のカレンダーを変更できるかどうかを確認します。
		/// </summary>
		/// <returns>
		/// 処理の結果。
		/// </returns>
		public LogicResult CanChangeCalendar()
		{
			return _editor.GetCanChangeCalendar();
		}

		/// <summary>
		/// 予定のカレンダーを変更します。
		/// </summary>
		/// <param name="type">
		/// カレンダーの種類。
		/// </param>
		/// <param name="id">
		/// カレンダーのID。
		/// </param>
		/// <returns>
		/// 処理の結果。
		/// </returns>
		public LogicResult ChangeCalendar(CalendarType type, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> id)
		{
			return _editor.ChangeCalendar(type, id);
		}

		/// <summary>
		/// 予定のラベルを変更できるかどうかを確認し、できる場合は予定のカレンダーのIDを返します。
		/// </summary>
		/// <returns>
		/// 処理の結果。
		/// </returns>
		public LogicResult<ClientCalendarId> CanChangeLabel()
		{
			return _editor.GetCanChangeLabel();
		}

		/// <summary>
		/// 予定のラベルを変更します。
		/// </summary>
		/// <param name="id">
		/// ラベルの定義ID。
		/// </param>
		/// <returns>
		/// 処理の結果。
		/// </returns>
		public LogicResult ChangeLabel(ClientCalendarLabelDefinitionId id)
		{
			return _editor.ChangeLabel(id);
		}

		/// <summary>
		/// 予定の繰り返しルールを変更できるかどうかを確認します。
		/// </summary>
		/// <returns>
		/// 処理の結果。
		/// </returns>
		public LogicResult CanChangeRoutine()
		{
			return _editor.GetCanChangeRoutine();
		}

		/// <summary>
		/// 予定の繰り返しルールを変更します。
		/// </summary>
		/// <param name="parameters">
		/// 繰り返しルールの情報。
		/// </param>
		/// <returns>
		/// 処理の結果。
		/// </returns>
		public LogicResult ChangeRoutine(RoutineParameters parameters)
		{
			return _editor.ChangeRoutine(parameters);
		}

		/// <summary>
		/// 予定のリマインダーの値を設定します。
		/// </summary>
		/// <param name="reminders">
		/// リマインダーの値のリスト。
		/// </param>
		public void ChangeReminders(IReadOnlyList<ReminderSelection> reminders)
		{
			// The list is turned into a sorted set, so duplicates collapse and the order given by
			// the caller is not kept.
			_editor.ChangeReminders(reminders.ToImmutableSortedSet());
		}

		/// <summary>
		/// 予定に新しい添付ファイルを追加します。
		/// </summary>
		/// <param name="attachmentFiles">
		/// 予定に添付するファイルのリスト。
		/// </param>
		public void AddAttachmentFiles(IEnumerable<IIntermediateAttachmentFile> attachmentFiles)
		{
			foreach (var file in attachmentFiles)
			{
				_editor.AttachmentFiles.Add(file);
			}

			// Only entries implementing IIntermediateAttachmentFile are exposed; other attachment
			// kinds stay in the editor but are left out of this list.
			_attachmentFiles.Value = _editor.AttachmentFiles.OfType<IIntermediateAttachmentFile>().ToArray();
		}

		/// <summary>
		/// 予定に設定されている添付ファイルを削除します。
		/// </summary>
		/// <param name="attachmentFile">
		/// 削除する添付ファイルの情報。
		/// </param>
		public void RemoveAttachmentFile(IIntermediateAttachmentFile attachmentFile)
		{
			_editor.AttachmentFiles.Remove(attachmentFile);
			_attachmentFiles.Value = _editor.AttachmentFiles.OfType<IIntermediateAttachmentFile>().ToArray();
		}

		/// <summary>
		/// 予定の保存操作を要求します。
		/// </summary>
		/// <returns>
		/// 予定の保存操作。
		/// </returns>
		public LogicResult<IScheduleSave> RequestSave()
		{
			return _editor.RequestSave();
		}

		/// <summary>
		/// スコープを指定して予定の保存操作を行います。
		/// </summary>
		/// <param name="scope">
		/// 予定の保存操作で使うスコープ。
		/// </param>
		public async Task<LogicResult<ScheduleEditor.SaveResult>> SaveWithScopeAsync(RoutineApplicableScope scope)
		{
			// The scope is chosen from the save request; an unavailable scope returns a failure
			// instead of falling back to another scope.
			var requestResult = RequestSave();

			if (!requestResult.IsSucceeded)
			{
				// The failure carries the request's own message and a default SaveResult.
				return LogicResult.Failure(requestResult.Message, default(ScheduleEditor.SaveResult));
			}

			// Data はユニオン型ではないので SelectableScheduleSave にキャストする。
			if (!(requestResult.Data is SelectableScheduleSave selectableSave))
			{
				return LogicResult.Failure(GetResourceString(2131755269), default(ScheduleEditor.SaveResult));
			}

			// Picks the first save matching the scope; with no match the null check below reports
			// failure.
			var save = selectableSave.FirstOrDefault(x => x.Scope == scope);

			// どこにも当てはめられないスコープなので失敗。
			if (save == null)
			{
				return LogicResult.Failure(GetResourceString(2131755269), default(ScheduleEditor.SaveResult));
			}

			// The refetch below runs after the save has completed, whatever its outcome.
			var result = await save.Execute();

			// Every registered parameter type implements the internal interface, so this only
			// throws for a type outside the union.
			if ((_editorParameters as IInternalEditorParameters) is not { } editorParameters)
			{
				throw new ArgumentException($"{_editorParameters?.GetType().Name} は {nameof(IInternalEditorParameters)} を実装していません。", nameof(_editorParameters));
			}

			// Only the calendar provider edit can enable this; for all other types the flag is
			// always false.
			if (editorParameters.RefetchItemsOnSave)
			{
				editorParameters.RefetchItems();
			}

			return result;
		}

		/// <summary>
		/// 予定の保存操作を行います。
		/// <paramref name="save" /> がスコープを持つ場合は操作できるスコープで試行するようにしてください。
		/// </summary>
		/// <param name="save">
		/// 予定の保存操作。
		/// <paramref name="save" /> がスコープを持つ場合は保存操作の実体が渡されます。
		/// </param>
		public async Task<LogicResult<ScheduleEditor.SaveResult>> ExecuteSave(SimpleScheduleSave save)
		{
			// The caller is responsible for passing a save whose scope is valid; no scope check
			// happens here.
			var result = await save.Execute();

			if ((_editorParameters as IInternalEditorParameters) is not { } editorParameters)
			{
				throw new ArgumentException($"{_editorParameters?.GetType().Name} は {nameof(IInternalEditorParameters)} を実装していません。", nameof(_editorParameters));
			}

			if (editorParameters.RefetchItemsOnSave)
			{
				editorParameters.RefetchItems();
			}

			return result;
		}

		/// <summary>
		/// 予定の終日設定と日時範囲を変更します。
		/// </summary>
		public LogicResult ChangeDateTimes(bool isAllDay, EditorScheduleTerm term)
		{
			return _editor.ChangeDateTimes(isAllDay, term);
		}

		/// <summary>
		/// このデバイスが利用するリソースから文字列を取得し、予定の編集／作成で使う文字列として表示を作成します。
		/// </summary>
		/// <returns>
		/// 予定の編集／作成で使う文字列の表示を作成するサービス。
		/// </returns>
		private ScheduleDisplayTexts CreateDisplayTexts()
		{
			// Garvivik.Client's ScheduleDisplayTexts holds the field labels of the validation messages only
			// (no title/calendar-name texts), so the editor takes its defaults, as TaskEditViewModel does.
			return ScheduleDisplayTexts.Default;
		}

		/// <summary>
		/// 予定編集画面作成用の情報から作成する、
		/// 編集用の <see cref="ScheduleEditor" /> のインスタンスを非同期に生成します。
		/// </summary>
		/// <param name="editorParameters">
		/// 予定編集画面作成用の情報で使うパラメーター。
		/// <see cref="IInternalEditorParameters" /> を実装していなければ <see cref="ArgumentException" /> を送出します。
		/// </param>
		private Task<ScheduleEditor> CreateEditorAsync(IEditorParameters editorParameters)
		{
			// The cast fails only for a parameter type that is not one of the internal
			// implementations.
			if ((editorParameters as IInternalEditorParameters) is not { } param) throw new ArgumentException($"{editorParameters.GetType().Name} は {nameof(IInternalEditorParameters)} を実装していません。", nameof(editorParameters));

			// Resource strings are read on the calling thread before the editor is built on a
			// worker thread.
			var displayTexts = CreateDisplayTexts();

			// Editor creation may query storage or the device calendar, so it runs off the calling
			// thread.
			return Task.Run(() => param.CreateEditor(displayTexts));
		}

		/// <summary>
		/// ラベルの情報を非同期に取得します。
		/// </summary>
		/// <returns>
		/// カレンダーラベルの選択項目のリスト。
		/// </returns>
		public Task<IReadOnlyList<CalendarLabelSelectionItem>> GetCalendarLabelSelectionsAsync() => Task.Run(() =>
		{
			// When the label cannot be changed, an empty list is returned instead of a failure.
			var com = _editor.GetCanChangeLabel();
			return com.IsSucceeded
				? _labelSelection.GetByCalendarId(com.Data, Label?.Value?.Id)
				: Array.Empty<CalendarLabelSelectionItem>();
		});

		/// <summary>
		/// ラベルのを色作成時に使う色情報を非同期に取得します。
		/// </summary>
		/// <returns>
		/// 初期色です。
		/// 既存の色です。
		/// </returns>
		public Task<(Color initialColor, IReadOnlyList<Color> existsColors)> GetLabelColorForCreationAsync() => Task.Run(() =>
		{
			// A label editor built with null is used only to read the initial and already used
			// colors; nothing is saved.
			var process = new CalendarLabelEdit(null);
			process.Initialize();

			return (
				initialColor: process.InitialColor,
				existsColors: (IReadOnlyList<Color>)process.GetUsedCalendarLabelColors().ToArray());
		});

		/// <summary>
		/// 予定のラベルの作成を非同期に実行します。
		/// </summary>
		/// <param name="name">
		/// 予定のラベル名。
		/// </param>
		/// <param name="color">
		/// 予定のラベルの色。
		/// </param>
		/// <returns>
		/// 作成操作の処理結果。
		/// </returns>
		public Task<LogicResult<ClientCalendarLabelDefinitionId>> CreateCalendarLabelAsync(string name, Color color) => Task.Run(() =>
		{
			// With a null argument this editor creates a new label from the name and color set
			// below.
			var process = new CalendarLabelEdit(null);
			process.Initialize();
			process.CurrentName.Value  = name;
			process.CurrentColor.Value = color;

			return process.Save();
		});

		/// <summary>
		/// 予定テンプレートの作成の可否を非同期に確認します。
		/// </summary>
		/// <returns>
		/// 予定テンプレートを作成できるかどうか。
		/// </returns>
		public Task<bool> CanCreateNewTemplateAsync() => Task.Run(() =>
		{
			var templates = _scheduleTemplateManagement.GetTemplates();
			// The template count is passed in, so the limit is decided by the management object.
			return _scheduleTemplateManagement.CanCreateNew(templates.Count);
		});

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Disposing the serial disposable also ends the current editor's ProviderChanged
			// subscription.
			_editorDisposable.Dispose();
		}

		#region その他

		/// <summary>
		/// シリアライズした状態のこのモデルのデータのクラスを取得します。
		/// </summary>
		/// <returns>
		/// シリアライズした状態のこのモデルのデータのクラスを返します。
		/// </returns>
		public SerializableData UnsafeGetSerializableData()
			=> GetSerializableData();

		/// <summary>
		/// Takes over the editor state from another creation screen; copying from itself does
		/// nothing.
		/// </summary>
		public async Task CopyStatusAsync(ICreateEditorParameters editorParameters, ICalendarItemCreationTargetViewModel from)
		{
			if (from == this) return;

			await _preloadedDataLock.WaitAsync();
			try
			{
				// Only creates an editor when none exists yet, so a second copy reuses the first
				// editor as the target.
				if (_editor == null)
				{
					_editorParameters = editorParameters;
					_editor = await CreateEditorAsync(editorParameters);
				}

				// For a schedule source the source's state is restored onto the existing editor; for
				// a task source the shared fields are copied into the existing editor.
				_editor = from.CopyTo(_editor);
				// The snapshot is kept so a later InitializeAsync can restore the copied state
				// onto the editor it creates.
				_preloadedData = IntermediateData.FromEditor(_editor);
				// Unlike InitializeAsync, this sets the focus even after OverrideFocusOperation;
				// the title or text field is focused depending on where the source had focus.
				FocusOperation = from.HasTitleFocused
					? CalendarItemCreationFocusOperation.TitleFocus
					: CalendarItemCreationFocusOperation.TitleFocus;

				_availableProperties.Value = _editor.AvailableProperties;

				// Only the available properties follow ProviderChanged here; the attachment state
				// is not updated until preparation runs UpdateProperties.
				_editorDisposable.Disposable = _editor.ProviderChanged.Subscribe(_ => _availableProperties.Value = _editor.AvailableProperties);
			}
			finally
			{
				_preloadedDataLock.Release();
			}
		}

		private void UpdateProperties()
		{
			_availableProperties.Value = _editor.AvailableProperties;
			// Attachments can be edited only while the editor reports the Attached property.
			_canEditAttachmentFile.Value = _availableProperties.Value.HasFlag(ScheduleEditProperties.AttachmentFile);
			// When attachments are not available, an empty list is shown even if the editor holds
			// files.
			_attachmentFiles.Value = _canEditAttachmentFile.Value
				? _editor.AttachmentFiles.OfType<IIntermediateAttachmentFile>().ToArray()
				: Array.Empty<IIntermediateAttachmentFile>();
		}

		#endregion
	}
}
