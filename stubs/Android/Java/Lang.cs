// Stands in for the Android host: Java.Lang of Mono.Android. Java objects are plain managed
// objects here; each gets a handle in the host's handle table so handles lead back to it.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : IJavaObject, IJavaPeerable, IDisposable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));
        IntPtr handle;

        public Object() : this(IntPtr.Zero, JniHandleOwnership.DoNotTransfer) { }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            SetHandle(handle, transfer);
        }

        public IntPtr Handle => handle;
        public JniObjectReference PeerReference => new JniObjectReference(handle);
        public virtual JniPeerMembers JniPeerMembers => _members;
        protected virtual IntPtr ThresholdClass => IntPtr.Zero;
        protected virtual Type ThresholdType => typeof(Object);
        public Class Class => new Class(GetType());

        /// <summary>Without a JVM a zero handle gets a fresh one; either way the peer is registered.</summary>
        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero)
                HandleTable.Unregister(handle);
            handle = value != IntPtr.Zero ? value : HandleTable.NewHandle();
            HandleTable.RegisterPeer(handle, this);
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class
            => GetObject<T>(handle, transfer);

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class
            => HandleTable.Get(handle) as T;

        public static Object GetObject(IntPtr handle, JniHandleOwnership transfer) => HandleTable.Get(handle) as Object;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing releases nothing here: the handle stays registered in the handle table,
        /// whereas Mono.Android's Dispose deletes the object's JNI reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }


        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(double value) => new Double(value);
        public static implicit operator Object(float value) => new Float(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static implicit operator Object(int[] value) => value == null ? null : new ArrayObject(value);
        public static implicit operator Object(long[] value) => value == null ? null : new ArrayObject(value);
        public static implicit operator Object(string[] value) => value == null ? null : new ArrayObject(value);
        public static implicit operator Object(bool[] value) => value == null ? null : new ArrayObject(value);
        public static implicit operator Object(byte[] value) => value == null ? null : new ArrayObject(value);
        public static implicit operator Object(float[] value) => value == null ? null : new ArrayObject(value);
        public static implicit operator Object(double[] value) => value == null ? null : new ArrayObject(value);
        public static explicit operator int[](Object value) => (int[])((ArrayObject)value)?.Array;
        public static explicit operator long[](Object value) => (long[])((ArrayObject)value)?.Array;
        public static explicit operator string[](Object value) => (string[])((ArrayObject)value)?.Array;
        public static explicit operator bool[](Object value) => (bool[])((ArrayObject)value)?.Array;
        public static explicit operator byte[](Object value) => (byte[])((ArrayObject)value)?.Array;
        public static explicit operator float[](Object value) => (float[])((ArrayObject)value)?.Array;
        public static explicit operator double[](Object value) => (double[])((ArrayObject)value)?.Array;
        public static explicit operator int(Object value) => Convert.ToInt32(((IValue)value).Value);
        public static explicit operator long(Object value) => Convert.ToInt64(((IValue)value).Value);
        public static explicit operator bool(Object value) => Convert.ToBoolean(((IValue)value).Value);
        public static explicit operator double(Object value) => Convert.ToDouble(((IValue)value).Value);
        public static explicit operator float(Object value) => Convert.ToSingle(((IValue)value).Value);
    }

    internal interface IValue { object Value { get; } }

    /// <summary>A Java array held as a Java object.</summary>
    internal sealed class ArrayObject : Object
    {
        public ArrayObject(System.Array array) { Array = array; }
        public System.Array Array { get; }
    }

    public interface ICharSequence : IJavaObject, System.Collections.Generic.IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
        string ToString();
    }

    public interface IComparable : IJavaObject
    {
        int CompareTo(Object o);
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public interface IAppendable : IJavaObject { }

    public class Class : Object
    {
        public Class(Type type) { Type = type; }
        public Type Type { get; }
        /// <summary>
        /// This gives the .NET full name, with '+' for nested types, where Java's getName gives the
        /// Java class name.
        /// </summary>
        public string Name => Type?.FullName;
        public static Class FromType(Type type) => new Class(type);
        public static Class ForName(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                if (asm.GetType(className.Replace('$', '+')) is Type t) return new Class(t);
            throw new ClassNotFoundException(className);
        }
        /// <summary>Initialization and loader play no part on the host: the type is looked up by name.</summary>
        public static Class ForName(string name, bool initialize, ClassLoader loader) => ForName(name);
        public bool IsAssignableFrom(Class c) => Type != null && c?.Type != null && Type.IsAssignableFrom(c.Type);
        public override string ToString() => "class " + Name;
        public override bool Equals(object obj) => obj is Class c && c.Type == Type;
        public override int GetHashCode() => Type?.GetHashCode() ?? 0;
    }

    public sealed class String : Object, ICharSequence, IComparable
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public int CompareTo(Object o) => string.CompareOrdinal(value, o?.ToString());
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public System.Collections.Generic.IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    [Register("java/lang/Enum", DoNotGenerateAcw = true)]
    public abstract class Enum : Object, IComparable
    {
        protected Enum(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>The constant's name, where the host made the constant (Java.Interop.JavaSide).</summary>
        internal string ConstantName;
        /// <summary>
        /// Without ConstantName this falls back to System.Object.ToString, the .NET type name,
        /// where Java's Enum.toString always gives the constant's name.
        /// </summary>
        public override string ToString() => ConstantName ?? base.ToString();
        public virtual string Name() => ToString();
        /// <summary>
        /// Every constant reports ordinal 0 unless a subclass overrides it, so CompareTo returns 0
        /// for any pair; in Java the ordinal is the constant's declaration position.
        /// </summary>
        public virtual int Ordinal() => 0;
        public int CompareTo(Object o) => Ordinal() - ((o as Enum)?.Ordinal() ?? 0);
    }

    public abstract class Number : Object, IValue
    {
        protected Number() { }
        protected Number(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract object Value { get; }
        public int IntValue() => Convert.ToInt32(Value);
        public long LongValue() => Convert.ToInt64(Value);
        /// <summary>
        /// This uses .NET formatting, so a Double holding 1 prints "1" where Java prints "1.0".
        /// </summary>
        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Number n && n.GetType() == GetType() && Equals(n.Value, Value);
        public override int GetHashCode() => Value.GetHashCode();
    }

    public sealed class Integer : Number, IComparable
    {
        readonly int value;
        public Integer(int value) { this.value = value; }
        public override object Value => value;
        public static Integer ValueOf(int i) => new Integer(i);
        public static implicit operator int(Integer value) => value.value;
        public int CompareTo(Object o) => value.CompareTo(((Number)o).IntValue());
    }

    public sealed class Long : Number, IComparable
    {
        readonly long value;
        public Long(long value) { this.value = value; }
        public override object Value => value;
        public static Long ValueOf(long l) => new Long(l);
        public static implicit operator long(Long value) => value.value;
        public int CompareTo(Object o) => value.CompareTo(((Number)o).LongValue());
    }

    public sealed class Short : Number
    {
        readonly short value;
        public Short(short value) { this.value = value; }
        public override object Value => value;
        public static implicit operator short(Short value) => value.value;
    }

    public sealed class Byte : Number
    {
        readonly sbyte value;
        public Byte(sbyte value) { this.value = value; }
        public override object Value => value;
        public static implicit operator sbyte(Byte value) => value.value;
    }

    public sealed class Float : Number
    {
        readonly float value;
        public Float(float value) { this.value = value; }
        public static implicit operator float(Float value) => value.value;
        public override object Value => value;
    }

    public sealed class Double : Number
    {
        readonly double value;
        public Double(double value) { this.value = value; }
        public static implicit operator double(Double value) => value.value;
        public override object Value => value;
    }

    public sealed class Boolean : Object, IValue, IComparable
    {
        readonly bool value;
        public Boolean(bool value) { this.value = value; }
        object IValue.Value => value;
        public static implicit operator bool(Boolean value) => value.value;
        public static Boolean ValueOf(bool b) => new Boolean(b);
        public int CompareTo(Object o) => value.CompareTo(((Boolean)o).value);
        public override string ToString() => value ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean b && b.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    [Register("java/lang/Throwable", DoNotGenerateAcw = true)]
    public class Throwable : System.Exception, IJavaObject, IJavaPeerable
    {
        /// <summary>
        /// Unlike Object.SetHandle, nothing here calls HandleTable.RegisterPeer, so this handle is
        /// never registered as a peer.
        /// </summary>
        readonly IntPtr handle = HandleTable.NewHandle();

        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, Throwable cause) : base(message, cause) { }
        /// <summary>
        /// The given reference and ownership are ignored and the fresh handle is kept, where
        /// Mono.Android wraps the passed Java reference.
        /// </summary>
        public Throwable(IntPtr javaReference, JniHandleOwnership transfer) { }

        public IntPtr Handle => handle;
        public JniObjectReference PeerReference => new JniObjectReference(handle);
        /// <summary>
        /// This is null, where Mono.Android gives the class's peer members.
        /// </summary>
        public virtual JniPeerMembers JniPeerMembers => null;
        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e?.Message);
        /// <summary>
        /// This does nothing and frees no handle.
        /// </summary>
        public void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, Throwable cause) : base(message, cause) { }
        public Exception(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
        public RuntimeException(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Java.Util
{
    [Register("java/util/EnumSet", DoNotGenerateAcw = true)]
    public abstract class EnumSet : Java.Lang.Object
    {
        protected EnumSet(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected EnumSet() { }

        /// <summary>
        /// This returns a list that keeps duplicates and the argument order, where Java's EnumSet
        /// holds each constant once, in ordinal order; for example Of(b, a, b) lists b, a, b.
        /// </summary>
        public static EnumSet Of(Java.Lang.Enum e, params Java.Lang.Enum[] rest)
        {
            var s = new ListEnumSet();
            s.Items.Add(e);
            s.Items.AddRange(rest);
            return s;
        }

        public abstract System.Collections.Generic.IReadOnlyList<Java.Lang.Enum> Elements { get; }

        sealed class ListEnumSet : EnumSet
        {
            public readonly System.Collections.Generic.List<Java.Lang.Enum> Items = new();
            public override System.Collections.Generic.IReadOnlyList<Java.Lang.Enum> Elements => Items;
        }
    }
}

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        /// <summary>Every Java object is a managed object here, so the cast is a managed cast.</summary>
        public static TResult JavaCast<TResult>(this Android.Runtime.IJavaObject instance) where TResult : class, Android.Runtime.IJavaObject
            => Android.Runtime.Extensions.JavaCast<TResult>(instance);
    }
}

namespace Android.Runtime
{
    public static class Extensions
    {
        /// <summary>Every Java object is a managed object here, so the cast is a managed cast.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
            => instance == null ? null : instance as TResult ?? throw new InvalidCastException(
                $"Unable to convert instance of type '{instance.GetType().FullName}' to type '{typeof(TResult).FullName}'.");
    }
}

namespace Java.Lang
{
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public interface ISerializable : Android.Runtime.IJavaObject { }

    /// <summary>A path, with the few file operations the callers use, over System.IO.</summary>
    public class File : Java.Lang.Object, ISerializable
    {
        public File(string path) { Path = path; }
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child)) { }
        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        /// <summary>
        /// Path.GetFullPath only normalizes the path and does not resolve symbolic links, as Java's
        /// getCanonicalPath does.
        /// </summary>
        public string CanonicalPath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public string Parent => System.IO.Path.GetDirectoryName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public bool IsDirectory => System.IO.Directory.Exists(Path);
        public long Length() => System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : 0;

        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            // Directory.Delete without recursion throws IOException on a non-empty directory,
            // where Java's File.delete returns false.
            if (System.IO.Directory.Exists(Path)) { System.IO.Directory.Delete(Path); return true; }
            return false;
        }

        public override string ToString() => Path;
    }
}
