// Stands in for the Android host: the Java.Interop layer of Mono.Android. There is no JVM here;
// JNI calls return defaults and object references are entries of the host's handle table.
using System;
using Android.Runtime;

namespace Java.Interop
{
    public enum JniObjectReferenceType { Invalid = 0, Local = 1, Global = 2, WeakGlobal = 3 }

    public struct JniObjectReference
    {
        public IntPtr Handle { get; }
        public JniObjectReferenceType Type { get; }
        public bool IsValid => Handle != IntPtr.Zero;

        public JniObjectReference(IntPtr handle, JniObjectReferenceType type = JniObjectReferenceType.Local)
        {
            Handle = handle;
            Type = handle == IntPtr.Zero ? JniObjectReferenceType.Invalid : type;
        }
    }

    public struct JniArgumentValue
    {
        readonly long value;
        readonly double real;

        public JniArgumentValue(bool value) : this() { this.value = value ? 1 : 0; }
        public JniArgumentValue(sbyte value) : this() { this.value = value; }
        public JniArgumentValue(char value) : this() { this.value = value; }
        public JniArgumentValue(short value) : this() { this.value = value; }
        public JniArgumentValue(int value) : this() { this.value = value; }
        public JniArgumentValue(long value) : this() { this.value = value; }
        public JniArgumentValue(float value) : this() { real = value; }
        public JniArgumentValue(double value) : this() { real = value; }
        public JniArgumentValue(IntPtr value) : this() { this.value = (long)value; }
        public JniArgumentValue(JniObjectReference value) : this() { this.value = (long)value.Handle; }
        public JniArgumentValue(IJavaPeerable value) : this() { this.value = value == null ? 0 : (long)value.PeerReference.Handle; }

        public IntPtr Handle => (IntPtr)value;
    }

    public interface IJavaPeerable : IDisposable
    {
        JniObjectReference PeerReference { get; }
        JniPeerMembers JniPeerMembers { get; }
    }

    public class JniType
    {
        public JniType(string name) { Name = name; }
        public string Name { get; }
        // No Java class exists here, so the class reference is invalid.
        public JniObjectReference PeerReference => default;
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods(this);
            InstanceFields = new JniInstanceFields(this);
            StaticMethods = new JniStaticMethods(this);
            StaticFields = new JniStaticFields(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniInstanceFields InstanceFields { get; }
        public JniStaticMethods StaticMethods { get; }
        public JniStaticFields StaticFields { get; }
    }

    // Each call is a JNI call to a Java class that does not exist here: it does nothing and
    // answers the default value.
    public sealed unsafe class JniInstanceMethods
    {
        readonly JniPeerMembers members;
        internal JniInstanceMethods(JniPeerMembers members) { this.members = members; }

        public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) => default;
        public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }

        public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
        public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => false;
        public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => 0;
        public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => default;

        public void InvokeAbstractVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
        public bool InvokeAbstractBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => false;
        public int InvokeAbstractInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => 0;
        public JniObjectReference InvokeAbstractObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => default;

        public JniObjectReference InvokeNonvirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => default;
    }

    public sealed class JniInstanceFields
    {
        readonly JniPeerMembers members;
        internal JniInstanceFields(JniPeerMembers members) { this.members = members; }

        public bool GetBooleanValue(string encodedMember, IJavaPeerable self) => false;
        public int GetInt32Value(string encodedMember, IJavaPeerable self) => 0;
        public JniObjectReference GetObjectValue(string encodedMember, IJavaPeerable self) => default;
        public void SetValue(string encodedMember, IJavaPeerable self, bool value) { }
        public void SetValue(string encodedMember, IJavaPeerable self, int value) { }
        public void SetValue(string encodedMember, IJavaPeerable self, JniObjectReference value) { }
    }

    public sealed unsafe class JniStaticMethods
    {
        readonly JniPeerMembers members;
        internal JniStaticMethods(JniPeerMembers members) { this.members = members; }

        public void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) { }
        public bool InvokeBooleanMethod(string encodedMember, JniArgumentValue* parameters) => false;
        public int InvokeInt32Method(string encodedMember, JniArgumentValue* parameters) => 0;
        public JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters) => default;
    }

    public sealed class JniStaticFields
    {
        readonly JniPeerMembers members;
        internal JniStaticFields(JniPeerMembers members) { this.members = members; }

        public JniObjectReference GetObjectValue(string encodedMember) => default;
        public int GetInt32Value(string encodedMember) => 0;
        public bool GetBooleanValue(string encodedMember) => false;
    }

    /// <summary>Java class name to managed type lookups registered by the binding assemblies.</summary>
    public static class TypeManager
    {
        static readonly System.Collections.Generic.List<(string[] Packages, Converter<string, Type>[] Lookups)> registrations = new();

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            lock (registrations)
                registrations.Add((packages, lookups));
        }

        /// <summary>Entries are "java/path:Managed.Name"; answers the managed name or null.</summary>
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            foreach (var m in mappings)
            {
                int i = m.IndexOf(':');
                if (i > 0 && string.CompareOrdinal(m, 0, javaType, 0, Math.Max(i, javaType.Length)) == 0 && javaType.Length == i)
                    return m.Substring(i + 1);
            }
            return null;
        }
    }
}
