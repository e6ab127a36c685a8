/*
 * Drives the screen that creates a calendar item as either a schedule or a task, keeping the
 * launch arguments and the chosen tab across view-state save and restore. InitializeAsync wraps
 * the arguments in SerializableData and hands it to PrepareAsync, which ends in PrepareCoreAsync.
 * GetSerializableData builds the same pair when state is saved, so the two must stay in step. Each
 * ICreationArgs variant decides which item kinds are offered, builds the schedule and task editor
 * parameters, and records the last used kind. MessagePack union tags and Key numbers fix the saved
 * layout of every variant.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Provider;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using JetBrains.Annotations;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels {
  /// <summary>
  /// Args and CurrentType stay unset until preparation runs. The methods that read Args return
  /// early or return false while it is null, except GetSerializableData, which throws.
  /// </summary>
  public class CalendarItemCreationViewModel : MessagePackViewModelBase<CalendarItemCreationViewModel.SerializableData> {
    public ICreationArgs Args        {get; private set;}
    public CreationType  CurrentType {get; private set;}

    public CalendarItemCreationViewModel(IViewStateLifecycle lifecycle)
        : base(lifecycle) {}

    /// <summary>
    /// The first tab comes from the arguments' own Type, so callers choose it by picking or
    /// building the ICreationArgs variant.
    /// </summary>
    public Task InitializeAsync(ICreationArgs args) {
      return PrepareAsync(new SerializableData {
          Args        = args,
          CurrentType = args.Type
      });
    }

    /// <summary>
    /// The new tab is stored before any check, so CurrentType changes even when the latest-type
    /// save below is skipped.
    /// </summary>
    public void UpdateCurrentType(CreationType type) {
      CurrentType = type;

      if (Args == null) return;

      // The latest type is saved only when AvailableItems holds every CalendarItemCreationType
      // value. Any set without Stamp returns here: ScheduleCopy, TaskCopy, FromIntent, and Create
      // with the stamp unavailable. StampCreate offers only Schedule, so its
      // SaveLatestTypeIfPossible, which throws NotSupportedException, is never reached from this
      // method.
      if (Enum.GetValues(typeof(CalendarItemCreationType)).Cast<CalendarItemCreationType>().Any(x => !Args.AvailableItems.Contains(x))) return;

      // Only two tabs exist, so any tab other than Schedule maps to Task, and Stamp is never
      // recorded from here.
      var latestType = CurrentType == CreationType.Schedule ? CalendarItemCreationType.Schedule : CalendarItemCreationType.Task;
      Args.SaveLatestTypeIfPossible(latestType);
    }

    /// <summary>
    /// Returns true when the tab's editor should restore its state after coming back from stamp
    /// placement, which shows as parameters of the ReturnFromStampPlacement variant. A tab missing
    /// from AvailableItems yields false before its parameters are fetched, so StampCreate's
    /// throwing GetTaskParameters is never called for the Task tab.
    /// </summary>
    public bool IsStateRestoreRequired(CreationType type) {
      if (Args == null) return false;

      switch (type) {
        case CreationType.Schedule: {
          if (!Args.AvailableItems.Contains(CalendarItemCreationType.Schedule)) return false;

          return Args.GetScheduleParameters() is ScheduleEditViewModel.EditorParameters.ReturnFromStampPlacement;
        }
        case CreationType.Task: {
          if (!Args.AvailableItems.Contains(CalendarItemCreationType.Task)) return false;

          return Args.GetTaskParameters() is TaskEditViewModel.EditorParameters.ReturnFromStampPlacement;
        }
        default:
          // Only a CreationType outside the two declared members reaches this, for example one
          // cast from an integer.
          throw new ArgumentOutOfRangeException(nameof(type), type, null);
      }
    }

    /// <summary>
    /// Packs both editors' current serializable data for the stamp placement screen. The all-day
    /// flag and the term come only from the schedule editor's intermediate data, whichever tab is
    /// showing.
    /// </summary>
    public StampPlacementViewModel.CreationState GetCreationState(ScheduleEditViewModel scheduleViewModel, TaskEditViewModel taskViewModel) {
      var scheduleData = scheduleViewModel.UnsafeGetSerializableData();
      var taskData = taskViewModel.UnsafeGetSerializableData();

      var isAllday  = scheduleData.IntermediateData.IsAllday;
      var startsAt  = scheduleData.IntermediateData.StartsAt;
      var endsAt    = scheduleData.IntermediateData.EndsAt;

      return new StampPlacementViewModel.CreationState(isAllday, startsAt, endsAt, scheduleData, taskData);
    }

    /// <summary>
    /// ScheduleCreation is tested as one flag within the set of views whose hint was shown, so
    /// other views' flags do not change the result.
    /// </summary>
    public bool GetIsTutorialShown() {
      var shownViews = GarvivikApplication.Current.PreferencesStorage.GetHintShownOnViews();
      return shownViews.HasFlag(ViewsToShowHint.ScheduleCreation);
    }

    /// <summary>
    /// Marks the ScheduleCreation hint as shown in the same preference that GetIsTutorialShown
    /// reads.
    /// </summary>
    public void UpdateTutorialShown() {
      GarvivikApplication.Current.PreferencesStorage.AddHintShownOnView(ViewsToShowHint.ScheduleCreation);
    }

    protected override SerializableData GetSerializableData() {
      // Saving before InitializeAsync or a restore has set Args is treated as an error, not as an
      // empty save.
      if (Args == null) throw GetSaveStateBeforePreparedException();

      return new SerializableData {
          Args        = Args,
          CurrentType = CurrentType
      };
    }

    /// <summary>
    /// On restore, the saved arguments and tab are assigned directly without calling
    /// UpdateCurrentType, so restoring never writes the latest-type preference.
    /// </summary>
    protected override Task PrepareCoreAsync(SerializableData data) {
      Args        = data.Args;
      CurrentType = data.CurrentType;

      return Task.CompletedTask;
    }

    /// <summary>
    /// The Key numbers are the MessagePack field positions in saved state, so changing them breaks
    /// reading state that was saved earlier.
    /// </summary>
    [MessagePackObject]
    public class SerializableData {
      [Key(0)] public ICreationArgs Args        {get; [UsedImplicitly] set;}
      [Key(1)] public CreationType  CurrentType {get; [UsedImplicitly] set;}
    }

    /// <summary>
    /// MessagePack stores enums by their numeric value by default, so reordering these members
    /// would change what restored state means.
    /// </summary>
    public enum CreationType {
      Schedule,
      Task
    }

    /// <summary>
    /// Each union tag records which variant was saved. A tag must stay bound to its type, and a new
    /// variant needs an unused tag, or restored arguments come back as the wrong type.
    /// </summary>
    [Union(0, typeof(CreationArgs.Create))]
    [Union(1, typeof(CreationArgs.StampCreate))]
    [Union(2, typeof(CreationArgs.ScheduleCopy))]
    [Union(3, typeof(CreationArgs.TaskCopy))]
    [Union(4, typeof(CreationArgs.FromStampPlacement))]
    [Union(5, typeof(CreationArgs.FromIntent))]
    public interface ICreationArgs {
      CreationType                    Type           {get;}
      /// <summary>
      /// These are the item kinds the user may pick. UpdateCurrentType and IsStateRestoreRequired
      /// check this set before calling the methods below, which StampCreate implements by throwing
      /// for kinds it doesn't list.
      /// </summary>
      ImmutableHashSet<CalendarItemCreationType> AvailableItems {get;}

      ScheduleEditViewModel.ICreateEditorParameters      GetScheduleParameters();
      TaskEditViewModel.ICalendarItemCreationEditorParameters GetTaskParameters();

      /// <summary>
      /// Records the kind through an editor that CalendarItemCreationHelper builds from a
      /// CalendarItemCreation.
      /// </summary>
      void SaveLatestTypeIfPossible(CalendarItemCreationType type);
    }

    public static class CreationArgs {
      /// <summary>
      /// Holds a creation from a chosen time range. It keeps only the flat fields of the
      /// CalendarItemCreation and rebuilds that object on demand, so the original creation type is
      /// dropped and every rebuild uses Default.
      /// </summary>
      [MessagePackObject]
      public class Create : ICreationArgs {
        [Key(0)] public CreationType                        Type                 {get; [UsedImplicitly] set;}
        [Key(1)] public bool                                IsAllday             {get; [UsedImplicitly] set;}
        [Key(2)] public UserDateTime                        StartsAt             {get; [UsedImplicitly] set;}
        [Key(3)] public UserDateTime                        EndsAt               {get; [UsedImplicitly] set;}
        [Key(4)] public CalendarItemCreation.StampAvailability IsStampAvailable {get; [UsedImplicitly] set;}

        /// <summary>
        /// Stamp is offered unless the availability is exactly Unavailable. Any other availability
        /// gives three kinds, while Unavailable gives only Schedule and Task.
        /// </summary>
        [IgnoreMember] public ImmutableHashSet<CalendarItemCreationType> AvailableItems => IsStampAvailable != CalendarItemCreation.StampAvailability.Unavailable ? ImmutableHashSet.Create(CalendarItemCreationType.Schedule, CalendarItemCreationType.Task, CalendarItemCreationType.Stamp) : ImmutableHashSet.Create(CalendarItemCreationType.Schedule, CalendarItemCreationType.Task);

        /// <summary>
        /// This parameterless constructor is for MessagePack only. The error-level Obsolete
        /// attribute stops ordinary code from calling it, and the same pattern repeats in each
        /// variant below.
        /// </summary>
        [UsedImplicitly]
        [Obsolete("シリアライザー専用です。", true)]
        public Create() {}

        public Create(CreationType type, CalendarItemCreation calendarItemCreation) {
          Type = type;

          IsAllday        = calendarItemCreation.IsAllday;
          StartsAt        = calendarItemCreation.Term.StartsAt;
          EndsAt          = calendarItemCreation.Term.EndsAt;
          IsStampAvailable = calendarItemCreation.IsStampAvailable;
        }

        public ScheduleEditViewModel.ICreateEditorParameters GetScheduleParameters() {
          var obj = GetCalendarItemCreation();
          return ScheduleEditViewModel.EditorParameters.Create.FromCalendarItemCreation(obj);
        }

        public TaskEditViewModel.ICalendarItemCreationEditorParameters GetTaskParameters() {
          var obj = GetCalendarItemCreation();
          return TaskEditViewModel.EditorParameters.Create.FromCalendarItemCreation(obj);
        }

        public void SaveLatestTypeIfPossible(CalendarItemCreationType type) {
          CalendarItemCreationHelper.ToCalendarItemEditor(GetCalendarItemCreation()).Switch(type);
        }

        private CalendarItemCreation GetCalendarItemCreation() {
          return new CalendarItemCreation(CalendarItemCreation.CreationType.Default, IsAllday, new EditorScheduleTerm(StartsAt, EndsAt), IsStampAvailable);
        }
      }

      /// <summary>
      /// Holds a creation that starts from a standalone stamp. Only a schedule can be made, so only
      /// the schedule parameters are supported and the other two methods throw
      /// NotSupportedException.
      /// </summary>
      [MessagePackObject]
      public class StampCreate : ICreationArgs {
        [IgnoreMember] public CreationType Type => CreationType.Schedule;

        [Key(0)] public ClientStandaloneStampId StandaloneStampId {get; [UsedImplicitly] set;}

        [IgnoreMember] public ImmutableHashSet<CalendarItemCreationType> AvailableItems {get;} = ImmutableHashSet.Create(CalendarItemCreationType.Schedule);

        [UsedImplicitly]
        [Obsolete("シリアライザー専用です。", true)]
        public StampCreate() {}

        public StampCreate(ClientStandaloneStampId standaloneStampId) {
          StandaloneStampId = standaloneStampId;
        }

        public ScheduleEditViewModel.ICreateEditorParameters GetScheduleParameters() {
          return new ScheduleEditViewModel.EditorParameters.StampCreate(StandaloneStampId);
        }

        public TaskEditViewModel.ICalendarItemCreationEditorParameters GetTaskParameters() {
          throw new NotSupportedException();
        }

        public void SaveLatestTypeIfPossible(CalendarItemCreationType type) {
          throw new NotSupportedException();
        }
      }

      /// <summary>
      /// Holds the return from stamp placement, with both editors' parameters already built. They
      /// are stored under the wider IEditorParameters type and cast back in the getters. The
      /// constructor accepts only the narrower types, so values set through it cast back cleanly.
      /// </summary>
      [MessagePackObject]
      public class FromStampPlacement : ICreationArgs {
        [IgnoreMember] public ImmutableHashSet<CalendarItemCreationType> AvailableItems => ImmutableHashSet.Create(CalendarItemCreationType.Schedule, CalendarItemCreationType.Task, CalendarItemCreationType.Stamp);

        [Key(0)] public CreationType                  Type                  {get; [UsedImplicitly] set;}
        [Key(1)] public ScheduleEditViewModel.IEditorParameters ScheduleParameters {get; [UsedImplicitly] set;}
        [Key(2)] public TaskEditViewModel.IEditorParameters     TaskParameters     {get; [UsedImplicitly] set;}

        [UsedImplicitly]
        [Obsolete("シリアライザー専用です。", true)]
        public FromStampPlacement() {}

        public FromStampPlacement(CreationType type, [NotNull] ScheduleEditViewModel.ICreateEditorParameters scheduleParameters, [NotNull] TaskEditViewModel.ICalendarItemCreationEditorParameters taskParameters) {
          Type               = type;
          ScheduleParameters = scheduleParameters;
          TaskParameters     = taskParameters;
        }

        public ScheduleEditViewModel.ICreateEditorParameters GetScheduleParameters() {
          return (ScheduleEditViewModel.ICreateEditorParameters) ScheduleParameters;
        }

        public TaskEditViewModel.ICalendarItemCreationEditorParameters GetTaskParameters() {
          return (TaskEditViewModel.ICalendarItemCreationEditorParameters) TaskParameters;
        }

        public void SaveLatestTypeIfPossible(CalendarItemCreationType type) {
          // Records the kind using a fresh creation that starts at the next hour with no stamp,
          // not the stored parameters.
          var creation = new CalendarItemCreation(CalendarItemCreation.CreationType.Default, false, EditorScheduleTerm.FromNextHour(), CalendarItemCreation.StampAvailability.Unavailable);
          CalendarItemCreationHelper.ToCalendarItemEditor(creation).Switch(type);
        }
      }

      /// <summary>
      /// Holds a copy of an existing schedule. With a stamp only Schedule is offered, otherwise
      /// Task too, and the Task tab starts from CalendarItemCreation.Default() instead of the
      /// copied values.
      /// </summary>
      [MessagePackObject]
      public class ScheduleCopy : ICreationArgs {
        [IgnoreMember] public CreationType Type => CreationType.Schedule;

        [IgnoreMember] public ImmutableHashSet<CalendarItemCreationType> AvailableItems => HasStamp ? ImmutableHashSet.Create(CalendarItemCreationType.Schedule) : ImmutableHashSet.Create(CalendarItemCreationType.Schedule, CalendarItemCreationType.Task);

        [Key(0)] public ScheduleEditViewModel.IEditorParameters Parameters {get; [UsedImplicitly] set;}
        [Key(1)] public bool                                HasStamp   {get; [UsedImplicitly] set;}

        [UsedImplicitly]
        [Obsolete("シリアライザー専用です。", true)]
        public ScheduleCopy() {}

        public ScheduleCopy(ScheduleEditViewModel.ICreateEditorParameters parameters, bool hasStamp) {
          Parameters = parameters;
          HasStamp   = hasStamp;
        }

        public ScheduleEditViewModel.ICreateEditorParameters GetScheduleParameters() {
          return (ScheduleEditViewModel.ICreateEditorParameters) Parameters;
        }

        public TaskEditViewModel.ICalendarItemCreationEditorParameters GetTaskParameters() {
          var creation = CalendarItemCreation.Default();
          return TaskEditViewModel.EditorParameters.Create.FromCalendarItemCreation(creation);
        }

        public void SaveLatestTypeIfPossible(CalendarItemCreationType type) {
          var creation = new CalendarItemCreation(CalendarItemCreation.CreationType.Default, false, EditorScheduleTerm.FromNextHour(), CalendarItemCreation.StampAvailability.Unavailable);
          CalendarItemCreationHelper.ToCalendarItemEditor(creation).Switch(type);
        }
      }
      
      /// <summary>
      /// Holds a copy of an existing task. It offers Schedule and Task, and the Schedule tab starts
      /// from CalendarItemCreation.Default().
      /// </summary>
      [MessagePackObject]
      public class TaskCopy : ICreationArgs {
        [IgnoreMember] public CreationType Type => CreationType.Task;

        [Key(0)] public TaskEditViewModel.IEditorParameters Parameters {get; [UsedImplicitly] set;}
        
        [IgnoreMember] public ImmutableHashSet<CalendarItemCreationType> AvailableItems {get;} = ImmutableHashSet.Create(CalendarItemCreationType.Schedule, CalendarItemCreationType.Task);

        [UsedImplicitly]
        [Obsolete("シリアライザー専用です。", true)]
        public TaskCopy() {}

        public TaskCopy(TaskEditViewModel.ICalendarItemCreationEditorParameters parameters) {
          Parameters = parameters;
        }

        public ScheduleEditViewModel.ICreateEditorParameters GetScheduleParameters() {
          var creation = CalendarItemCreation.Default();
          return ScheduleEditViewModel.EditorParameters.Create.FromCalendarItemCreation(creation);
        }

        public TaskEditViewModel.ICalendarItemCreationEditorParameters GetTaskParameters() {
          return (TaskEditViewModel.ICalendarItemCreationEditorParameters) Parameters;
        }

        public void SaveLatestTypeIfPossible(CalendarItemCreationType type) {
          var creation = new CalendarItemCreation(CalendarItemCreation.CreationType.Default, false, EditorScheduleTerm.FromNextHour(), CalendarItemCreation.StampAvailability.Unavailable);
          CalendarItemCreationHelper.ToCalendarItemEditor(creation).Switch(type);
        }
      }
      
      /// <summary>
      /// Holds arguments built from an Android intent carrying calendar event extras. The item
      /// always opens as a schedule with stamps unavailable, and the Task tab starts from defaults.
      /// </summary>
      [MessagePackObject]
      public class FromIntent : ICreationArgs {
        [IgnoreMember] public CreationType Type => CreationType.Schedule;

        [Key(0)] public bool                               IsAllday {get; [UsedImplicitly] set;}
        [Key(1)] public UserDateTime                       StartsAt {get; [UsedImplicitly] set;}
        [Key(2)] public UserDateTime                       EndsAt   {get; [UsedImplicitly] set;}
        [Key(3)] public ScheduleEditViewModel.IEditorParameters ScheduleParameters {get; [UsedImplicitly] set;}

        [IgnoreMember] public ImmutableHashSet<CalendarItemCreationType> AvailableItems => ImmutableHashSet.Create(CalendarItemCreationType.Schedule, CalendarItemCreationType.Task);

        [UsedImplicitly]
        [Obsolete("シリアライザー専用です。", true)]
        public FromIntent() {}

        public FromIntent(Intent intent) {
          // Each time extra is read only when present, as Unix milliseconds converted to local
          // time. A missing one stays null so the defaults below apply.
          var startTime = intent.HasExtra(CalendarContract.ExtraEventBeginTime) ? new UserDateTime(DateTimeOffset.FromUnixTimeMilliseconds(intent.GetLongExtra(CalendarContract.ExtraEventBeginTime, 0L)).LocalDateTime) : default(UserDateTime?);
          var endTime   = intent.HasExtra(CalendarContract.ExtraEventEndTime)   ? new UserDateTime(DateTimeOffset.FromUnixTimeMilliseconds(intent.GetLongExtra(CalendarContract.ExtraEventEndTime, 0L)).LocalDateTime) : default(UserDateTime?);
          var now       = GarvivikApplication.Current.Clock.Now().DateTime;

          var isNextlyAllDay = GarvivikApplication.Current.UserContext.UserPreference.DefaultScheduleType.Value == DefaultScheduleType.AllDay;
          // All-day is the default only when no start time was given and the user's default
          // schedule type is AllDay. An explicit all-day extra overrides that, with the computed
          // value as its fallback.
          var isAllday       = !startTime.HasValue && isNextlyAllDay;
          if (intent.HasExtra(CalendarContract.ExtraEventAllDay))
            isAllday = intent.GetBooleanExtra(CalendarContract.ExtraEventAllDay, isAllday);

          // The default start is the current time floored to the half hour: 14:47 gives 14:30, and
          // 14:12 gives 14:00.
          var defaultStartsAt = now.Minute >= 30 ? new UserDateTime(now.Year, now.Month, now.Day, now.Hour, 30, 0) : new UserDateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);

          IsAllday = isAllday;
          StartsAt = startTime ?? defaultStartsAt;

          var startDate  = StartsAt.Date;
          var startHour  = StartsAt.Hour;
          var startTerms = StartsAt;

          // The default end is one hour after the start, except from 23:00 on, where it is 23:59
          // of the start's date so the range stays within that day. A 14:30 start ends at 15:30,
          // and a 23:30 start ends at 23:59. The rule uses StartsAt, so an intent start with no
          // end also gets it.
          var defaultEndsAt = startHour >= 23 ? startDate.Add(new UserTime(new TimeSpan(23, 59, 0))) : startTerms.Add(TimeSpan.FromHours(1));

          EndsAt = endTime ?? defaultEndsAt;

          // The title falls back from the calendar title extra to the generic title, then to the
          // subject. The description falls back from the calendar description to the generic text
          // extra. Any of the three may stay null.
          var title            = intent.GetStringExtra(CalendarContract.Events.InterfaceConsts.Title) ?? intent.GetStringExtra(Intent.ExtraTitle) ?? intent.GetStringExtra(Intent.ExtraSubject);
          var location         = intent.GetStringExtra(CalendarContract.Events.InterfaceConsts.EventLocation);
          var description      = intent.GetStringExtra(CalendarContract.Events.InterfaceConsts.Description) ?? intent.GetStringExtra(Intent.ExtraText);
          // This must run after IsAllday, StartsAt and EndsAt are assigned, because
          // GetCalendarItemCreation reads them.
          ScheduleParameters = ScheduleEditViewModel.EditorParameters.FromIntent.FromCalendarItemCreation(GetCalendarItemCreation(), title, location, description);
        }

        public ScheduleEditViewModel.ICreateEditorParameters GetScheduleParameters() {
          return (ScheduleEditViewModel.ICreateEditorParameters) ScheduleParameters;
        }

        public TaskEditViewModel.ICalendarItemCreationEditorParameters GetTaskParameters() {
          var creation = CalendarItemCreation.Default();
          return TaskEditViewModel.EditorParameters.Create.FromCalendarItemCreation(creation);
        }

        public void SaveLatestTypeIfPossible(CalendarItemCreationType type) {
          CalendarItemCreationHelper.ToCalendarItemEditor(GetCalendarItemCreation()).Switch(type);
        }

        private CalendarItemCreation GetCalendarItemCreation() {
          return new CalendarItemCreation(CalendarItemCreation.CreationType.Default, IsAllday, new EditorScheduleTerm(StartsAt, EndsAt), CalendarItemCreation.StampAvailability.Unavailable);
        }
      }
    }
  }
}
