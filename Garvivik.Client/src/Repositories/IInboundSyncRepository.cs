/*
 * Adds a lookup of any Realm object type by its long primary key.
 */
using Garvivik.Client.Data;
using Realms;

namespace Garvivik.Client.Repositories
{
    public interface IInboundSyncRepository : IInboundSyncRepositoryImpl
    {
        TRealmObject FindRealmObjectOrNull<TRealmObject>(long primaryId)
            where TRealmObject : RealmObject;
    }
}
