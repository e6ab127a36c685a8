/*
 * Defines twelve identifier structs, each wrapping one int so that ids of different kinds are
 * distinct types that never compare equal to each other. Every struct has the same shape: the
 * constructor stores the int, and the IObjectId<int> member and the static UnsafeGetValue both
 * expose it. Equality, hashing, ordering and text are all derived from that single field. The
 * value 0, which is also what default produces, prints as "?" instead of a number. StampId,
 * StampSetId and ThemeId also define == and != operators, while the other structs compare only
 * through Equals.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    /// <summary>
    /// DataContract on the struct and DataMember on the private field make a contract serializer
    /// write and read _value, so that int is the whole serialized form and its member name is part
    /// of it.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct StampId : IObjectId<int>, IObjectId, System.IComparable<StampId>, System.IEquatable<StampId>
    {
        /// <summary>
        /// Readonly, so an id never changes after construction; default(StampId) holds 0.
        /// </summary>
        [DataMember] private readonly int _value;

        /// <summary>
        /// Accepts any int, including 0 and negative numbers, without checks.
        /// </summary>
        public StampId(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Explicit interface member that forwards to the static UnsafeGetValue, so code holding an
        /// IObjectId&lt;int&gt; reads the same int as code calling the static form.
        /// </summary>
        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(StampId id) => id._value;

        #region Default implementation

        public bool Equals(StampId other) => _value == other._value;

        /// <summary>
        /// Returns false for null and for any other type, even another id struct holding the same
        /// number: StampId(5) against a boxed ThemeId(5) fails the is test.
        /// </summary>
        public override bool Equals(object? obj) => obj is StampId && Equals((StampId) obj);

        /// <summary>
        /// Uses the int's own hash, so ids that are Equal also hash equally, as dictionary and set
        /// keys require.
        /// </summary>
        public override int GetHashCode() => _value.GetHashCode();

        public static bool operator ==(StampId left, StampId right) => left.Equals(right);

        public static bool operator !=(StampId left, StampId right) => !left.Equals(right);

        /// <summary>
        /// Worked example: StampId(42) prints "StampId(42)", while StampId(0) or default(StampId)
        /// prints "StampId(?)"; the DebuggerDisplay attribute shows the same text.
        /// </summary>
        public override string ToString() => $"StampId({(_value == 0 ? "?" : $"{_value}")})";

        /// <summary>
        /// Implemented explicitly, so it is reachable only through IComparable&lt;StampId&gt;, as
        /// Comparer&lt;StampId&gt;.Default and sorting use it; the order is plain int order, so -1
        /// sorts before 0, and 0 sorts before 3.
        /// </summary>
        int System.IComparable<StampId>.CompareTo(StampId other) => _value.CompareTo(other._value);

        #endregion
    }


    /// <summary>
    /// Same single-int pattern as StampId, but without == and != operators.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct StampSetContentId : IObjectId<int>, IObjectId, System.IComparable<StampSetContentId>, System.IEquatable<StampSetContentId>
    {
        [DataMember] private readonly int _value;

        /// <summary>
        /// Stores the int unchecked; it is the struct's only state and its only serialized member.
        /// </summary>
        public StampSetContentId(int value)
        {
            _value = value;
        }

        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(StampSetContentId id) => id._value;

        #region Default implementation

        /// <summary>
        /// With no == operator on this type, compare with this typed Equals, which avoids boxing,
        /// rather than the object overload.
        /// </summary>
        public bool Equals(StampSetContentId other) => _value == other._value;

        public override bool Equals(object? obj) => obj is StampSetContentId && Equals((StampSetContentId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>
        /// A zero value prints as "StampSetContentId(?)", so an unset id stands out in any string
        /// output and in the debugger.
        /// </summary>
        public override string ToString() => $"StampSetContentId({(_value == 0 ? "?" : $"{_value}")})";

        int System.IComparable<StampSetContentId>.CompareTo(StampSetContentId other) => _value.CompareTo(other._value);

        #endregion
    }

    /// <summary>
    /// Same pattern as StampId, including the == and != operators.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct StampSetId : IObjectId<int>, IObjectId, System.IComparable<StampSetId>, System.IEquatable<StampSetId>
    {
        [DataMember] private readonly int _value;

        public StampSetId(int value)
        {
            _value = value;
        }

        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(StampSetId id) => id._value;

        #region Default implementation

        public bool Equals(StampSetId other) => _value == other._value;

        public override bool Equals(object? obj) => obj is StampSetId && Equals((StampSetId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>
        /// Both operators delegate to Equals, so they always agree with it and with GetHashCode.
        /// </summary>
        public static bool operator ==(StampSetId left, StampSetId right) => left.Equals(right);

        public static bool operator !=(StampSetId left, StampSetId right) => !left.Equals(right);

        public override string ToString() => $"StampSetId({(_value == 0 ? "?" : $"{_value}")})";

        /// <summary>
        /// Ascending order follows the raw int, so new StampSetId(2) sorts before new
        /// StampSetId(10).
        /// </summary>
        int System.IComparable<StampSetId>.CompareTo(StampSetId other) => _value.CompareTo(other._value);

        #endregion
    }

    /// <summary>
    /// Same single-int pattern, without == and != operators.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct StampShopId : IObjectId<int>, IObjectId, System.IComparable<StampShopId>, System.IEquatable<StampShopId>
    {
        [DataMember] private readonly int _value;

        public StampShopId(int value)
        {
            _value = value;
        }

        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        /// <summary>
        /// The static form reads the raw int from a concrete StampShopId without going through the
        /// interface.
        /// </summary>
        public static int UnsafeGetValue(StampShopId id) => id._value;

        #region Default implementation

        public bool Equals(StampShopId other) => _value == other._value;

        public override bool Equals(object? obj) => obj is StampShopId && Equals((StampShopId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>
        /// Output example: 7 prints "StampShopId(7)", and 0 prints "StampShopId(?)".
        /// </summary>
        public override string ToString() => $"StampShopId({(_value == 0 ? "?" : $"{_value}")})";

        int System.IComparable<StampShopId>.CompareTo(StampShopId other) => _value.CompareTo(other._value);

        #endregion
    }

    /// <summary>
    /// Same single-int pattern, without == and != operators.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct StampSetCommodityId : IObjectId<int>, IObjectId, System.IComparable<StampSetCommodityId>, System.IEquatable<StampSetCommodityId>
    {
        [DataMember] private readonly int _value;

        public StampSetCommodityId(int value)
        {
            _value = value;
        }

        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(StampSetCommodityId id) => id._value;

        #region Default implementation

        public bool Equals(StampSetCommodityId other) => _value == other._value;

        /// <summary>
        /// Boxed values of other id types, or a plain boxed int such as 3, return false even when
        /// the number matches.
        /// </summary>
        public override bool Equals(object? obj) => obj is StampSetCommodityId && Equals((StampSetCommodityId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => $"StampSetCommodityId({(_value == 0 ? "?" : $"{_value}")})";

        int System.IComparable<StampSetCommodityId>.CompareTo(StampSetCommodityId other) => _value.CompareTo(other._value);

        #endregion
    }

    /// <summary>
    /// Same single-int pattern, without == and != operators.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct StampSetCommoditySKUId : IObjectId<int>, IObjectId, System.IComparable<StampSetCommoditySKUId>, System.IEquatable<StampSetCommoditySKUId>
    {
        [DataMember] private readonly int _value;

        public StampSetCommoditySKUId(int value)
        {
            _value = value;
        }

        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(StampSetCommoditySKUId id) => id._value;

        #region Default implementation

        public bool Equals(StampSetCommoditySKUId other) => _value == other._value;

        public override bool Equals(object? obj) => obj is StampSetCommoditySKUId && Equals((StampSetCommoditySKUId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => $"StampSetCommoditySKUId({(_value == 0 ? "?" : $"{_value}")})";

        /// <summary>
        /// Explicit interface implementation, so it can only be called through
        /// IComparable&lt;StampSetCommoditySKUId&gt;, for example by List.Sort.
        /// </summary>
        int System.IComparable<StampSetCommoditySKUId>.CompareTo(StampSetCommoditySKUId other) => _value.CompareTo(other._value);

        #endregion
    }

    /// <summary>
    /// Same pattern as StampId, including the == and != operators.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct ThemeId : IObjectId<int>, IObjectId, System.IComparable<ThemeId>, System.IEquatable<ThemeId>
    {
        [DataMember] private readonly int _value;

        public ThemeId(int value)
        {
            _value = value;
        }

        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(ThemeId id) => id._value;

        #region Default implementation

        public bool Equals(ThemeId other) => _value == other._value;

        public override bool Equals(object? obj) => obj is ThemeId && Equals((ThemeId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>
        /// Compares only the wrapped int, so new ThemeId(4) == new ThemeId(4) is true and new
        /// ThemeId(0) == default(ThemeId) is true.
        /// </summary>
        public static bool operator ==(ThemeId left, ThemeId right) => left.Equals(right);

        public static bool operator !=(ThemeId left, ThemeId right) => !left.Equals(right);

        public override string ToString() => $"ThemeId({(_value == 0 ? "?" : $"{_value}")})";

        int System.IComparable<ThemeId>.CompareTo(ThemeId other) => _value.CompareTo(other._value);

        #endregion
    }

    /// <summary>
    /// Same single-int pattern, without == and != operators.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct ThemeShopId : IObjectId<int>, IObjectId, System.IComparable<ThemeShopId>, System.IEquatable<ThemeShopId>
    {
        [DataMember] private readonly int _value;

        public ThemeShopId(int value)
        {
            _value = value;
        }

        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(ThemeShopId id) => id._value;

        #region Default implementation

        public bool Equals(ThemeShopId other) => _value == other._value;

        /// <summary>
        /// The is check runs before the cast, so a null or foreign object never reaches the
        /// unboxing cast and this method returns false instead of throwing.
        /// </summary>
        public override bool Equals(object? obj) => obj is ThemeShopId && Equals((ThemeShopId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => $"ThemeShopId({(_value == 0 ? "?" : $"{_value}")})";

        int System.IComparable<ThemeShopId>.CompareTo(ThemeShopId other) => _value.CompareTo(other._value);

        #endregion
    }

    /// <summary>
    /// Same single-int pattern, without == and != operators.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct ThemeCommodityId : IObjectId<int>, IObjectId, System.IComparable<ThemeCommodityId>, System.IEquatable<ThemeCommodityId>
    {
        [DataMember] private readonly int _value;

        public ThemeCommodityId(int value)
        {
            _value = value;
        }

        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(ThemeCommodityId id) => id._value;

        #region Default implementation

        public bool Equals(ThemeCommodityId other) => _value == other._value;

        public override bool Equals(object? obj) => obj is ThemeCommodityId && Equals((ThemeCommodityId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>
        /// Negative values are printed as is, so -1 gives "ThemeCommodityId(-1)"; only exactly 0
        /// becomes "?".
        /// </summary>
        public override string ToString() => $"ThemeCommodityId({(_value == 0 ? "?" : $"{_value}")})";

        int System.IComparable<ThemeCommodityId>.CompareTo(ThemeCommodityId other) => _value.CompareTo(other._value);

        #endregion
    }

    /// <summary>
    /// Same single-int pattern, without == and != operators.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct ThemeCommoditySKUId : IObjectId<int>, IObjectId, System.IComparable<ThemeCommoditySKUId>, System.IEquatable<ThemeCommoditySKUId>
    {
        [DataMember] private readonly int _value;

        public ThemeCommoditySKUId(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Satisfies IObjectId&lt;int&gt; by forwarding to the static UnsafeGetValue.
        /// </summary>
        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(ThemeCommoditySKUId id) => id._value;

        #region Default implementation

        public bool Equals(ThemeCommoditySKUId other) => _value == other._value;

        public override bool Equals(object? obj) => obj is ThemeCommoditySKUId && Equals((ThemeCommoditySKUId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => $"ThemeCommoditySKUId({(_value == 0 ? "?" : $"{_value}")})";

        int System.IComparable<ThemeCommoditySKUId>.CompareTo(ThemeCommoditySKUId other) => _value.CompareTo(other._value);

        #endregion
    }

    /// <summary>
    /// Same single-int pattern, without == and != operators.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct StampShopExternalLinkId : IObjectId<int>, IObjectId, System.IComparable<StampShopExternalLinkId>, System.IEquatable<StampShopExternalLinkId>
    {
        [DataMember] private readonly int _value;

        public StampShopExternalLinkId(int value)
        {
            _value = value;
        }

        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(StampShopExternalLinkId id) => id._value;

        #region Default implementation

        /// <summary>
        /// Plain int comparison, so two ids are equal exactly when their wrapped numbers are equal.
        /// </summary>
        public bool Equals(StampShopExternalLinkId other) => _value == other._value;

        public override bool Equals(object? obj) => obj is StampShopExternalLinkId && Equals((StampShopExternalLinkId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => $"StampShopExternalLinkId({(_value == 0 ? "?" : $"{_value}")})";

        int System.IComparable<StampShopExternalLinkId>.CompareTo(StampShopExternalLinkId other) => _value.CompareTo(other._value);

        #endregion
    }

    /// <summary>
    /// Same single-int pattern, without == and != operators; it is the last of the twelve.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct ThemeShopExternalLinkId : IObjectId<int>, IObjectId, System.IComparable<ThemeShopExternalLinkId>, System.IEquatable<ThemeShopExternalLinkId>
    {
        [DataMember] private readonly int _value;

        public ThemeShopExternalLinkId(int value)
        {
            _value = value;
        }

        int IObjectId<int>.UnsafeGetValue() => UnsafeGetValue(this);

        public static int UnsafeGetValue(ThemeShopExternalLinkId id) => id._value;

        #region Default implementation

        public bool Equals(ThemeShopExternalLinkId other) => _value == other._value;

        public override bool Equals(object? obj) => obj is ThemeShopExternalLinkId && Equals((ThemeShopExternalLinkId) obj);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => $"ThemeShopExternalLinkId({(_value == 0 ? "?" : $"{_value}")})";

        /// <summary>
        /// Ordering matches int.CompareTo, giving a negative, zero or positive result for smaller,
        /// equal or larger wrapped values.
        /// </summary>
        int System.IComparable<ThemeShopExternalLinkId>.CompareTo(ThemeShopExternalLinkId other) => _value.CompareTo(other._value);

        #endregion
    }
}
