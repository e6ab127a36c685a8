/*
 * Supplies formatters through one shared instance that asks MasterDataResolverGetFormatterHelper
 * once for each type and caches the answer in a generic static class. A null answer is cached too,
 * and GetFormatter then returns null for that type.
 */
#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Resolvers
{
    public class MasterDataResolver : global::MessagePack.IFormatterResolver
    {
        public static readonly global::MessagePack.IFormatterResolver Instance = new MasterDataResolver();

        private MasterDataResolver()
        {
        }

        public global::MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>()
        {
            return FormatterCache<T>.Formatter;
        }

        private static class FormatterCache<T>
        {
            internal static readonly global::MessagePack.Formatters.IMessagePackFormatter<T> Formatter;

            static FormatterCache()
            {
                var f = MasterDataResolverGetFormatterHelper.GetFormatter(typeof(T));
                if (f != null)
                {
                    // A failed cast here surfaces as a TypeInitializationException on every later
                    // GetFormatter call for that T.
                    Formatter = (global::MessagePack.Formatters.IMessagePackFormatter<T>)f;
                }
            }
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
