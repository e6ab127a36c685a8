/*
 * Value-type wrapper around an Android manifest permission name, with predefined instances for
 * camera, external-storage writing and calendar reading and writing. Equality, hashing and
 * ToString all use the Id string alone.
 */
using System;

namespace Garvivik.Client.Droid.Infrastructures
{
    // android.manifest.permission
    public readonly struct AndroidPermission : IEquatable<AndroidPermission>
    {
        public static AndroidPermission Camera { get; } = new AndroidPermission("android.permission.CAMERA");
        public static AndroidPermission WriteExternalStorage { get; } = new AndroidPermission("android.permission.WRITE_EXTERNAL_STORAGE");
        public static AndroidPermission ReadCalendar { get; } = new AndroidPermission("android.permission.READ_CALENDAR");
        public static AndroidPermission WriteCalendar { get; } = new AndroidPermission("android.permission.WRITE_CALENDAR");

        /// <summary>
        /// Id is the full permission name, such as android.permission.CAMERA, and is also what
        /// ToString returns.
        /// </summary>
        public string Id { get; }
        public AndroidPermission(string id)
        {
            Id = id;
        }
        public static bool operator ==(AndroidPermission left, AndroidPermission right) => left.Equals(right);
        public static bool operator !=(AndroidPermission left, AndroidPermission right) => !left.Equals(right);
        /// <summary>
        /// string.Equals compares ordinally and case-sensitively, so two instances built from the
        /// same string are equal.
        /// </summary>
        public bool Equals(AndroidPermission other) => string.Equals(Id, other.Id);
        public override bool Equals(object obj) => obj is AndroidPermission other && Equals(other);
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => Id;
    }
}
