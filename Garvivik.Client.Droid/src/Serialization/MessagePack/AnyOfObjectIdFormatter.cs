/*
 * Gives MessagePack one formatter for each arity of AnyOfObjectId, from two to seven ID types.
 * Every formatter writes the single value returned by UnsafeGetValue and reads it back with
 * ReadInt64 into the constructor. The encoded form is therefore one integer, with no marker of
 * which ID type it came from. Every type argument is constrained to a struct implementing
 * IObjectId<long>.
 */
using System.Diagnostics.CodeAnalysis;
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    /// <summary>
    /// <see cref="AnyOfObjectId{TId1,TId2}"/> に関して MessagePack フォーマッターの実装を提供するクラスです。
    /// 型引数の個数が異なるクラスそれぞれにフォーマッターを定義します。
    /// </summary>
    public class AnyOfObjectIdFormatter<TId1, TId2> : IMessagePackFormatter<AnyOfObjectId<TId1, TId2>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
    {
        /// <summary>
        /// Write picks the smallest MessagePack integer encoding, so for example 5 becomes the
        /// single byte 0x05 instead of a fixed eight-byte field.
        /// </summary>
        public void Serialize(ref MessagePackWriter writer, AnyOfObjectId<TId1, TId2> value, MessagePackSerializerOptions options)
            => writer.Write(AnyOfObjectId<TId1, TId2>.UnsafeGetValue(value));

        /// <summary>
        /// ReadInt64 accepts any MessagePack integer encoding that fits in a long and throws on nil
        /// or any non-integer token.
        /// </summary>
        public AnyOfObjectId<TId1, TId2> Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
            => new AnyOfObjectId<TId1, TId2>(reader.ReadInt64());
    }

    /// <inheritdoc cref="AnyOfObjectIdFormatter{TId1,TId2}"/>
    public class AnyOfObjectIdFormatter<TId1, TId2, TId3> : IMessagePackFormatter<AnyOfObjectId<TId1, TId2, TId3>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
        where TId3 : struct, IObjectId<long>
    {
        /// <summary>
        /// Same encoding as the two-type formatter; the longer type list adds no bytes, only the
        /// number is written.
        /// </summary>
        public void Serialize(ref MessagePackWriter writer, AnyOfObjectId<TId1, TId2, TId3> value, MessagePackSerializerOptions options)
            => writer.Write(AnyOfObjectId<TId1, TId2, TId3>.UnsafeGetValue(value));

        /// <summary>
        /// Nothing in the stream says which of the three ID types the number belongs to; only the
        /// number reaches the constructor.
        /// </summary>
        public AnyOfObjectId<TId1, TId2, TId3> Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
            => new AnyOfObjectId<TId1, TId2, TId3>(reader.ReadInt64());
    }

    /// <inheritdoc cref="AnyOfObjectIdFormatter{TId1,TId2}"/>
    [SuppressMessage("ReSharper", "BadListLineBreaks")]
    [SuppressMessage("ReSharper", "BadParensLineBreaks")]
    [SuppressMessage("ReSharper", "BadTypeParameterEmptyLine")]
    public class AnyOfObjectIdFormatter<TId1, TId2, TId3, TId4> : IMessagePackFormatter<AnyOfObjectId<TId1, TId2, TId3, TId4>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
        where TId3 : struct, IObjectId<long>
        where TId4 : struct, IObjectId<long>
    {
        public void Serialize(ref MessagePackWriter writer, AnyOfObjectId<TId1, TId2, TId3, TId4> value, MessagePackSerializerOptions options)
            => writer.Write(AnyOfObjectId<TId1, TId2, TId3, TId4>.UnsafeGetValue(value));

        /// <summary>
        /// Reads exactly one integer token, so the reader is left right after this value for
        /// whatever formatter encloses it.
        /// </summary>
        public AnyOfObjectId<TId1, TId2, TId3, TId4> Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
            => new AnyOfObjectId<TId1, TId2, TId3, TId4>(reader.ReadInt64());
    }

    /// <inheritdoc cref="AnyOfObjectIdFormatter{TId1,TId2}"/>
    [SuppressMessage("ReSharper", "BadListLineBreaks")]
    [SuppressMessage("ReSharper", "BadParensLineBreaks")]
    [SuppressMessage("ReSharper", "BadTypeParameterEmptyLine")]
    public class AnyOfObjectIdFormatter<TId1, TId2, TId3, TId4, TId5> : IMessagePackFormatter<AnyOfObjectId<TId1, TId2, TId3, TId4, TId5>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
        where TId3 : struct, IObjectId<long>
        where TId4 : struct, IObjectId<long>
        where TId5 : struct, IObjectId<long>
    {
        /// <summary>
        /// Five-type variant; as with the others, only the number from UnsafeGetValue reaches the
        /// stream.
        /// </summary>
        public void Serialize(ref MessagePackWriter writer, AnyOfObjectId<TId1, TId2, TId3, TId4, TId5> value, MessagePackSerializerOptions options)
            => writer.Write(AnyOfObjectId<TId1, TId2, TId3, TId4, TId5>.UnsafeGetValue(value));

        /// <summary>
        /// An unsigned integer above long.MaxValue in the stream makes ReadInt64 throw, so such
        /// data does not produce a wrapper.
        /// </summary>
        public AnyOfObjectId<TId1, TId2, TId3, TId4, TId5> Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
            => new AnyOfObjectId<TId1, TId2, TId3, TId4, TId5>(reader.ReadInt64());
    }

    /// <inheritdoc cref="AnyOfObjectIdFormatter{TId1,TId2}"/>
    [SuppressMessage("ReSharper", "BadListLineBreaks")]
    [SuppressMessage("ReSharper", "BadParensLineBreaks")]
    [SuppressMessage("ReSharper", "BadTypeParameterEmptyLine")]
    public class AnyOfObjectIdFormatter<TId1, TId2, TId3, TId4, TId5, TId6> : IMessagePackFormatter<AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
        where TId3 : struct, IObjectId<long>
        where TId4 : struct, IObjectId<long>
        where TId5 : struct, IObjectId<long>
        where TId6 : struct, IObjectId<long>
    {
        /// <summary>
        /// Six-type variant, producing the same single-integer output.
        /// </summary>
        public void Serialize(ref MessagePackWriter writer, AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6> value, MessagePackSerializerOptions options)
            => writer.Write(AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6>.UnsafeGetValue(value));

        /// <summary>
        /// Same read path as the other arities; the constraints allow six ID types.
        /// </summary>
        public AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6> Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
            => new AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6>(reader.ReadInt64());
    }

    /// <inheritdoc cref="AnyOfObjectIdFormatter{TId1,TId2}"/>
    [SuppressMessage("ReSharper", "BadListLineBreaks")]
    [SuppressMessage("ReSharper", "BadParensLineBreaks")]
    [SuppressMessage("ReSharper", "BadTypeParameterEmptyLine")]
    public class AnyOfObjectIdFormatter<TId1, TId2, TId3, TId4, TId5, TId6, TId7> : IMessagePackFormatter<AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>>
        where TId1 : struct, IObjectId<long>
        where TId2 : struct, IObjectId<long>
        where TId3 : struct, IObjectId<long>
        where TId4 : struct, IObjectId<long>
        where TId5 : struct, IObjectId<long>
        where TId6 : struct, IObjectId<long>
        where TId7 : struct, IObjectId<long>
    {
        /// <summary>
        /// Seven-type variant, writing the same single integer.
        /// </summary>
        public void Serialize(ref MessagePackWriter writer, AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7> value, MessagePackSerializerOptions options)
            => writer.Write(AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>.UnsafeGetValue(value));

        /// <summary>
        /// The formatter holds no state, so one instance can serve any number of calls.
        /// </summary>
        public AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7> Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
            => new AnyOfObjectId<TId1, TId2, TId3, TId4, TId5, TId6, TId7>(reader.ReadInt64());
    }
}
