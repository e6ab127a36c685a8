/*
 * Realm-persisted record pairing each IdGroup primary key with one long LastId value.
 */
using Realms;

namespace Garvivik.Client.Data
{
    public class IssuanceRealmObjectV1: RealmObject
    {
        [PrimaryKey]
        public int IdGroup { get; set; }
        public long LastId { get; set; }
    }
}
