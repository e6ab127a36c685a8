// Stands in for the Android host: Android.OS of Mono.Android (Bundle, ...).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    [Register("android/os/Bundle", DoNotGenerateAcw = true)]
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new();

        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }

        public ICollection<string> KeySet() => values.Keys;
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public bool IsEmpty => values.Count == 0;
        public int Size() => values.Count;
        public void Remove(string key) => values.Remove(key);
        public void Clear() => values.Clear();
        public void PutAll(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }
        public Java.Lang.Object Get(string key) => values.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;

        T Read<T>(string key, T fallback) => values.TryGetValue(key, out var v) && v is T t ? t : fallback;

        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string defaultValue) => Read(key, defaultValue);
        public void PutInt(string key, int value) => values[key] = value;
        public int GetInt(string key, int defaultValue = 0) => Read(key, defaultValue);
        public void PutLong(string key, long value) => values[key] = value;
        public long GetLong(string key, long defaultValue = 0) => Read(key, defaultValue);
        public void PutBoolean(string key, bool value) => values[key] = value;
        public bool GetBoolean(string key, bool defaultValue = false) => Read(key, defaultValue);
        public void PutDouble(string key, double value) => values[key] = value;
        public double GetDouble(string key, double defaultValue = 0) => Read(key, defaultValue);
        public void PutFloat(string key, float value) => values[key] = value;
        public float GetFloat(string key, float defaultValue = 0) => Read(key, defaultValue);
        public void PutByteArray(string key, byte[] value) => values[key] = value;
        public byte[] GetByteArray(string key) => Read<byte[]>(key, null);
        public void PutStringArray(string key, string[] value) => values[key] = value;
        public string[] GetStringArray(string key) => Read<string[]>(key, null);
        public void PutIntArray(string key, int[] value) => values[key] = value;
        public int[] GetIntArray(string key) => Read<int[]>(key, null);
        public void PutLongArray(string key, long[] value) => values[key] = value;
        public long[] GetLongArray(string key) => Read<long[]>(key, null);
        public void PutStringArrayList(string key, IList<string> value) => values[key] = value;
        public IList<string> GetStringArrayList(string key) => Read<IList<string>>(key, null);
        public void PutBundle(string key, Bundle value) => values[key] = value;
        public Bundle GetBundle(string key) => Read<Bundle>(key, null);
        public void PutParcelable(string key, IParcelable value) => values[key] = value;
        public Java.Lang.Object GetParcelable(string key) => Read<Java.Lang.Object>(key, null);
        public void PutSerializable(string key, Java.IO.ISerializable value) => values[key] = value;
        public Java.IO.ISerializable GetSerializable(string key) => Read<Java.IO.ISerializable>(key, null);
        public void PutCharSequence(string key, Java.Lang.ICharSequence value) => values[key] = value?.ToString();
        public string GetCharSequence(string key) => Read<string>(key, null);
    }

    public interface IParcelable : IJavaObject { }
}
