// Stands in for the Android host: the Java.Interop layer of Mono.Android. There is no JVM here;
// JNI calls return defaults and object references are entries of the host's handle table, but for
// the members of a Java class whose Java side the host stands in for (JavaSide).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
    // answers the default value, unless the host stands in for that member's Java side (JavaSide).
    public sealed unsafe class JniInstanceMethods
    {
        readonly JniPeerMembers members;
        internal JniInstanceMethods(JniPeerMembers members) { this.members = members; }

        public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) => default;
        public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }

        object Invoke(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
        {
            var args = new IntPtr[JavaSide.CountParameters(encodedMember)];
            for (int i = 0; i < args.Length; i++) args[i] = parameters[i].Handle;
            return JavaSide.Invoke(self, encodedMember, args);
        }

        public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Invoke(encodedMember, self, parameters);
        public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Invoke(encodedMember, self, parameters) is true;
        public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Invoke(encodedMember, self, parameters) is int i ? i : 0;
        public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => JavaSide.Reference(Invoke(encodedMember, self, parameters));

        public void InvokeAbstractVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Invoke(encodedMember, self, parameters);
        public bool InvokeAbstractBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Invoke(encodedMember, self, parameters) is true;
        public int InvokeAbstractInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Invoke(encodedMember, self, parameters) is int i ? i : 0;
        public JniObjectReference InvokeAbstractObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => JavaSide.Reference(Invoke(encodedMember, self, parameters));

        public JniObjectReference InvokeNonvirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => JavaSide.Reference(Invoke(encodedMember, self, parameters));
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

        /// <summary>A Java enum's static field of its own type is one of its constants, the same object each time.</summary>
        public JniObjectReference GetObjectValue(string encodedMember)
        {
            var dot = encodedMember.IndexOf('.');
            return typeof(Java.Lang.Enum).IsAssignableFrom(members.ManagedPeerType) && encodedMember.Substring(dot + 1) == "L" + members.JniPeerTypeName + ";"
                ? JavaSide.Reference(JavaSide.Constant(members.ManagedPeerType, encodedMember.Substring(0, dot)))
                : default;
        }

        public int GetInt32Value(string encodedMember) => 0;
        public bool GetBooleanValue(string encodedMember) => false;
    }

    /// <summary>
    /// The Java side of a bound library's classes where the host stands in for it (the ad SDKs, in
    /// Libs/Ads.cs): a JNI call of a member defined here, on an object of that Java class (its
    /// managed peer's class or a bound base), runs the member's body; other calls answer the default.
    /// The library's Java objects are managed peers of the bound types, their fields kept beside them;
    /// it calls an app's listener through the Java method the listener's bound type registers.
    /// </summary>
    public static class JavaSide
    {
        /// <summary>A member's body: the object called, the arguments as JNI values (handles, numbers).</summary>
        public delegate object Body(object self, IntPtr[] args);

        static readonly Dictionary<string, Body> bodies = new();
        static readonly List<string> methodIds = new() { null };
        static readonly Dictionary<(Type, string), Java.Lang.Enum> constants = new();
        static readonly ConditionalWeakTable<object, Dictionary<string, object>> fields = new();

        // Java's own Enum names its constant.
        static JavaSide() => Define("java/lang/Enum", "toString.()Ljava/lang/String;", (self, args) => ((Java.Lang.Enum)self).ConstantName);

        /// <summary>Defines the body of the member ("name.signature") of the Java class (its JNI name).</summary>
        public static void Define(string javaClass, string encodedMember, Body body)
        {
            lock (bodies) bodies[javaClass + " " + encodedMember] = body;
        }

        /// <summary>The Java fields of a library's object.</summary>
        public static Dictionary<string, object> Fields(object self) => fields.GetOrCreateValue(self);

        /// <summary>Runs the member's body for the object's Java class, or answers null (the default).</summary>
        public static object Invoke(object self, string encodedMember, IntPtr[] args)
        {
            if (self == null) return null;
            for (var t = self.GetType(); t != null; t = t.BaseType)
            {
                var name = t.GetCustomAttribute<RegisterAttribute>(false)?.Name;
                Body body = null;
                if (name != null) lock (bodies) bodies.TryGetValue(name + " " + encodedMember, out body);
                if (body != null) return body(self, args);
            }
            return null;
        }

        /// <summary>A method ID names the method by "name.signature" (the class plays no part without a JVM).</summary>
        public static IntPtr MethodId(string name, string signature)
        {
            lock (methodIds)
            {
                var i = methodIds.IndexOf(name + "." + signature);
                if (i < 0) { methodIds.Add(name + "." + signature); i = methodIds.Count - 1; }
                return (IntPtr)i;
            }
        }

        public static string Member(IntPtr methodId)
        {
            lock (methodIds) return (int)methodId > 0 && (int)methodId < methodIds.Count ? methodIds[(int)methodId] : null;
        }

        public static int CountParameters(string signature)
        {
            int n = 0, i = signature.IndexOf('(') + 1;
            while (i > 0 && i < signature.Length && signature[i] != ')')
            {
                while (signature[i] == '[') i++;
                if (signature[i] == 'L') i = signature.IndexOf(';', i);
                i++; n++;
            }
            return n;
        }

        /// <summary>The JNI reference of a body's answer: a Java object's handle, a new string.</summary>
        public static JniObjectReference Reference(object value) => new JniObjectReference(value switch
        {
            IJavaObject o => o.Handle,
            string s => HandleTable.Add(s),
            _ => IntPtr.Zero,
        });

        static Type TypeOf(string javaClass) => AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
            .First(t => !t.IsInterface && t.GetCustomAttribute<RegisterAttribute>(false)?.Name == javaClass);

        /// <summary>A new object of the library's Java class, as its managed peer.</summary>
        public static Java.Lang.Object New(string javaClass) => (Java.Lang.Object)Activator.CreateInstance(TypeOf(javaClass),
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);

        public static Java.Lang.Enum Constant(string javaClass, string name) => Constant(TypeOf(javaClass), name);

        /// <summary>The enum constant of that name: one object, named by it.</summary>
        public static Java.Lang.Enum Constant(Type type, string name)
        {
            lock (constants)
            {
                if (!constants.TryGetValue((type, name), out var constant))
                {
                    constant = (Java.Lang.Enum)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                        null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
                    constant.ConstantName = name;
                    constants[(type, name)] = constant;
                }
                return constant;
            }
        }

        /// <summary>The library calls the Java method (name, signature) of an app's object: the bound method registered so, overridden or implemented by the app's class.</summary>
        public static void Call(object target, string name, string signature, params object[] args)
        {
            var method = target.GetType().GetInterfaces().Concat(Enumerable.Repeat(target.GetType(), 1))
                .SelectMany(t => t.IsInterface ? t.GetMethods() : Ancestors(t).SelectMany(a => a.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                .First(m => m.GetCustomAttribute<RegisterAttribute>(false) is RegisterAttribute r && r.Name == name && r.Signature == signature);
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException); }
        }

        static IEnumerable<Type> Ancestors(Type t)
        {
            for (; t != null; t = t.BaseType) yield return t;
        }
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
