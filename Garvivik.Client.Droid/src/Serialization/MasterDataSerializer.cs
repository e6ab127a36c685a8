/*
 * Serializes and deserializes values with MessagePack through one composite resolver. In that
 * resolver MasterDataResolver comes first, then CustomTypeFormatterResolver, then
 * StandardResolver. Both methods share the same options and wrap any failure in
 * MasterDataSerializerException, with the target type's full name and the original exception.
 */
using System;
using Android.Content;
using Android.OS;
using Garvivik.Client.Droid.Serialization.MessagePack;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;

namespace Garvivik.Client.Droid.Serialization
{
    /// <summary>
    /// マスターデータ向けのリゾルバーを用いて MessagePack のシリアライズ、デシリアライズを行うクラスです。
    /// </summary>
    public static class MasterDataSerializer
    {
        /// <summary>
        /// CompositeResolver.Create asks the resolvers in the order given, so a formatter from
        /// MasterDataResolver wins over the other two for the same type.
        /// </summary>
        private static readonly MessagePackSerializerOptions
            _optionsForBundleFormatterResolver =
                MessagePackSerializerOptions.Standard
                    .WithResolver(CompositeResolver.Create(
                        MasterDataResolver.Instance,
                        CustomTypeFormatterResolver.Instance,
                        StandardResolver.Instance))
                    .WithSecurity(MessagePackSecurity.TrustedData);

        public static byte[] Serialize<T>(T data)
        {
            try
            {
                return MessagePackSerializer.Serialize(data, _optionsForBundleFormatterResolver);
            }
            catch (Exception innerException)
            {
                var message = typeof(T).FullName + " のシリアライズに失敗しました。";
                // The inner exception keeps the MessagePack error. Because the wrapper is private,
                // it can be caught outside only as Exception.
                throw new MasterDataSerializerException(message, innerException);
            }
        }

        public static T Deserialize<T>(byte[] data)
        {
            try
            {
                return MessagePackSerializer.Deserialize<T>(data, _optionsForBundleFormatterResolver);
            }
            catch (Exception innerException)
            {
                var message = typeof(T).FullName + " のデシリアライズに失敗しました。";
                throw new MasterDataSerializerException(message, innerException);
            }
        }

        private class MasterDataSerializerException : Exception
        {
            public MasterDataSerializerException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
    }
}
