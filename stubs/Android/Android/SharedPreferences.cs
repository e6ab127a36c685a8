// Stands in for the Android host: the shared preferences store behind Context.GetSharedPreferences,
// kept as a JSON file of typed values in the host's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Android.Content
{
    internal sealed class FileSharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string path;
        readonly Dictionary<string, object> values = new();

        public FileSharedPreferences(string path)
        {
            this.path = path;
            if (File.Exists(path))
                Load();
        }

        void Load()
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(path));
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                var type = p.Value.GetProperty("t").GetString();
                var v = p.Value.GetProperty("v");
                values[p.Name] = type switch
                {
                    "b" => v.GetBoolean(),
                    "i" => v.GetInt32(),
                    "l" => v.GetInt64(),
                    "f" => v.GetSingle(),
                    "set" => (object)v.EnumerateArray().Select(e => e.GetString()).ToList(),
                    _ => v.GetString(),
                };
            }
        }

        void Save()
        {
            var o = new Dictionary<string, object>();
            foreach (var kv in values)
            {
                var t = kv.Value switch { bool => "b", int => "i", long => "l", float => "f", string => "s", _ => "set" };
                o[kv.Key] = new Dictionary<string, object> { ["t"] = t, ["v"] = kv.Value };
            }
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(o));
            File.Move(tmp, path, true);
        }

        public IDictionary<string, object> All { get { lock (values) return new Dictionary<string, object>(values); } }
        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        T Get<T>(string key, T defValue)
        {
            lock (values)
                return values.TryGetValue(key, out var v) && v is T t ? t : defValue;
        }

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);

        public ICollection<string> GetStringSet(string key, ICollection<string> defValues)
        {
            lock (values)
                return values.TryGetValue(key, out var v) && v is List<string> l ? new List<string>(l) : defValues;
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly FileSharedPreferences owner;
            readonly Dictionary<string, object> changes = new();
            readonly HashSet<string> removals = new();
            bool clear;

            public Editor(FileSharedPreferences owner) { this.owner = owner; }

            ISharedPreferencesEditor Put(string key, object value)
            {
                if (value == null) { removals.Add(key); changes.Remove(key); }
                else { changes[key] = value; removals.Remove(key); }
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values == null ? null : new List<string>(values));
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
            public ISharedPreferencesEditor Clear() { clear = true; return this; }
            public void Apply() => Commit();

            public bool Commit()
            {
                lock (owner.values)
                {
                    if (clear) owner.values.Clear();
                    foreach (var k in removals) owner.values.Remove(k);
                    foreach (var kv in changes) owner.values[kv.Key] = kv.Value;
                    owner.Save();
                }
                changes.Clear(); removals.Clear(); clear = false;
                return true;
            }
        }
    }
}
