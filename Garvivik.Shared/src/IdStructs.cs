/*
 * Defines more single-value identifier structs, most wrapping an int and ReadOnlyScheduleId
 * wrapping a long, so a key of one type is not accepted where another ID type is expected. Each
 * stores its number in one readonly data-member field and hands it out through a static
 * UnsafeGetValue that the IObjectId implementation forwards to. Equality, hashing, ordering and
 * text are all based on that number alone. Zero prints as "?" in ToString, which the debugger
 * display also uses. BillingPlatformId, PlanId and ReadOnlyScheduleId are the only ones here with
 * == and != operators; the rest compare through Equals.
 */
using System;

namespace Garvivik.Shared
{
    /// <summary>
    /// <see cref="Garvivik"/> internal ID for AdDisplayRatio table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct AdDisplayRatioId :
        IObjectId<int>,
        IComparable<AdDisplayRatioId>,
        IEquatable<AdDisplayRatioId>
    {
        /// <summary>
        /// Int-backed, like most IDs in this file; DataMember exposes the private field to
        /// data-contract serialization, and readonly fixes it after construction.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public AdDisplayRatioId(int value)
        {
            // Accepts any int with no checks; new AdDisplayRatioId(0) and
            // default(AdDisplayRatioId) are equal.
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(AdDisplayRatioId id)
        {
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is AdDisplayRatioId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            // Compares with the int literal 0: 0 prints "AdDisplayRatioId(?)", 3 prints
            // "AdDisplayRatioId(3)".
            return $"{nameof(AdDisplayRatioId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<AdDisplayRatioId>.CompareTo(AdDisplayRatioId other)
        {
            // Explicit IComparable member, reached through Comparer<AdDisplayRatioId>.Default or a
            // cast; ordering follows int.CompareTo, so 2 against 7 is negative.
            return _value.CompareTo(other._value);
        }

        public bool Equals(AdDisplayRatioId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for AdRemovalCommodity table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct AdRemovalCommodityId :
        IObjectId<int>,
        IComparable<AdRemovalCommodityId>,
        IEquatable<AdRemovalCommodityId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public AdRemovalCommodityId(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(AdRemovalCommodityId id)
        {
            // Returns the wrapped int directly; the IObjectId<int> member below forwards to this
            // method, so the two cannot disagree.
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            // Null, a boxed int, or a different ID struct holding the same number all yield false;
            // only a boxed AdRemovalCommodityId is passed on to the typed Equals.
            return obj is AdRemovalCommodityId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            // An int's hash code is the int itself, so AdRemovalCommodityId(5) hashes to 5 and
            // equal IDs hash alike.
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(AdRemovalCommodityId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<AdRemovalCommodityId>.CompareTo(AdRemovalCommodityId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(AdRemovalCommodityId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for BillingPlatform table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct BillingPlatformId :
        IObjectId<int>,
        IComparable<BillingPlatformId>,
        IEquatable<BillingPlatformId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public BillingPlatformId(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Routes to the typed Equals, so BillingPlatformId(2) == BillingPlatformId(2) is true, and
        /// default(BillingPlatformId) == new BillingPlatformId(0) is true as well.
        /// </summary>
        public static bool operator ==(BillingPlatformId left, BillingPlatformId right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Negates Equals, keeping != the exact opposite of ==; together they let BillingPlatformId
        /// values be compared with operators, which structs without these definitions cannot do.
        /// </summary>
        public static bool operator !=(BillingPlatformId left, BillingPlatformId right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(BillingPlatformId id)
        {
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is BillingPlatformId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            // Zero prints "BillingPlatformId(?)"; a negative number such as -1 is printed as
            // "BillingPlatformId(-1)" since only zero is special-cased.
            return $"{nameof(BillingPlatformId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<BillingPlatformId>.CompareTo(BillingPlatformId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(BillingPlatformId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for BuiltinStampSetMaster table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct BuiltinStampSetMasterId :
        IObjectId<int>,
        IComparable<BuiltinStampSetMasterId>,
        IEquatable<BuiltinStampSetMasterId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public BuiltinStampSetMasterId(int value)
        {
            // Stores the int as given; two BuiltinStampSetMasterId values built from the same int
            // are equal and hash alike.
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(BuiltinStampSetMasterId id)
        {
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            // Interface route to the number, usable by generic code constrained to IObjectId<int>;
            // on a struct reached through the interface it reads a boxed copy, which holds the
            // same readonly number.
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is BuiltinStampSetMasterId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(BuiltinStampSetMasterId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<BuiltinStampSetMasterId>.CompareTo(BuiltinStampSetMasterId other)
        {
            // Orders by the wrapped int: int.MinValue sorts first and int.MaxValue last, with zero
            // in between.
            return _value.CompareTo(other._value);
        }

        public bool Equals(BuiltinStampSetMasterId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for MasterNotificationFeedMaster table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct MasterNotificationFeedMasterId :
        IObjectId<int>,
        IComparable<MasterNotificationFeedMasterId>,
        IEquatable<MasterNotificationFeedMasterId>
    {
        /// <summary>
        /// Sole field and sole input to equality, hashing, ordering and text, so two instances with
        /// equal numbers behave identically everywhere.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public MasterNotificationFeedMasterId(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(MasterNotificationFeedMasterId id)
        {
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            // Object-level equality for boxed use; the type pattern rejects null and every type
            // other than MasterNotificationFeedMasterId before comparing numbers.
            return obj is MasterNotificationFeedMasterId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            // nameof ties the prefix to the struct name: 12 prints
            // "MasterNotificationFeedMasterId(12)", and zero prints
            // "MasterNotificationFeedMasterId(?)".
            return $"{nameof(MasterNotificationFeedMasterId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<MasterNotificationFeedMasterId>.CompareTo(MasterNotificationFeedMasterId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(MasterNotificationFeedMasterId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for PlanCommodity table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct PlanCommodityId :
        IObjectId<int>,
        IComparable<PlanCommodityId>,
        IEquatable<PlanCommodityId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public PlanCommodityId(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(PlanCommodityId id)
        {
            // Static accessor called as PlanCommodityId.UnsafeGetValue(id), with no boxing of the
            // struct.
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is PlanCommodityId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            // The hash equals the wrapped int, consistent with Equals, so PlanCommodityId works as
            // a dictionary key.
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(PlanCommodityId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<PlanCommodityId>.CompareTo(PlanCommodityId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(PlanCommodityId other)
        {
            // Typed equality on the int; PlanCommodityId has no == operator, so comparisons go
            // through this method or the object override.
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for PlanFeatureMap table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct PlanFeatureMapId :
        IObjectId<int>,
        IComparable<PlanFeatureMapId>,
        IEquatable<PlanFeatureMapId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public PlanFeatureMapId(int value)
        {
            // No range or sign checks on the int; zero is stored and later printed as
            // "PlanFeatureMapId(?)".
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(PlanFeatureMapId id)
        {
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            // A boxed PlanFeatureMapId(4) equals PlanFeatureMapId(4); a boxed PlanId(4) does not,
            // because the pattern needs this exact struct type.
            return obj is PlanFeatureMapId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(PlanFeatureMapId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<PlanFeatureMapId>.CompareTo(PlanFeatureMapId other)
        {
            // Sorting PlanFeatureMapId values 9, 1 and 4 through Comparer<T>.Default gives 1, 4,
            // 9, following int.CompareTo.
            return _value.CompareTo(other._value);
        }

        public bool Equals(PlanFeatureMapId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for Plan table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct PlanId :
        IObjectId<int>,
        IComparable<PlanId>,
        IEquatable<PlanId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public PlanId(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Delegates to Equals, so PlanId(3) == PlanId(3) is true and PlanId(3) == PlanId(8) is
        /// false; PlanId is one of three structs in this file with this operator.
        /// </summary>
        public static bool operator ==(PlanId left, PlanId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(PlanId left, PlanId right)
        {
            // Exact negation of Equals, so != cannot disagree with ==.
            return !left.Equals(right);
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(PlanId id)
        {
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            // Forwards to the static accessor; generic code constrained to IObjectId<int> reads a
            // PlanId's number here.
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is PlanId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            // Prints "PlanId(n)" for non-zero n and "PlanId(?)" for zero, the value a default
            // PlanId holds.
            return $"{nameof(PlanId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<PlanId>.CompareTo(PlanId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(PlanId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for PredefinedContentUris table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct PredefinedContentUriId :
        IObjectId<int>,
        IComparable<PredefinedContentUriId>,
        IEquatable<PredefinedContentUriId>
    {
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public PredefinedContentUriId(int value)
        {
            // Wraps the given int unchanged; nothing prevents zero or negatives.
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(PredefinedContentUriId id)
        {
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is PredefinedContentUriId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            // int.GetHashCode returns the int itself, so PredefinedContentUriId(10) hashes to 10.
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(PredefinedContentUriId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<PredefinedContentUriId>.CompareTo(PredefinedContentUriId other)
        {
            // Ordering by the int alone: 10 against 10 gives 0, matching Equals.
            return _value.CompareTo(other._value);
        }

        public bool Equals(PredefinedContentUriId other)
        {
            // Number-to-number equality; with no == operator on this type, callers compare through
            // Equals.
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for ReadonlySchedule table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct ReadOnlyScheduleId :
        IObjectId<long>,
        IComparable<ReadOnlyScheduleId>,
        IEquatable<ReadOnlyScheduleId>
    {
        /// <summary>
        /// The only long-backed ID in this file, so its accessor returns a long, it implements
        /// IObjectId&lt;long&gt;, and ToString compares against 0L.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        private readonly long _value;

        public ReadOnlyScheduleId(long value)
        {
            _value = value;
        }

        public static bool operator ==(ReadOnlyScheduleId left, ReadOnlyScheduleId right)
        {
            // The operator delegates to the typed Equals on the long: ReadOnlyScheduleId(100) ==
            // ReadOnlyScheduleId(100) is true, and a default instance equals new
            // ReadOnlyScheduleId(0).
            return left.Equals(right);
        }

        public static bool operator !=(ReadOnlyScheduleId left, ReadOnlyScheduleId right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static long UnsafeGetValue(ReadOnlyScheduleId id)
        {
            return id._value;
        }
        long IObjectId<long>.UnsafeGetValue()
        {
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            return obj is ReadOnlyScheduleId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            // Hash from long.GetHashCode, so equal IDs hash alike; numbers beyond the int range
            // still hash, though distinct numbers may collide.
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            // Zero prints "ReadOnlyScheduleId(?)"; 5000000000 prints
            // "ReadOnlyScheduleId(5000000000)", a number that would not fit in the int the other
            // IDs here use.
            return $"{nameof(ReadOnlyScheduleId)}({(_value != 0L ? _value.ToString() : "?")})";
        }

        int IComparable<ReadOnlyScheduleId>.CompareTo(ReadOnlyScheduleId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(ReadOnlyScheduleId other)
        {
            return _value.Equals(other._value);
        }
    }

    /// <summary>
    /// <see cref="Garvivik"/> internal ID for ShopExternalLinkTemplate table.
    /// </summary>
    [global::System.Runtime.Serialization.DataContract]
    [global::System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct ShopExternalLinkTemplateId :
        IObjectId<int>,
        IComparable<ShopExternalLinkTemplateId>,
        IEquatable<ShopExternalLinkTemplateId>
    {
        /// <summary>
        /// Private readonly int marked as a data member; default(ShopExternalLinkTemplateId) holds
        /// 0.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        private readonly int _value;

        public ShopExternalLinkTemplateId(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Not for human consumption, is intended for use by EF
        /// </summary>
        public static int UnsafeGetValue(ShopExternalLinkTemplateId id)
        {
            return id._value;
        }
        int IObjectId<int>.UnsafeGetValue()
        {
            // Forwards to the static accessor, so the interface and static routes return the same
            // int.
            return UnsafeGetValue(this);
        }

        public override bool Equals(object obj)
        {
            // False for null, a boxed int, or any other ID struct; true only for a boxed
            // ShopExternalLinkTemplateId with the same number.
            return obj is ShopExternalLinkTemplateId id &&
                   Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return $"{nameof(ShopExternalLinkTemplateId)}({(_value != 0 ? _value.ToString() : "?")})";
        }

        int IComparable<ShopExternalLinkTemplateId>.CompareTo(ShopExternalLinkTemplateId other)
        {
            // Explicitly implemented, so call it through IComparable<ShopExternalLinkTemplateId>
            // or let Comparer<T>.Default do so; 7 against 3 gives a positive result.
            return _value.CompareTo(other._value);
        }

        public bool Equals(ShopExternalLinkTemplateId other)
        {
            // Typed equality without boxing, used by EqualityComparer<T>.Default since the struct
            // implements IEquatable<ShopExternalLinkTemplateId>.
            return _value.Equals(other._value);
        }
    }
}
