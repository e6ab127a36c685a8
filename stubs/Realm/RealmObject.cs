// Stand-in for Realms.RealmObject of the Realm .NET library (not served here): the base class of
// the stored classes. Its public settable instance properties are what the store keeps.
namespace Realms
{
    public abstract class RealmObject
    {
    }
}
