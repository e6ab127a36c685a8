/*
 * Defines twenty-five readonly structs, each wrapping one long, so that a value of one id type is
 * not accepted where another id type is expected. Every struct has a constructor that stores the
 * raw value and a static UnsafeGetValue that reads it back. The explicit
 * IObjectId<long>.UnsafeGetValue forwards to that static method, so generic code can reach the
 * long without knowing the concrete type. Equality, hashing and ordering all defer to the wrapped
 * long, and ToString shows zero, which is also the value of default(T), as a question mark. The
 * private field carries [DataMember], so DataContract serialization reads and writes it directly.
 */
using System;
using System.Runtime.Serialization;

namespace Garvivik.Shared {
	/// <summary>Notebook</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct NotebookId : IObjectId<long>, IComparable<NotebookId>, IEquatable<NotebookId>{
		/// <summary>
		/// This field is the only state and the only data member. No Name is given, so
		/// DataContractSerializer writes it under the field's own name; renaming it would make
		/// previously stored data deserialize to zero.
		/// </summary>
		[DataMember]
		private readonly long _value;

		/// <summary>
		/// No check is made: zero, negative and any other long are accepted, so new NotebookId(0)
		/// equals default(NotebookId).
		/// </summary>
		public NotebookId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(NotebookId id){
			return id._value;
		}

		/// <summary>
		/// Being explicit, this is reachable only through an IObjectId&lt;long&gt; reference or a
		/// generic constraint; on a NotebookId variable, call the static
		/// NotebookId.UnsafeGetValue(id) instead.
		/// </summary>
		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		/// <summary>
		/// Only a boxed NotebookId matches; null, or another id type with the same number such as a
		/// boxed NoteId(5) against NotebookId(5), yields false.
		/// </summary>
		public override bool Equals(object obj){
			return obj is NotebookId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		/// <summary>
		/// Zero, including default(NotebookId), prints as NotebookId(?); any other value prints its
		/// number, e.g. NotebookId(42) or NotebookId(-1).
		/// </summary>
		public override string ToString(){
			return _value != 0
				? $"NotebookId({_value})"
				: "NotebookId(?)";

		}

		/// <summary>
		/// Explicit, so sorting reaches it through Comparer&lt;NotebookId&gt;.Default while
		/// a.CompareTo(b) on a plain NotebookId variable does not compile; order is numeric, e.g. 3
		/// before 10 and -1 before 0.
		/// </summary>
		int IComparable<NotebookId>.CompareTo(NotebookId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(NotebookId other){
			return _value == other._value;
		}

	}

	/// <summary>Note Group</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct NoteFolderId : IObjectId<long>, IComparable<NoteFolderId>, IEquatable<NoteFolderId>{
		[DataMember]
		private readonly long _value;

		public NoteFolderId(long value){
			_value = value;
		}
		/// <summary>
		/// Returns the stored long without any check, so default(NoteFolderId) yields 0 here.
		/// </summary>
		public static long UnsafeGetValue(NoteFolderId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is NoteFolderId other &&
				Equals(other);
		}

		/// <summary>
		/// Agrees with Equals: two NoteFolderId values wrapping 7 hash alike, so the type works as
		/// a dictionary or set key.
		/// </summary>
		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"NoteFolderId({_value})"
				: "NoteFolderId(?)";

		}

		int IComparable<NoteFolderId>.CompareTo(NoteFolderId other){
			return _value.CompareTo(other._value);
		}

		/// <summary>
		/// Plain long comparison. This struct has no == operator, so callers compare through this
		/// method or EqualityComparer&lt;NoteFolderId&gt;.Default.
		/// </summary>
		public bool Equals(NoteFolderId other){
			return _value == other._value;
		}

	}

	/// <summary>Note</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct NoteId : IObjectId<long>, IComparable<NoteId>, IEquatable<NoteId>{
		[DataMember]
		private readonly long _value;

		/// <summary>
		/// Stores the value as given; new NoteId(-3) keeps -3 and prints as NoteId(-3).
		/// </summary>
		public NoteId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(NoteId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		/// <summary>
		/// The pattern match accepts only a boxed NoteId, so a boxed long 5 is not equal even when
		/// this id wraps 5.
		/// </summary>
		public override bool Equals(object obj){
			return obj is NoteId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"NoteId({_value})"
				: "NoteId(?)";

		}

		/// <summary>
		/// Ascending numeric order of the wrapped long: NoteId(2) sorts before NoteId(9).
		/// </summary>
		int IComparable<NoteId>.CompareTo(NoteId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(NoteId other){
			return _value == other._value;
		}

	}

	/// <summary>Project Folder</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct ProjectFolderId : IObjectId<long>, IComparable<ProjectFolderId>, IEquatable<ProjectFolderId>{
		/// <summary>
		/// Serialized under the field's own name, since the DataMember attribute sets no Name.
		/// </summary>
		[DataMember]
		private readonly long _value;

		public ProjectFolderId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(ProjectFolderId id){
			return id._value;
		}

		/// <summary>
		/// Lets code constrained to IObjectId&lt;long&gt; read the long; it forwards to the static
		/// method, so both routes return the same number.
		/// </summary>
		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is ProjectFolderId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		/// <summary>
		/// Only exact zero becomes ProjectFolderId(?); ProjectFolderId(1) prints its number.
		/// </summary>
		public override string ToString(){
			return _value != 0
				? $"ProjectFolderId({_value})"
				: "ProjectFolderId(?)";

		}

		int IComparable<ProjectFolderId>.CompareTo(ProjectFolderId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(ProjectFolderId other){
			return _value == other._value;
		}

	}

	/// <summary>Project-Wide Label Definition</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct ProjectGlobalLabelDefinitionId : IObjectId<long>, IComparable<ProjectGlobalLabelDefinitionId>, IEquatable<ProjectGlobalLabelDefinitionId>{
		[DataMember]
		private readonly long _value;

		/// <summary>
		/// Any long is accepted, so passing zero produces an id that equals
		/// default(ProjectGlobalLabelDefinitionId).
		/// </summary>
		public ProjectGlobalLabelDefinitionId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(ProjectGlobalLabelDefinitionId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		/// <summary>
		/// A null argument fails the type test and returns false instead of throwing.
		/// </summary>
		public override bool Equals(object obj){
			return obj is ProjectGlobalLabelDefinitionId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"ProjectGlobalLabelDefinitionId({_value})"
				: "ProjectGlobalLabelDefinitionId(?)";

		}

		/// <summary>
		/// Reachable only through IComparable&lt;ProjectGlobalLabelDefinitionId&gt;, for example
		/// from List&lt;T&gt;.Sort or Comparer&lt;T&gt;.Default.
		/// </summary>
		int IComparable<ProjectGlobalLabelDefinitionId>.CompareTo(ProjectGlobalLabelDefinitionId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(ProjectGlobalLabelDefinitionId other){
			return _value == other._value;
		}

	}

	/// <summary>Project</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct ProjectId : IObjectId<long>, IComparable<ProjectId>, IEquatable<ProjectId>{
		[DataMember]
		private readonly long _value;

		public ProjectId(long value){
			_value = value;
		}
		/// <summary>
		/// Static, so it can be called as ProjectId.UnsafeGetValue(id) on a concrete id without
		/// going through the interface.
		/// </summary>
		public static long UnsafeGetValue(ProjectId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is ProjectId other &&
				Equals(other);
		}

		/// <summary>
		/// Delegates to long.GetHashCode, so ProjectId(5) and TaskId(5) share a hash code even
		/// though Equals(object) tells them apart.
		/// </summary>
		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		/// <summary>
		/// ProjectId(0) and default(ProjectId) both print ProjectId(?).
		/// </summary>
		public override string ToString(){
			return _value != 0
				? $"ProjectId({_value})"
				: "ProjectId(?)";

		}

		int IComparable<ProjectId>.CompareTo(ProjectId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(ProjectId other){
			return _value == other._value;
		}

	}

	/// <summary>Routine</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct RoutineId : IObjectId<long>, IComparable<RoutineId>, IEquatable<RoutineId>{
		[DataMember]
		private readonly long _value;

		public RoutineId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(RoutineId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		/// <summary>
		/// True only for a boxed RoutineId with the same long, e.g. a boxed RoutineId(8) compared
		/// with RoutineId(8).
		/// </summary>
		public override bool Equals(object obj){
			return obj is RoutineId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		/// <summary>
		/// The DebuggerDisplay attribute on the struct calls this method, so debugger views show
		/// the same RoutineId(n) or RoutineId(?) text.
		/// </summary>
		public override string ToString(){
			return _value != 0
				? $"RoutineId({_value})"
				: "RoutineId(?)";

		}

		/// <summary>
		/// Compares longs, so long.MinValue sorts first and zero sits between negative and positive
		/// ids.
		/// </summary>
		int IComparable<RoutineId>.CompareTo(RoutineId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(RoutineId other){
			return _value == other._value;
		}

	}

	/// <summary>Routine Reminder</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct RoutineReminderId : IObjectId<long>, IComparable<RoutineReminderId>, IEquatable<RoutineReminderId>{
		/// <summary>
		/// Private, yet DataContract serialization still reads and writes it because of
		/// [DataMember].
		/// </summary>
		[DataMember]
		private readonly long _value;

		public RoutineReminderId(long value){
			_value = value;
		}
		/// <summary>
		/// Reads the private field; the interface member below calls this, so any change here
		/// affects both routes to the raw value.
		/// </summary>
		public static long UnsafeGetValue(RoutineReminderId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is RoutineReminderId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		/// <summary>
		/// Zero is the only value replaced by a question mark.
		/// </summary>
		public override string ToString(){
			return _value != 0
				? $"RoutineReminderId({_value})"
				: "RoutineReminderId(?)";

		}

		int IComparable<RoutineReminderId>.CompareTo(RoutineReminderId other){
			return _value.CompareTo(other._value);
		}

		/// <summary>
		/// Value equality: RoutineReminderId(4).Equals(new RoutineReminderId(4)) is true.
		/// </summary>
		public bool Equals(RoutineReminderId other){
			return _value == other._value;
		}

	}

	/// <summary>Routine Task Status</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct RoutineTaskStatusId : IObjectId<long>, IComparable<RoutineTaskStatusId>, IEquatable<RoutineTaskStatusId>{
		[DataMember]
		private readonly long _value;

		/// <summary>
		/// Takes the long unchanged; passing 0 gives the same id as default(RoutineTaskStatusId).
		/// </summary>
		public RoutineTaskStatusId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(RoutineTaskStatusId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		/// <summary>
		/// Defers to the typed Equals after the type test, so both overloads agree.
		/// </summary>
		public override bool Equals(object obj){
			return obj is RoutineTaskStatusId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"RoutineTaskStatusId({_value})"
				: "RoutineTaskStatusId(?)";

		}

		/// <summary>
		/// Follows long.CompareTo and returns negative, zero or positive.
		/// </summary>
		int IComparable<RoutineTaskStatusId>.CompareTo(RoutineTaskStatusId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(RoutineTaskStatusId other){
			return _value == other._value;
		}

	}

	/// <summary>Schedule Family Label</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct ScheduleFamilyLabelId : IObjectId<long>, IComparable<ScheduleFamilyLabelId>, IEquatable<ScheduleFamilyLabelId>{
		[DataMember]
		private readonly long _value;

		public ScheduleFamilyLabelId(long value){
			_value = value;
		}
		/// <summary>
		/// Returns 0 for default(ScheduleFamilyLabelId).
		/// </summary>
		public static long UnsafeGetValue(ScheduleFamilyLabelId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is ScheduleFamilyLabelId other &&
				Equals(other);
		}

		/// <summary>
		/// Equal ids hash equally because both this method and Equals use only the wrapped long.
		/// </summary>
		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		/// <summary>
		/// For example, ScheduleFamilyLabelId(12) prints ScheduleFamilyLabelId(12).
		/// </summary>
		public override string ToString(){
			return _value != 0
				? $"ScheduleFamilyLabelId({_value})"
				: "ScheduleFamilyLabelId(?)";

		}

		int IComparable<ScheduleFamilyLabelId>.CompareTo(ScheduleFamilyLabelId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(ScheduleFamilyLabelId other){
			return _value == other._value;
		}

	}

	/// <summary>Schedule</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct ScheduleId : IObjectId<long>, IComparable<ScheduleId>, IEquatable<ScheduleId>{
		/// <summary>
		/// Readonly and set only in the constructor, so a different number needs a new ScheduleId.
		/// </summary>
		[DataMember]
		private readonly long _value;

		public ScheduleId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(ScheduleId id){
			return id._value;
		}

		/// <summary>
		/// Called through an IObjectId&lt;long&gt; variable, the struct is boxed first; through a
		/// generic type parameter constrained to the interface, it is not.
		/// </summary>
		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is ScheduleId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"ScheduleId({_value})"
				: "ScheduleId(?)";

		}

		int IComparable<ScheduleId>.CompareTo(ScheduleId other){
			return _value.CompareTo(other._value);
		}

		/// <summary>
		/// No == operator exists on this struct, so ScheduleId values are compared through this
		/// method.
		/// </summary>
		public bool Equals(ScheduleId other){
			return _value == other._value;
		}

	}

	/// <summary>Schedule Reminder</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct ScheduleReminderId : IObjectId<long>, IComparable<ScheduleReminderId>, IEquatable<ScheduleReminderId>{
		[DataMember]
		private readonly long _value;

		public ScheduleReminderId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(ScheduleReminderId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		/// <summary>
		/// Another id kind with the same number fails the type test: ScheduleId(3) is not equal to
		/// a boxed ScheduleReminderId(3).
		/// </summary>
		public override bool Equals(object obj){
			return obj is ScheduleReminderId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"ScheduleReminderId({_value})"
				: "ScheduleReminderId(?)";

		}

		/// <summary>
		/// Sorting a List&lt;ScheduleReminderId&gt; orders by the long, e.g. 1, 5, 20.
		/// </summary>
		int IComparable<ScheduleReminderId>.CompareTo(ScheduleReminderId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(ScheduleReminderId other){
			return _value == other._value;
		}

	}

	/// <summary>Schedule Template</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct ScheduleTemplateId : IObjectId<long>, IComparable<ScheduleTemplateId>, IEquatable<ScheduleTemplateId>{
		[DataMember]
		private readonly long _value;

		/// <summary>
		/// No validation; zero and negative values are stored as they are.
		/// </summary>
		public ScheduleTemplateId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(ScheduleTemplateId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		/// <summary>
		/// Returns false for null and for any boxed type other than ScheduleTemplateId.
		/// </summary>
		public override bool Equals(object obj){
			return obj is ScheduleTemplateId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		/// <summary>
		/// Zero prints ScheduleTemplateId(?) and anything else prints its number.
		/// </summary>
		public override string ToString(){
			return _value != 0
				? $"ScheduleTemplateId({_value})"
				: "ScheduleTemplateId(?)";

		}

		int IComparable<ScheduleTemplateId>.CompareTo(ScheduleTemplateId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(ScheduleTemplateId other){
			return _value == other._value;
		}

	}

	/// <summary>Schedule Template Label</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct ScheduleTemplateLabelId : IObjectId<long>, IComparable<ScheduleTemplateLabelId>, IEquatable<ScheduleTemplateLabelId>{
		[DataMember]
		private readonly long _value;

		public ScheduleTemplateLabelId(long value){
			_value = value;
		}
		/// <summary>
		/// Gives the raw long; the returned number carries no id type, so the compiler no longer
		/// keeps it apart from other kinds.
		/// </summary>
		public static long UnsafeGetValue(ScheduleTemplateLabelId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is ScheduleTemplateLabelId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"ScheduleTemplateLabelId({_value})"
				: "ScheduleTemplateLabelId(?)";

		}

		/// <summary>
		/// Numeric order, so ScheduleTemplateLabelId(-2) sorts before ScheduleTemplateLabelId(0).
		/// </summary>
		int IComparable<ScheduleTemplateLabelId>.CompareTo(ScheduleTemplateLabelId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(ScheduleTemplateLabelId other){
			return _value == other._value;
		}

	}

	/// <summary>Schedule Template Reminder</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct ScheduleTemplateReminderId : IObjectId<long>, IComparable<ScheduleTemplateReminderId>, IEquatable<ScheduleTemplateReminderId>{
		[DataMember]
		private readonly long _value;

		/// <summary>
		/// Stores the argument without checking it.
		/// </summary>
		public ScheduleTemplateReminderId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(ScheduleTemplateReminderId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is ScheduleTemplateReminderId other &&
				Equals(other);
		}

		/// <summary>
		/// Same hash for the same long, matching the typed Equals.
		/// </summary>
		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"ScheduleTemplateReminderId({_value})"
				: "ScheduleTemplateReminderId(?)";

		}

		int IComparable<ScheduleTemplateReminderId>.CompareTo(ScheduleTemplateReminderId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(ScheduleTemplateReminderId other){
			return _value == other._value;
		}

	}

	/// <summary>Standalone Stamp</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct StandaloneStampId : IObjectId<long>, IComparable<StandaloneStampId>, IEquatable<StandaloneStampId>{
		[DataMember]
		private readonly long _value;

		public StandaloneStampId(long value){
			_value = value;
		}
		/// <summary>
		/// Reads the private field; default(StandaloneStampId) gives 0.
		/// </summary>
		public static long UnsafeGetValue(StandaloneStampId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is StandaloneStampId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		/// <summary>
		/// The text is what the debugger shows through DebuggerDisplay; zero shows as
		/// StandaloneStampId(?).
		/// </summary>
		public override string ToString(){
			return _value != 0
				? $"StandaloneStampId({_value})"
				: "StandaloneStampId(?)";

		}

		int IComparable<StandaloneStampId>.CompareTo(StandaloneStampId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(StandaloneStampId other){
			return _value == other._value;
		}

	}

	/// <summary>Task Family Label</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct TaskFamilyLabelId : IObjectId<long>, IComparable<TaskFamilyLabelId>, IEquatable<TaskFamilyLabelId>{
		[DataMember]
		private readonly long _value;

		/// <summary>
		/// Zero gives the same id as default(TaskFamilyLabelId).
		/// </summary>
		public TaskFamilyLabelId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(TaskFamilyLabelId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is TaskFamilyLabelId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"TaskFamilyLabelId({_value})"
				: "TaskFamilyLabelId(?)";

		}

		/// <summary>
		/// Available only through the interface, e.g. via
		/// Comparer&lt;TaskFamilyLabelId&gt;.Default.
		/// </summary>
		int IComparable<TaskFamilyLabelId>.CompareTo(TaskFamilyLabelId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(TaskFamilyLabelId other){
			return _value == other._value;
		}

	}

	/// <summary>Task</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct TaskId : IObjectId<long>, IComparable<TaskId>, IEquatable<TaskId>{
		[DataMember]
		private readonly long _value;

		public TaskId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(TaskId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		/// <summary>
		/// TaskId(5) is not equal to a boxed TaskReminderId(5), because the type test fails first.
		/// </summary>
		public override bool Equals(object obj){
			return obj is TaskId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"TaskId({_value})"
				: "TaskId(?)";

		}

		/// <summary>
		/// Ascending by the long: TaskId(1) before TaskId(2).
		/// </summary>
		int IComparable<TaskId>.CompareTo(TaskId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(TaskId other){
			return _value == other._value;
		}

	}

	/// <summary>Task Reminder</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct TaskReminderId : IObjectId<long>, IComparable<TaskReminderId>, IEquatable<TaskReminderId>{
		[DataMember]
		private readonly long _value;

		public TaskReminderId(long value){
			_value = value;
		}
		/// <summary>
		/// Returns the wrapped long unchanged.
		/// </summary>
		public static long UnsafeGetValue(TaskReminderId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is TaskReminderId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		/// <summary>
		/// Zero prints as TaskReminderId(?).
		/// </summary>
		public override string ToString(){
			return _value != 0
				? $"TaskReminderId({_value})"
				: "TaskReminderId(?)";

		}

		int IComparable<TaskReminderId>.CompareTo(TaskReminderId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(TaskReminderId other){
			return _value == other._value;
		}

	}

	/// <summary>User Attachment File Preference</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct UserAttachmentFilePreferenceId : IObjectId<long>, IComparable<UserAttachmentFilePreferenceId>, IEquatable<UserAttachmentFilePreferenceId>{
		/// <summary>
		/// Serialized by DataContract through [DataMember] despite being private.
		/// </summary>
		[DataMember]
		private readonly long _value;

		public UserAttachmentFilePreferenceId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(UserAttachmentFilePreferenceId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is UserAttachmentFilePreferenceId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"UserAttachmentFilePreferenceId({_value})"
				: "UserAttachmentFilePreferenceId(?)";

		}

		int IComparable<UserAttachmentFilePreferenceId>.CompareTo(UserAttachmentFilePreferenceId other){
			return _value.CompareTo(other._value);
		}

		/// <summary>
		/// Compares only the wrapped longs; there is no == operator for this struct.
		/// </summary>
		public bool Equals(UserAttachmentFilePreferenceId other){
			return _value == other._value;
		}

	}

	/// <summary>User Client</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct UserClientId : IObjectId<long>, IComparable<UserClientId>, IEquatable<UserClientId>{
		[DataMember]
		private readonly long _value;

		public UserClientId(long value){
			_value = value;
		}
		/// <summary>
		/// Unlike the other ids in this file, UserClientId defines == and !=, both built on the
		/// typed Equals, so a == b compares the wrapped longs.
		/// </summary>
		public static bool operator ==(UserClientId left, UserClientId right){
			return left.Equals(right);
		}
		/// <summary>
		/// Negates Equals, so the two operators never disagree for the same pair.
		/// </summary>
		public static bool operator !=(UserClientId left, UserClientId right){
			return !left.Equals(right);
		}
		public static long UnsafeGetValue(UserClientId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is UserClientId other &&
				Equals(other);
		}

		/// <summary>
		/// Equal UserClientId values, whether compared by == or Equals, share this hash.
		/// </summary>
		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"UserClientId({_value})"
				: "UserClientId(?)";

		}

		int IComparable<UserClientId>.CompareTo(UserClientId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(UserClientId other){
			return _value == other._value;
		}

	}

	/// <summary>User Client Widget Count Metrics</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct UserClientWidgetCountMetricsId : IObjectId<long>, IComparable<UserClientWidgetCountMetricsId>, IEquatable<UserClientWidgetCountMetricsId>{
		[DataMember]
		private readonly long _value;

		/// <summary>
		/// Accepts any long, including zero.
		/// </summary>
		public UserClientWidgetCountMetricsId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(UserClientWidgetCountMetricsId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is UserClientWidgetCountMetricsId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"UserClientWidgetCountMetricsId({_value})"
				: "UserClientWidgetCountMetricsId(?)";

		}

		/// <summary>
		/// Orders by the long through the explicit IComparable interface.
		/// </summary>
		int IComparable<UserClientWidgetCountMetricsId>.CompareTo(UserClientWidgetCountMetricsId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(UserClientWidgetCountMetricsId other){
			return _value == other._value;
		}

	}

	/// <summary>User Default All-Day Reminder Preference</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct UserDefaultAllDayReminderPreferenceId : IObjectId<long>, IComparable<UserDefaultAllDayReminderPreferenceId>, IEquatable<UserDefaultAllDayReminderPreferenceId>{
		[DataMember]
		private readonly long _value;

		/// <summary>
		/// Stores the value as given; zero matches default(UserDefaultAllDayReminderPreferenceId).
		/// </summary>
		public UserDefaultAllDayReminderPreferenceId(long value){
			_value = value;
		}
		public static long UnsafeGetValue(UserDefaultAllDayReminderPreferenceId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is UserDefaultAllDayReminderPreferenceId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		/// <summary>
		/// Zero prints the question-mark form.
		/// </summary>
		public override string ToString(){
			return _value != 0
				? $"UserDefaultAllDayReminderPreferenceId({_value})"
				: "UserDefaultAllDayReminderPreferenceId(?)";

		}

		int IComparable<UserDefaultAllDayReminderPreferenceId>.CompareTo(UserDefaultAllDayReminderPreferenceId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(UserDefaultAllDayReminderPreferenceId other){
			return _value == other._value;
		}

	}

	/// <summary>User Default Calendar Label Definition Preference</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct UserDefaultCalendarLabelDefinitionPreferenceId : IObjectId<long>, IComparable<UserDefaultCalendarLabelDefinitionPreferenceId>, IEquatable<UserDefaultCalendarLabelDefinitionPreferenceId>{
		[DataMember]
		private readonly long _value;

		public UserDefaultCalendarLabelDefinitionPreferenceId(long value){
			_value = value;
		}
		/// <summary>
		/// Static reader of the wrapped long; the interface member forwards here.
		/// </summary>
		public static long UnsafeGetValue(UserDefaultCalendarLabelDefinitionPreferenceId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		/// <summary>
		/// False for null or any other boxed type, even with an equal number.
		/// </summary>
		public override bool Equals(object obj){
			return obj is UserDefaultCalendarLabelDefinitionPreferenceId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"UserDefaultCalendarLabelDefinitionPreferenceId({_value})"
				: "UserDefaultCalendarLabelDefinitionPreferenceId(?)";

		}

		int IComparable<UserDefaultCalendarLabelDefinitionPreferenceId>.CompareTo(UserDefaultCalendarLabelDefinitionPreferenceId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(UserDefaultCalendarLabelDefinitionPreferenceId other){
			return _value == other._value;
		}

	}

	/// <summary>User Default Schedule Reminder Preference</summary>
	[DataContract]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public readonly struct UserDefaultScheduleReminderPreferenceId : IObjectId<long>, IComparable<UserDefaultScheduleReminderPreferenceId>, IEquatable<UserDefaultScheduleReminderPreferenceId>{
		[DataMember]
		private readonly long _value;

		public UserDefaultScheduleReminderPreferenceId(long value){
			_value = value;
		}
		/// <summary>
		/// Returns 0 for default(UserDefaultScheduleReminderPreferenceId).
		/// </summary>
		public static long UnsafeGetValue(UserDefaultScheduleReminderPreferenceId id){
			return id._value;
		}

		long IObjectId<long>.UnsafeGetValue(){
			return UnsafeGetValue(this);
		}

		public override bool Equals(object obj){
			return obj is UserDefaultScheduleReminderPreferenceId other &&
				Equals(other);
		}

		public override int GetHashCode(){
			return _value.GetHashCode();
		}

		public override string ToString(){
			return _value != 0
				? $"UserDefaultScheduleReminderPreferenceId({_value})"
				: "UserDefaultScheduleReminderPreferenceId(?)";

		}

		/// <summary>
		/// Numeric order of the wrapped long, reachable only through
		/// IComparable&lt;UserDefaultScheduleReminderPreferenceId&gt;.
		/// </summary>
		int IComparable<UserDefaultScheduleReminderPreferenceId>.CompareTo(UserDefaultScheduleReminderPreferenceId other){
			return _value.CompareTo(other._value);
		}

		public bool Equals(UserDefaultScheduleReminderPreferenceId other){
			return _value == other._value;
		}

	}

}
