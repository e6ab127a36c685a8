/*
 * Defines single-value identifier structs, all wrapping a long except UserId, which wraps an int,
 * so a key of one type is not accepted where another ID type is expected. Each struct keeps its
 * number in one readonly field marked for data-contract serialization. It hands the number out
 * through a static UnsafeGetValue, which its IObjectId implementation forwards to, and bases
 * equality, hashing and ordering on that number alone. ToString prints the type name with the
 * number, or "?" for zero, and the debugger display reuses that text. UserId is the only struct
 * here that also defines == and !=.
 */
using System;

namespace Garvivik.Shared
{
    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserExternalScheduleHistory table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserExternalScheduleHistoryId :
        IObjectId<long>,
        IComparable<UserExternalScheduleHistoryId>,
        IEquatable<UserExternalScheduleHistoryId>
    {
        /// <summary>
        /// Sole state of the struct. DataMember lets the data-contract serializer write and restore
        /// this private field, and readonly plus the readonly struct keep it fixed after
        /// construction; a default instance holds 0L.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        /// <summary>
        /// Takes any long without checks, so zero and negative numbers are accepted; new
        /// UserExternalScheduleHistoryId(0) equals default(UserExternalScheduleHistoryId) because
        /// both hold 0L.
        /// </summary>
        public UserExternalScheduleHistoryId(long value)
        {
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserExternalScheduleHistoryId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            // Forwards to the static accessor so both ways of reading the number agree; reaching
            // this member needs an IObjectId<long> reference, which boxes the struct, or a generic
            // parameter constrained to that interface.
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            // A null argument, a boxed long or another ID struct holding the same number all fail
            // the type pattern and give false; only a boxed UserExternalScheduleHistoryId reaches
            // the typed Equals below.
            return obj is UserExternalScheduleHistoryId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            // Only zero is shown as a question mark: 0 gives "UserExternalScheduleHistoryId(?)",
            // 17 gives "UserExternalScheduleHistoryId(17)", and -3 gives
            // "UserExternalScheduleHistoryId(-3)".
            return $"{nameof(UserExternalScheduleHistoryId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        /// <summary>
        /// Explicitly implemented, so id.CompareTo(other) does not compile on the struct itself;
        /// sorting through Comparer&lt;UserExternalScheduleHistoryId&gt;.Default, List.Sort or
        /// SortedSet reaches it. Ordering follows the number, so 5 against 12 yields a negative
        /// result.
        /// </summary>
        int IComparable<UserExternalScheduleHistoryId>.CompareTo(UserExternalScheduleHistoryId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserExternalScheduleHistoryId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for User table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserId :
        IObjectId<int>,
        IComparable<UserId>,
        IEquatable<UserId>
    {
        /// <summary>
        /// Unlike the other IDs in this file the number is an int, so UnsafeGetValue and
        /// IObjectId&lt;int&gt; hand back an int and the zero check in ToString compares with 0
        /// rather than 0L.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public UserId(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Delegates to the typed Equals, so default(UserId) == new UserId(0) is true; the other
        /// structs in this file define no such operator, so a == b does not compile for them and
        /// callers use Equals.
        /// </summary>
        public static bool operator ==(UserId left, UserId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(UserId left, UserId right)
        {
            // Plain negation of Equals, keeping != consistent with ==: new UserId(4) != new
            // UserId(5) is true.
            return !left.Equals(right);
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(UserId id)
        {
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is UserId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            // An int's hash code is the int itself, so UserId(42) hashes to 42 and equal IDs hash
            // alike.
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(UserId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<UserId>.CompareTo(UserId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserPlanStatus table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserPlanStatusId :
        IObjectId<long>,
        IComparable<UserPlanStatusId>,
        IEquatable<UserPlanStatusId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserPlanStatusId(long value)
        {
            // No validation: a negative or zero number is stored as given, and the zero case later
            // prints as "UserPlanStatusId(?)".
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserPlanStatusId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            // Interface route to the number; it calls the static method rather than reading _value
            // itself, so both return the same long.
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is UserPlanStatusId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(UserPlanStatusId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserPlanStatusId>.CompareTo(UserPlanStatusId other)
        {
            // Compares the wrapped longs with long.CompareTo: UserPlanStatusId(9) against
            // UserPlanStatusId(40) gives a negative result, equal numbers give 0, and any negative
            // number sorts ahead of zero.
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserPlanStatusId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserReadOnlyCalendarPreference table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserReadOnlyCalendarPreferenceId :
        IObjectId<long>,
        IComparable<UserReadOnlyCalendarPreferenceId>,
        IEquatable<UserReadOnlyCalendarPreferenceId>
    {
        /// <summary>
        /// Readonly field inside a readonly struct, so copies of an ID cannot drift apart; it is
        /// serialized as a data member even though it is private.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserReadOnlyCalendarPreferenceId(long value)
        {
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserReadOnlyCalendarPreferenceId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            // Overrides object equality for boxed use, such as lookups in non-generic collections;
            // anything that is not this exact struct type, including null, compares unequal.
            return obj is UserReadOnlyCalendarPreferenceId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            // The hash derives solely from the long, matching Equals, so dictionaries and hash
            // sets keyed by this ID find equal instances.
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(UserReadOnlyCalendarPreferenceId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserReadOnlyCalendarPreferenceId>.CompareTo(UserReadOnlyCalendarPreferenceId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserReadOnlyCalendarPreferenceId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserRoutineFamilyPreference table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserRoutineFamilyPreferenceId :
        IObjectId<long>,
        IComparable<UserRoutineFamilyPreferenceId>,
        IEquatable<UserRoutineFamilyPreferenceId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserRoutineFamilyPreferenceId(long value)
        {
            // Stores the number as given, so two IDs built from the same long compare equal.
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserRoutineFamilyPreferenceId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is UserRoutineFamilyPreferenceId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            // nameof keeps the printed prefix tied to the struct name, so 8 prints
            // "UserRoutineFamilyPreferenceId(8)" and 0, the default, prints
            // "UserRoutineFamilyPreferenceId(?)".
            return $"{nameof(UserRoutineFamilyPreferenceId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserRoutineFamilyPreferenceId>.CompareTo(UserRoutineFamilyPreferenceId other)
        {
            // Reachable only through IComparable<UserRoutineFamilyPreferenceId>, for example from
            // Comparer<T>.Default; the result is the sign of the long comparison, 3 against 3
            // giving 0.
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserRoutineFamilyPreferenceId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserScheduleHistory table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserScheduleHistoryId :
        IObjectId<long>,
        IComparable<UserScheduleHistoryId>,
        IEquatable<UserScheduleHistoryId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserScheduleHistoryId(long value)
        {
            // Any long is allowed; nothing reserves zero here, though ToString shows zero as "?".
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserScheduleHistoryId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            // Type pattern first, then the typed Equals: a boxed UserScheduleHistoryId(6) equals
            // UserScheduleHistoryId(6), while a boxed UserStampHistoryId(6) does not.
            return obj is UserScheduleHistoryId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(UserScheduleHistoryId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserScheduleHistoryId>.CompareTo(UserScheduleHistoryId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserScheduleHistoryId other)
        {
            // Equality is decided by the wrapped long alone, and GetHashCode and CompareTo use the
            // same number, so all three stay in agreement.
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserSpecialObjectReference table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserSpecialObjectReferenceId :
        IObjectId<long>,
        IComparable<UserSpecialObjectReferenceId>,
        IEquatable<UserSpecialObjectReferenceId>
    {
        /// <summary>
        /// Only field; with no other state, two instances are interchangeable whenever their
        /// numbers match.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserSpecialObjectReferenceId(long value)
        {
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserSpecialObjectReferenceId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            // Explicit IObjectId<long> member that forwards to the static accessor; called through
            // the interface it works on a boxed copy, which still reads the same number since the
            // field is readonly.
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is UserSpecialObjectReferenceId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            // An ID of 1234567890123 prints "UserSpecialObjectReferenceId(1234567890123)"; zero
            // prints with "?" in place of the number.
            return $"{nameof(UserSpecialObjectReferenceId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserSpecialObjectReferenceId>.CompareTo(UserSpecialObjectReferenceId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserSpecialObjectReferenceId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserStampHistory table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserStampHistoryId :
        IObjectId<long>,
        IComparable<UserStampHistoryId>,
        IEquatable<UserStampHistoryId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserStampHistoryId(long value)
        {
            // Accepts the full long range, including long.MinValue and long.MaxValue, with no
            // range checks.
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserStampHistoryId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is UserStampHistoryId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            // Uses long.GetHashCode, so IDs equal under Equals share a hash; different numbers may
            // still collide, which hashed collections resolve through Equals.
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(UserStampHistoryId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserStampHistoryId>.CompareTo(UserStampHistoryId other)
        {
            // Orders by number only: long.MinValue sorts first, then negatives, zero, and
            // positives up to long.MaxValue.
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserStampHistoryId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserStampSetPosition table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserStampSetPositionId :
        IObjectId<long>,
        IComparable<UserStampSetPositionId>,
        IEquatable<UserStampSetPositionId>
    {
        /// <summary>
        /// Serialized as a data member under the data-contract attribute on the struct; the field
        /// cannot be reassigned after the constructor runs.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserStampSetPositionId(long value)
        {
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserStampSetPositionId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            // Boxed comparison path used by object.Equals and non-generic code; a boxed long 7 is
            // not equal to UserStampSetPositionId(7) because the pattern requires this struct
            // type.
            return obj is UserStampSetPositionId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            // Prints "UserStampSetPositionId(n)" for any non-zero n and
            // "UserStampSetPositionId(?)" for zero; the debugger display calls this same method.
            return $"{nameof(UserStampSetPositionId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserStampSetPositionId>.CompareTo(UserStampSetPositionId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserStampSetPositionId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserStampSetStatus table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserStampSetStatusId :
        IObjectId<long>,
        IComparable<UserStampSetStatusId>,
        IEquatable<UserStampSetStatusId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserStampSetStatusId(long value)
        {
            // Stores the long unchanged, so new UserStampSetStatusId(11) wraps exactly 11 and
            // UnsafeGetValue returns 11.
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserStampSetStatusId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            // Same result as UserStampSetStatusId.UnsafeGetValue(this); generic code constrained
            // to IObjectId<long> can read the number through this member.
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is UserStampSetStatusId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(UserStampSetStatusId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserStampSetStatusId>.CompareTo(UserStampSetStatusId other)
        {
            // Ascending order by the long: sorting IDs 30, 2 and 15 through Comparer<T>.Default
            // produces 2, 15, 30.
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserStampSetStatusId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserTaskFamilyPosition table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserTaskFamilyPositionId :
        IObjectId<long>,
        IComparable<UserTaskFamilyPositionId>,
        IEquatable<UserTaskFamilyPositionId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserTaskFamilyPositionId(long value)
        {
            // Wraps the given long as is; zero and negative inputs are not rejected.
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserTaskFamilyPositionId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            // False for null, since the pattern does not match null; true only for a boxed
            // UserTaskFamilyPositionId whose number equals this one.
            return obj is UserTaskFamilyPositionId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            // Zero is the only number replaced by "?"; every other long, negative included, is
            // printed with long.ToString().
            return $"{nameof(UserTaskFamilyPositionId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserTaskFamilyPositionId>.CompareTo(UserTaskFamilyPositionId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserTaskFamilyPositionId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserTaskPreference table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserTaskPreferenceId :
        IObjectId<long>,
        IComparable<UserTaskPreferenceId>,
        IEquatable<UserTaskPreferenceId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserTaskPreferenceId(long value)
        {
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserTaskPreferenceId id)
        {
            // Static form of the accessor, called as UserTaskPreferenceId.UnsafeGetValue(id) with
            // no boxing; the interface member forwards here.
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is UserTaskPreferenceId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            // Hash of the wrapped long, so hashing stays consistent with the typed Equals below.
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(UserTaskPreferenceId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserTaskPreferenceId>.CompareTo(UserTaskPreferenceId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserTaskPreferenceId other)
        {
            // Typed, non-boxing equality used by IEquatable-aware collections:
            // UserTaskPreferenceId(21) equals UserTaskPreferenceId(21) and no other value.
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for UserThemeStatus table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct UserThemeStatusId :
        IObjectId<long>,
        IComparable<UserThemeStatusId>,
        IEquatable<UserThemeStatusId>
    {
        /// <summary>
        /// Private readonly long, the only state of the struct; default(UserThemeStatusId) holds 0L
        /// and so prints as "UserThemeStatusId(?)".
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public UserThemeStatusId(long value)
        {
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(UserThemeStatusId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is UserThemeStatusId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(UserThemeStatusId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<UserThemeStatusId>.CompareTo(UserThemeStatusId other)
        {
            // Explicit IComparable member ordering by number; 100 against 99 gives a positive
            // result.
            return _value.CompareTo(other._value);
        }

        public bool Equals(UserThemeStatusId other)
        {
            // As with the other structs in this file apart from UserId, there is no == operator,
            // so this method or the object override is how two UserThemeStatusId values are
            // compared for equality.
            return _value.Equals(other._value);
        }
    }
}
