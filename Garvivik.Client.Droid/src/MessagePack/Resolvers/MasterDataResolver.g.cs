#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

#pragma warning disable SA1312 // Camel Cased

namespace MessagePack.Resolvers
{
    using System;
    using MessagePack;

    internal static class MasterDataResolverGetFormatterHelper
    {
        private static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup;

        static MasterDataResolverGetFormatterHelper()
        {
            lookup = new global::System.Collections.Generic.Dictionary<Type, int>(8)
            {
                {typeof(global::Garvivik.Client.Droid.Serialization.MasterData.AdDisplayRatioMasterMessagePackObject), 0 },
                {typeof(global::Garvivik.Client.Droid.Serialization.MasterData.MasterNotificationFeedMasterMessagePackObject), 1 },
                {typeof(global::Garvivik.Client.Droid.Serialization.MasterData.PlanFeatureMapMasterMessagePackObject), 2 },
                {typeof(global::Garvivik.Client.Droid.Serialization.MasterData.PlanMasterMessagePackObject), 3 },
                {typeof(global::Garvivik.Client.Droid.Serialization.MasterData.PredefinedContentUriMasterMessagePackObject), 4 },
                {typeof(global::Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyCalendarMasterMessagePackObject), 5 },
                {typeof(global::Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyScheduleMasterMessagePackObject), 6 },
                {typeof(global::Garvivik.Client.Droid.Serialization.MasterData.StampSetContentMasterMessagePackObject), 7 },
            };
        }

        internal static object GetFormatter(Type t)
        {
            int key;
            if (!lookup.TryGetValue(t, out key)) return null;

            switch (key)
            {
                case 0: return new MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData.AdDisplayRatioMasterMessagePackObjectFormatter();
                case 1: return new MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData.MasterNotificationFeedMasterMessagePackObjectFormatter();
                case 2: return new MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData.PlanFeatureMapMasterMessagePackObjectFormatter();
                case 3: return new MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData.PlanMasterMessagePackObjectFormatter();
                case 4: return new MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData.PredefinedContentUriMasterMessagePackObjectFormatter();
                case 5: return new MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyCalendarMasterMessagePackObjectFormatter();
                case 6: return new MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyScheduleMasterMessagePackObjectFormatter();
                case 7: return new MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData.StampSetContentMasterMessagePackObjectFormatter();
                default: return null;
            }
        }
    }
}
#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 612
#pragma warning restore 618
#pragma warning restore SA1312 // Camel Cased
