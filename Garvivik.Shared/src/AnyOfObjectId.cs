/*
 * Defines value-type ids that can stand for one of two to seven other id types, each of which must
 * itself be a struct exposing a long through IObjectId<long>. Every variant stores only the raw
 * long, not which type argument it came from, so the wrapped kind is lost on construction and is
 * chosen again only when the caller names a target type through Cast. Typed constructors read the
 * source number with ObjectId.UnsafeGetValue and Cast rebuilds a typed id with ObjectId.Create, so
 * both helpers must agree on the same long. Equality, hashing and text all work from that single
 * long.
 */
using System;
using JetBrains.Annotations;

namespace Garvivik.Shared
{
    /// <summary>
    /// Two-way variant. Because only the long is kept, an id built from a TId1 and one built from a
    /// TId2 with the same number are equal, and either one can be cast to TId1 or to TId2.
    /// </summary>
    public readonly struct AnyOfObjectId<TId1, TId2>
        : IObjectId<long>, IObjectId, IEquatable<AnyOfObjectId<TId1, TId2>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
    {
        /// <summary>
        /// The raw id; zero is the struct's default value and is printed as a question mark by
        /// ToString.
        /// </summary>
        private readonly long _value;

        /// <summary>
        /// Builds from a raw long with no check against any of the type arguments, so any number,
        /// zero included, is accepted.
        /// </summary>
        public AnyOfObjectId(long value) => _value = value;
        /// <summary>
        /// Copies only the number out of the TId1; nothing records that it was a TId1, so Cast to
        /// TId2 on the result yields a TId2 with the same number.
        /// </summary>
        public AnyOfObjectId(TId1 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId2 value) => _value = ObjectId.UnsafeGetValue(value);
        /// <summary>
        /// The implicit conversions let a TId1 or TId2 be passed wherever this union is expected; a
        /// TId1 holding 42 becomes a union holding 42.
        /// </summary>
        public static implicit operator AnyOfObjectId<TId1, TId2>(TId1 value) => new AnyOfObjectId<TId1, TId2>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2>(TId2 value) => new AnyOfObjectId<TId1, TId2>(value);

        /// <summary>
        /// Only this two-way variant declares == and !=; both defer to Equals, so they compare the
        /// raw long alone.
        /// </summary>
        public static bool operator ==(AnyOfObjectId<TId1, TId2> left, AnyOfObjectId<TId1, TId2> right) => left.Equals(right);
        public static bool operator !=(AnyOfObjectId<TId1, TId2> left, AnyOfObjectId<TId1, TId2> right) => !left.Equals(right);

        /// <summary>
        /// Static accessor for the raw long, in the same form as the ObjectId.UnsafeGetValue call
        /// used by the constructors.
        /// </summary>
        public static long UnsafeGetValue(AnyOfObjectId<TId1, TId2> id) => id._value;

        /// <summary>
        /// Boxed comparison: an object that is not exactly this closed generic type, such as a bare
        /// TId1 or a union with other type arguments, gives false even when the numbers match.
        /// </summary>
        public override bool Equals(object obj) => obj is AnyOfObjectId<TId1, TId2> && Equals((AnyOfObjectId<TId1, TId2>)obj);

        /// <summary>
        /// Hashes only the long, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>
        /// Lists the type-argument names in declared order and then the value, shaped like
        /// AnyOf&lt;first, second&gt;(42), or with a question mark in place of the number when it
        /// is zero; the name text comes from ObjectId.FormatTypeName.
        /// </summary>
        public override string ToString() => "AnyOf<" + ObjectId.FormatTypeName(typeof(TId1)) + ", " + ObjectId.FormatTypeName(typeof(TId2)) + ">(" + (_value == 0L ? "?" : _value.ToString()) + ")";

        /// <summary>
        /// Explicit interface implementation, so generic code constrained to IObjectId&lt;long&gt;
        /// can read the raw value without knowing this is a union.
        /// </summary>
        long IObjectId<long>.UnsafeGetValue() => _value;
        public bool Equals(AnyOfObjectId<TId1, TId2> other) => _value == other._value;
        /// <summary>
        /// The dummy argument is never read; its static type alone selects the overload, so
        /// Cast(default(TId1)) returns a TId1. No check is made that the stored number came from a
        /// TId1.
        /// </summary>
        public TId1 Cast(TId1 dummy) => ObjectId.Create<TId1, long>(_value);
        public TId2 Cast(TId2 dummy) => ObjectId.Create<TId2, long>(_value);
    }

    /// <summary>
    /// Three-way variant with the same storage, equality and Cast rules as the two-way form; it
    /// declares no == or != operators, so compare values with Equals.
    /// </summary>
    public readonly struct AnyOfObjectId<TId1, TId2, TId3>
        : IObjectId<long>, IObjectId, IEquatable<AnyOfObjectId<TId1, TId2, TId3>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
        where TId3 : struct, IObjectId<long>
    {
        private readonly long _value;

        public AnyOfObjectId(long value) => _value = value;
        /// <summary>
        /// As in every typed constructor, only the number survives; the source type is dropped.
        /// </summary>
        public AnyOfObjectId(TId1 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId2 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId3 value) => _value = ObjectId.UnsafeGetValue(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3>(TId1 value) => new AnyOfObjectId<TId1, TId2, TId3>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3>(TId2 value) => new AnyOfObjectId<TId1, TId2, TId3>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3>(TId3 value) => new AnyOfObjectId<TId1, TId2, TId3>(value);

        public static long UnsafeGetValue(AnyOfObjectId<TId1, TId2, TId3> id) => id._value;

        public override bool Equals(object obj) => obj is AnyOfObjectId<TId1, TId2, TId3> && Equals((AnyOfObjectId<TId1, TId2, TId3>)obj);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => "AnyOf<" + ObjectId.FormatTypeName(typeof(TId1)) + ", " + ObjectId.FormatTypeName(typeof(TId2)) + ", " + ObjectId.FormatTypeName(typeof(TId3)) + ">(" + (_value == 0L ? "?" : _value.ToString()) + ")";

        long IObjectId<long>.UnsafeGetValue() => _value;
        public bool Equals(AnyOfObjectId<TId1, TId2, TId3> other) => _value == other._value;
        /// <summary>
        /// Casting is unchecked here as well: any of the three target types can be produced from
        /// any stored number.
        /// </summary>
        public TId1 Cast(TId1 dummy) => ObjectId.Create<TId1, long>(_value);
        public TId2 Cast(TId2 dummy) => ObjectId.Create<TId2, long>(_value);
        public TId3 Cast(TId3 dummy) => ObjectId.Create<TId3, long>(_value);
    }

    /// <summary>
    /// Four-way variant; it behaves like the three-way form, including the absence of == and !=
    /// operators.
    /// </summary>
    public readonly struct AnyOfObjectId<TId1, TId2, TId3, TId4>
        : IObjectId<long>, IObjectId, IEquatable<AnyOfObjectId<TId1, TId2, TId3, TId4>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
        where TId3 : struct, IObjectId<long>
        where TId4 : struct, IObjectId<long>
    {
        private readonly long _value;

        public AnyOfObjectId(long value) => _value = value;
        public AnyOfObjectId(TId1 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId2 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId3 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId4 value) => _value = ObjectId.UnsafeGetValue(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4>(TId1 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4>(TId2 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4>(TId3 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4>(TId4 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4>(value);

        public static long UnsafeGetValue(AnyOfObjectId<TId1, TId2, TId3, TId4> id) => id._value;

        public override bool Equals(object obj) => obj is AnyOfObjectId<TId1, TId2, TId3, TId4> && Equals((AnyOfObjectId<TId1, TId2, TId3, TId4>)obj);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => "AnyOf<" + ObjectId.FormatTypeName(typeof(TId1)) + ", " + ObjectId.FormatTypeName(typeof(TId2)) + ", " + ObjectId.FormatTypeName(typeof(TId3)) + ", " + ObjectId.FormatTypeName(typeof(TId4)) + ">(" + (_value == 0L ? "?" : _value.ToString()) + ")";

        long IObjectId<long>.UnsafeGetValue() => _value;
        public bool Equals(AnyOfObjectId<TId1, TId2, TId3, TId4> other) => _value == other._value;
        /// <summary>
        /// Each overload wraps the same stored long in the type of its dummy argument through
        /// ObjectId.Create.
        /// </summary>
        public TId1 Cast(TId1 dummy) => ObjectId.Create<TId1, long>(_value);
        public TId2 Cast(TId2 dummy) => ObjectId.Create<TId2, long>(_value);
        public TId3 Cast(TId3 dummy) => ObjectId.Create<TId3, long>(_value);
        public TId4 Cast(TId4 dummy) => ObjectId.Create<TId4, long>(_value);
    }

    /// <summary>
    /// Five-way variant. It offers only the raw-long constructor, with no typed constructors,
    /// implicit conversions or Cast methods, so a value is built from a long, such as one read with
    /// ObjectId.UnsafeGetValue, and read back through UnsafeGetValue.
    /// </summary>
    public readonly struct
        AnyOfObjectId<TId1, TId2, TId3, TId4, TId5> : IObjectId<long>, IObjectId,
        IEquatable<AnyOfObjectId<TId1, TId2, TId3, TId4, TId5>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
        where TId3 : struct, IObjectId<long>
        where TId4 : struct, IObjectId<long>
        where TId5 : struct, IObjectId<long>
    {
        private readonly long _value;

        /// <summary>
        /// Sole way to build this variant; the number is stored as given.
        /// </summary>
        public AnyOfObjectId(long value) => _value = value;

        public static long UnsafeGetValue(AnyOfObjectId<TId1, TId2, TId3, TId4, TId5> id) => id._value;

        /// <summary>
        /// Equality and hashing still compare only the raw long, so the five type arguments play no
        /// part in it.
        /// </summary>
        public override bool Equals(object obj) => obj is AnyOfObjectId<TId1, TId2, TId3, TId4, TId5> && Equals((AnyOfObjectId<TId1, TId2, TId3, TId4, TId5>)obj);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => "AnyOf<" + ObjectId.FormatTypeName(typeof(TId1)) + ", " + ObjectId.FormatTypeName(typeof(TId2)) + ", " + ObjectId.FormatTypeName(typeof(TId3)) + ", " + ObjectId.FormatTypeName(typeof(TId4)) + ", " + ObjectId.FormatTypeName(typeof(TId5)) + ">(" + (_value == 0L ? "?" : _value.ToString()) + ")";

        long IObjectId<long>.UnsafeGetValue() => _value;
        public bool Equals(AnyOfObjectId<TId1, TId2, TId3, TId4, TId5> other) => _value == other._value;
    }

    /// <summary>
    /// Six-way variant with the same limited surface as the five-way form: a raw-long constructor,
    /// equality, hashing, text and raw value access.
    /// </summary>
    public readonly struct
        AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6> : IObjectId<long>, IObjectId,
        IEquatable<AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
        where TId3 : struct, IObjectId<long>
        where TId4 : struct, IObjectId<long>
        where TId5 : struct, IObjectId<long>
        where TId6 : struct, IObjectId<long>
    {
        private readonly long _value;

        public AnyOfObjectId(long value) => _value = value;

        public static long UnsafeGetValue(AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6> id) => id._value;

        public override bool Equals(object obj) => obj is AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6> && Equals((AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6>)obj);

        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>
        /// Prints six type names in declared order, then the value, or a question mark when it is
        /// zero.
        /// </summary>
        public override string ToString() => "AnyOf<" + ObjectId.FormatTypeName(typeof(TId1)) + ", " + ObjectId.FormatTypeName(typeof(TId2)) + ", " + ObjectId.FormatTypeName(typeof(TId3)) + ", " + ObjectId.FormatTypeName(typeof(TId4)) + ", " + ObjectId.FormatTypeName(typeof(TId5)) + ", " + ObjectId.FormatTypeName(typeof(TId6)) + ">(" + (_value == 0L ? "?" : _value.ToString()) + ")";

        long IObjectId<long>.UnsafeGetValue() => _value;
        public bool Equals(AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6> other) => _value == other._value;
    }

    /// <summary>
    /// Seven-way variant, which again has typed constructors, implicit conversions from each of its
    /// seven type arguments and one Cast per type, but, like the three- to six-way forms, no == or
    /// != operators.
    /// </summary>
    public readonly struct
        AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7> : IObjectId<long>, IObjectId,
        IEquatable<AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
        where TId3 : struct, IObjectId<long>
        where TId4 : struct, IObjectId<long>
        where TId5 : struct, IObjectId<long>
        where TId6 : struct, IObjectId<long>
        where TId7 : struct, IObjectId<long>
    {
        private readonly long _value;

        public AnyOfObjectId(long value) => _value = value;
        public AnyOfObjectId(TId1 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId2 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId3 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId4 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId5 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId6 value) => _value = ObjectId.UnsafeGetValue(value);
        public AnyOfObjectId(TId7 value) => _value = ObjectId.UnsafeGetValue(value);
        /// <summary>
        /// Each implicit conversion goes through the matching typed constructor, so only the number
        /// is kept.
        /// </summary>
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(TId1 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(TId2 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(TId3 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(TId4 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(TId5 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(TId6 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(value);
        public static implicit operator AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(TId7 value) => new AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(value);

        public static long UnsafeGetValue(AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7> id) => id._value;

        public override bool Equals(object obj) => obj is AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7> && Equals((AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>)obj);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => "AnyOf<" + ObjectId.FormatTypeName(typeof(TId1)) + ", " + ObjectId.FormatTypeName(typeof(TId2)) + ", " + ObjectId.FormatTypeName(typeof(TId3)) + ", " + ObjectId.FormatTypeName(typeof(TId4)) + ", " + ObjectId.FormatTypeName(typeof(TId5)) + ", " + ObjectId.FormatTypeName(typeof(TId6)) + ", " + ObjectId.FormatTypeName(typeof(TId7)) + ">(" + (_value == 0L ? "?" : _value.ToString()) + ")";

        long IObjectId<long>.UnsafeGetValue() => _value;
        public bool Equals(AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7> other) => _value == other._value;
        /// <summary>
        /// Each Cast rebuilds a typed id from the stored long with ObjectId.Create; which overload
        /// runs depends only on the static type of the unused dummy argument.
        /// </summary>
        public TId1 Cast(TId1 dummy) => ObjectId.Create<TId1, long>(_value);
        public TId2 Cast(TId2 dummy) => ObjectId.Create<TId2, long>(_value);
        public TId3 Cast(TId3 dummy) => ObjectId.Create<TId3, long>(_value);
        public TId4 Cast(TId4 dummy) => ObjectId.Create<TId4, long>(_value);
        public TId5 Cast(TId5 dummy) => ObjectId.Create<TId5, long>(_value);
        public TId6 Cast(TId6 dummy) => ObjectId.Create<TId6, long>(_value);
        public TId7 Cast(TId7 dummy) => ObjectId.Create<TId7, long>(_value);
    }
}
