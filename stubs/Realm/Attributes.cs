// Stand-in for the attributes of the Realm .NET library (Realms namespace; not served here) that
// the realm object classes carry: PrimaryKey is read by the object store, the others are markers.
using System;

namespace Realms
{
    /// <summary>Marks the property that keys the objects of a class (one per class).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>Marks a property that must hold a value; kept as a marker only.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredAttribute : Attribute
    {
    }

    /// <summary>Marker the weaver left on stored properties; the store needs no weaving.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WovenPropertyAttribute : Attribute
    {
    }

    /// <summary>Linker hint; has no effect here.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }
}
