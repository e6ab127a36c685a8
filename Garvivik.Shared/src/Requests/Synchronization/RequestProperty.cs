/*
 * Wraps a value with a HasValue flag so that a field can be unspecified, not merely null. Only the
 * constructor sets HasValue, so default(RequestProperty<T>) is unspecified, while new
 * RequestProperty<string>(null) is specified with a null value. Equality and hashing take both the
 * flag and the value into account.
 */
using System;
using System.Collections.Generic;

namespace Garvivik.Shared.Requests.Synchronization
{
    /// <summary>
    /// HasValueがfalse(JSONに含まれないプロパティが存在した、C#側におけるnullが帰ってきた)ときは、なんの更新もしない(利用している値をそのまま採用して処理を進める)
    /// </summary>
    public readonly struct RequestProperty<T> : IEquatable<RequestProperty<T>>, IRequestProperty
    {
        private readonly T _value;
        public T Value {
            get {
                // Reading an unspecified instance throws InvalidOperationException, so check
                // HasValue first.
                if (!HasValue) {
                    throw new InvalidOperationException("値が指定されなかったため、取得できません。");
                }

                return _value;
            }
        }
        public bool HasValue { get; }

        /// <summary>
        /// Goes through Value, so the boxed interface view throws in the same way.
        /// </summary>
        object IRequestProperty.Value => Value;

        public RequestProperty(T value) {
            _value = value;
            HasValue = true;
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            return obj is RequestProperty<T> property && Equals(property);
        }

        public override string ToString() => HasValue ? $"{_value?.ToString() ?? "(null)"}" : "(unspecified)";

        public bool Equals(RequestProperty<T> other) {
            return HasValue == other.HasValue &&
                   EqualityComparer<T>.Default.Equals(_value, other._value);
        }

        /// <summary>
        /// For RequestProperty&lt;int&gt;, new(0) and default both hold 0 but hash to (0*397)^1 = 1
        /// and (0*397)^0 = 0, because bool hashes true as 1.
        /// </summary>
        public override int GetHashCode() {
            // ReSharper disable NonReadonlyMemberInGetHashCode
            return EqualityComparer<T>.Default.GetHashCode(_value) * 397 ^ HasValue.GetHashCode();
            // ReSharper restore NonReadonlyMemberInGetHashCode
        }
    }
}
