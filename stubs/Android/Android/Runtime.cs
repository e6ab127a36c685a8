// Stands in for the Android host: Android.Runtime of Mono.Android (JNI environment, handles,
// registration attributes, Java collections). There is no JVM: method calls answer defaults (but
// where the host stands in for the Java side, Java.Interop.JavaSide); strings, arrays and managed
// peers passed as handles round-trip through a handle table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Java.Interop;

namespace Android.Runtime
{
    /// <summary>
    /// Imitates Mono.Android's Android.Runtime with no JVM behind it. Strings, arrays and
    /// collections passed as handles are held strongly in HandleTable until their reference is
    /// deleted. Managed peers are held only weakly there. Reading a handle with any ownership other
    /// than DoNotTransfer also drops the strongly held value. Instance calls run only for the
    /// members JavaSide resolves, and otherwise answer zero, false or null.
    /// </summary>
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor
        | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Enum | AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType, bool isInterface) : base(jniPeerTypeName, managedPeerType) { }
    }

    public static class JNINativeWrapper
    {
        // Java never calls back here, so the delegate is handed back as it is.
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public struct JValue
    {
        readonly long value;
        readonly double real;
        public static readonly JValue Zero = default;

        public JValue(bool value) : this() { this.value = value ? 1 : 0; }
        public JValue(sbyte value) : this() { this.value = value; }
        public JValue(char value) : this() { this.value = value; }
        public JValue(short value) : this() { this.value = value; }
        public JValue(int value) : this() { this.value = value; }
        public JValue(long value) : this() { this.value = value; }
        public JValue(float value) : this() { real = value; }
        public JValue(double value) : this() { real = value; }
        public JValue(IntPtr value) : this() { this.value = (long)value; }
        public JValue(IJavaObject value) : this() { this.value = value == null ? 0 : (long)value.Handle; }

        internal IntPtr Handle => (IntPtr)value;
    }

    /// <summary>The host's handle table: every managed peer, string or array passed as a handle.</summary>
    public static class HandleTable
    {
        static readonly Dictionary<IntPtr, object> strong = new();
        static readonly Dictionary<IntPtr, WeakReference> weak = new();
        static long next = 0x1000;

        public static IntPtr NewHandle() => (IntPtr)System.Threading.Interlocked.Add(ref next, 4);

        /// <summary>A peer stays reachable only through its owners.</summary>
        public static void RegisterPeer(IntPtr handle, object peer)
        {
            lock (weak)
            {
                weak[handle] = new WeakReference(peer);
                // Peers die without telling the table; entries of collected ones are dropped as it grows.
                if (weak.Count >= pruneAt)
                {
                    foreach (var dead in weak.Where(kv => !kv.Value.IsAlive).Select(kv => kv.Key).ToList()) weak.Remove(dead);
                    pruneAt = Math.Max(4096, weak.Count * 2);
                }
            }
        }

        static int pruneAt = 4096;

        /// <summary>A value (string, array, collection) kept until its reference is deleted.</summary>
        public static IntPtr Add(object value)
        {
            if (value == null)
                return IntPtr.Zero;
            var h = NewHandle();
            lock (weak) strong[h] = value;
            return h;
        }

        public static object Get(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (weak)
            {
                if (strong.TryGetValue(handle, out var v))
                    return v;
                if (weak.TryGetValue(handle, out var w))
                    return w.Target;
            }
            return null;
        }

        public static void Delete(IntPtr handle)
        {
            lock (weak)
            {
                strong.Remove(handle);
                if (weak.TryGetValue(handle, out var w) && !w.IsAlive)
                    weak.Remove(handle);
            }
        }

        public static void Unregister(IntPtr handle)
        {
            lock (weak) weak.Remove(handle);
        }

        internal static object Take(IntPtr handle, JniHandleOwnership transfer)
        {
            var v = Get(handle);
            if (transfer != JniHandleOwnership.DoNotTransfer)
                Delete(handle);
            return v;
        }
    }

    public static unsafe class JNIEnv
    {
        /// <summary>
        /// Zero, where Mono.Android gives the JNIEnv pointer of the calling thread.
        /// </summary>
        public static IntPtr Handle => IntPtr.Zero;

        public static IntPtr NewString(string text) => HandleTable.Add(text);
        public static IntPtr NewString(Java.Lang.ICharSequence text) => HandleTable.Add(text?.ToString());
        public static string GetString(IntPtr value, JniHandleOwnership transfer) => HandleTable.Take(value, transfer) as string;

        public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;
        public static void DeleteLocalRef(IntPtr handle) => HandleTable.Delete(handle);
        public static void DeleteGlobalRef(IntPtr handle) => HandleTable.Delete(handle);
        /// <summary>
        /// Returns the same handle rather than a new global reference, so DeleteGlobalRef on it
        /// also drops the entry the local handle names.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr handle) => handle;

        /// <summary>
        /// Zero, where Mono.Android returns the object's Java class.
        /// </summary>
        public static IntPtr GetObjectClass(IntPtr handle) => IntPtr.Zero;
        /// <summary>
        /// Gives the managed type name of the stored object, not a Java class name.
        /// </summary>
        public static string GetClassNameFromInstance(IntPtr handle) => HandleTable.Get(handle)?.GetType().FullName;
        /// <summary>
        /// True for any non-zero handle whatever klass is, where Mono.Android asks the JVM.
        /// </summary>
        public static bool IsInstanceOf(IntPtr handle, IntPtr klass) => handle != IntPtr.Zero;

        public static IntPtr GetMethodID(IntPtr klass, string name, string signature) => JavaSide.MethodId(name, signature);
        public static IntPtr GetStaticMethodID(IntPtr klass, string name, string signature) => IntPtr.Zero;
        public static IntPtr GetStaticFieldID(IntPtr klass, string name, string signature) => IntPtr.Zero;
        public static IntPtr GetStaticObjectField(IntPtr klass, IntPtr field) => IntPtr.Zero;

        /// <summary>
        /// No instance is made: zero, where Mono.Android creates the Java object.
        /// </summary>
        public static IntPtr StartCreateInstance(string jniClassName, string signature, params JValue[] args) => IntPtr.Zero;
        public static IntPtr StartCreateInstance(Type type, string signature, params JValue[] args) => IntPtr.Zero;
        public static void FinishCreateInstance(IntPtr instance, string signature, params JValue[] args) { }

        // A method the host stands in for the Java side of runs (JavaSide); others answer the default.
        static object Call(IntPtr obj, IntPtr method, JValue* args)
        {
            var member = JavaSide.Member(method);
            if (member == null) return null;
            var values = new IntPtr[JavaSide.CountParameters(member)];
            for (int i = 0; i < values.Length; i++) values[i] = args[i].Handle;
            return JavaSide.Invoke(HandleTable.Get(obj), member, values);
        }

        static IntPtr Reference(object value) => JavaSide.Reference(value).Handle;

        public static void CallVoidMethod(IntPtr obj, IntPtr method) => Call(obj, method, null);
        public static void CallVoidMethod(IntPtr obj, IntPtr method, JValue* args) => Call(obj, method, args);
        public static void CallVoidMethod(IntPtr obj, IntPtr method, JValue[] args) { fixed (JValue* a = args) Call(obj, method, a); }
        public static bool CallBooleanMethod(IntPtr obj, IntPtr method) => Call(obj, method, null) is true;
        public static bool CallBooleanMethod(IntPtr obj, IntPtr method, JValue* args) => Call(obj, method, args) is true;
        public static int CallIntMethod(IntPtr obj, IntPtr method) => Call(obj, method, null) is int i ? i : 0;
        public static int CallIntMethod(IntPtr obj, IntPtr method, JValue* args) => Call(obj, method, args) is int i ? i : 0;
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr method) => Reference(Call(obj, method, null));
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr method, JValue* args) => Reference(Call(obj, method, args));

        public static void CallNonvirtualVoidMethod(IntPtr obj, IntPtr klass, IntPtr method) => Call(obj, method, null);
        public static void CallNonvirtualVoidMethod(IntPtr obj, IntPtr klass, IntPtr method, JValue* args) => Call(obj, method, args);
        public static bool CallNonvirtualBooleanMethod(IntPtr obj, IntPtr klass, IntPtr method) => Call(obj, method, null) is true;
        public static bool CallNonvirtualBooleanMethod(IntPtr obj, IntPtr klass, IntPtr method, JValue* args) => Call(obj, method, args) is true;
        public static IntPtr CallNonvirtualObjectMethod(IntPtr obj, IntPtr klass, IntPtr method) => Reference(Call(obj, method, null));
        public static IntPtr CallNonvirtualObjectMethod(IntPtr obj, IntPtr klass, IntPtr method, JValue* args) => Reference(Call(obj, method, args));

        /// <summary>
        /// Static calls run nothing and answer zero or nothing.
        /// </summary>
        public static IntPtr CallStaticObjectMethod(IntPtr klass, IntPtr method) => IntPtr.Zero;
        public static IntPtr CallStaticObjectMethod(IntPtr klass, IntPtr method, JValue* args) => IntPtr.Zero;
        public static void CallStaticVoidMethod(IntPtr klass, IntPtr method) { }
        public static void CallStaticVoidMethod(IntPtr klass, IntPtr method, JValue* args) { }

        public static IntPtr NewArray<T>(T[] array) => array == null ? IntPtr.Zero : HandleTable.Add(array.Clone());
        public static IntPtr NewArray(Array array) => array == null ? IntPtr.Zero : HandleTable.Add(array.Clone());

        public static Array GetArray(IntPtr array, JniHandleOwnership transfer, Type elementType)
        {
            var a = HandleTable.Take(array, transfer) as Array;
            if (a == null)
                return null;
            var copy = Array.CreateInstance(elementType ?? a.GetType().GetElementType(), a.Length);
            Array.Copy(a, copy, a.Length);
            return copy;
        }

        public static T[] GetArray<T>(IntPtr array) => (HandleTable.Get(array) as Array) is Array a ? CopyOf<T>(a) : null;

        static T[] CopyOf<T>(Array a)
        {
            var r = new T[a.Length];
            Array.Copy(a, r, a.Length);
            return r;
        }

        public static void CopyArray<T>(T[] source, IntPtr destination)
        {
            if (source != null && HandleTable.Get(destination) is Array d)
                Array.Copy(source, d, Math.Min(source.Length, d.Length));
        }

        public static void CopyArray<T>(IntPtr source, T[] destination)
        {
            if (destination != null && HandleTable.Get(source) is Array s)
                Array.Copy(s, destination, Math.Min(s.Length, destination.Length));
        }

    }
}
