// Stands in for the Android host: the Java collection wrappers of Mono.Android's Android.Runtime.
// They are plain managed collections; a handle names one through the host's handle table.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
    /// <summary>
    /// Imitates Mono.Android's Java collection wrappers with plain managed collections and no Java
    /// object behind them. FromJniHandle reads the object a handle names in HandleTable, dropping
    /// it unless ownership is DoNotTransfer. It returns that object as it is when it already has
    /// the wanted interface, and otherwise copies its items. ToLocalJniHandle stores the collection
    /// under a new handle, copying it only in JavaArray.
    /// </summary>
    public class JavaList : Java.Lang.Object, IList
    {
        readonly ArrayList items = new();

        public JavaList() { }
        public JavaList(IEnumerable items) { if (items != null) foreach (var i in items) this.items.Add(i); }

        public static IList FromJniHandle(IntPtr handle, JniHandleOwnership transfer) =>
            HandleTable.Take(handle, transfer) is IEnumerable e ? (e as IList ?? new JavaList(e)) : null;

        /// <summary>
        /// The same object is stored rather than copied into a Java list as Mono.Android does, so
        /// later changes to items show through the handle.
        /// </summary>
        public static IntPtr ToLocalJniHandle(IEnumerable items) => items == null ? IntPtr.Zero : HandleTable.Add(items);

        public int Count => items.Count;
        public bool IsSynchronized => false;
        public object SyncRoot => items;
        public bool IsFixedSize => false;
        public bool IsReadOnly => false;
        public object this[int index] { get => items[index]; set => items[index] = value; }
        public int Add(object value) => items.Add(value);
        public void Clear() => items.Clear();
        public bool Contains(object value) => items.Contains(value);
        public int IndexOf(object value) => items.IndexOf(value);
        public void Insert(int index, object value) => items.Insert(index, value);
        public void Remove(object value) => items.Remove(value);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public void CopyTo(Array array, int index) => items.CopyTo(array, index);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class JavaList<T> : Java.Lang.Object, IList<T>
    {
        readonly List<T> items = new();

        public JavaList() { }
        public JavaList(IEnumerable<T> items) { if (items != null) this.items.AddRange(items); }

        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            var v = HandleTable.Take(handle, transfer);
            if (v is IList<T> l) return l;
            if (v is IEnumerable e) { var r = new JavaList<T>(); foreach (var i in e) r.Add((T)i); return r; }
            return null;
        }

        public static IntPtr ToLocalJniHandle(IEnumerable<T> items) => items == null ? IntPtr.Zero : HandleTable.Add(items);

        public T this[int index] { get => items[index]; set => items[index] = value; }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => items.Add(item);
        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        public int IndexOf(T item) => items.IndexOf(item);
        public void Insert(int index, T item) => items.Insert(index, item);
        public bool Remove(T item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class JavaSet<T> : Java.Lang.Object, ICollection<T>
    {
        readonly HashSet<T> items = new();

        public JavaSet() { }
        public JavaSet(IEnumerable<T> items) { if (items != null) foreach (var i in items) this.items.Add(i); }

        public static ICollection<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            var v = HandleTable.Take(handle, transfer);
            if (v is ICollection<T> c) return c;
            if (v is IEnumerable e) { var r = new JavaSet<T>(); foreach (var i in e) r.Add((T)i); return r; }
            return null;
        }

        public static IntPtr ToLocalJniHandle(ICollection<T> items) => items == null ? IntPtr.Zero : HandleTable.Add(items);

        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => items.Add(item);
        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public bool Remove(T item) => items.Remove(item);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class JavaDictionary<K, V> : Java.Lang.Object, IDictionary<K, V>
    {
        readonly Dictionary<K, V> items = new();

        public JavaDictionary() { }
        public JavaDictionary(IDictionary<K, V> items) { if (items != null) foreach (var kv in items) this.items[kv.Key] = kv.Value; }

        public static IDictionary<K, V> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) =>
            HandleTable.Take(handle, transfer) as IDictionary<K, V>;

        public static IntPtr ToLocalJniHandle(IDictionary<K, V> items) => items == null ? IntPtr.Zero : HandleTable.Add(items);

        public V this[K key] { get => items[key]; set => items[key] = value; }
        public ICollection<K> Keys => items.Keys;
        public ICollection<V> Values => items.Values;
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(K key, V value) => items.Add(key, value);
        public void Add(KeyValuePair<K, V> item) => items.Add(item.Key, item.Value);
        public void Clear() => items.Clear();
        public bool Contains(KeyValuePair<K, V> item) => ((ICollection<KeyValuePair<K, V>>)items).Contains(item);
        public bool ContainsKey(K key) => items.ContainsKey(key);
        public void CopyTo(KeyValuePair<K, V>[] array, int arrayIndex) => ((ICollection<KeyValuePair<K, V>>)items).CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<K, V>> GetEnumerator() => items.GetEnumerator();
        public bool Remove(K key) => items.Remove(key);
        public bool Remove(KeyValuePair<K, V> item) => ((ICollection<KeyValuePair<K, V>>)items).Remove(item);
        public bool TryGetValue(K key, out V value) => items.TryGetValue(key, out value);
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class JavaArray<T> : Java.Lang.Object, IList<T>
    {
        readonly T[] items;

        public JavaArray(T[] items) { this.items = items ?? Array.Empty<T>(); }

        public static JavaArray<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) =>
            HandleTable.Take(handle, transfer) is Array a ? new JavaArray<T>(CopyOf(a)) : null;

        static T[] CopyOf(Array a) { var r = new T[a.Length]; Array.Copy(a, r, a.Length); return r; }

        public static IntPtr ToLocalJniHandle(IList<T> items) => items == null ? IntPtr.Zero : HandleTable.Add(new List<T>(items).ToArray());

        public T this[int index] { get => items[index]; set => items[index] = value; }
        public int Count => items.Length;
        public bool IsReadOnly => false;
        public void Add(T item) => throw new NotSupportedException();
        public void Clear() => throw new NotSupportedException();
        public bool Contains(T item) => Array.IndexOf(items, item) >= 0;
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();
        public int IndexOf(T item) => Array.IndexOf(items, item);
        public void Insert(int index, T item) => throw new NotSupportedException();
        public bool Remove(T item) => throw new NotSupportedException();
        public void RemoveAt(int index) => throw new NotSupportedException();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
