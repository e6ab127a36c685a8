// Stands in for the Android host: the shared preferences store behind Context.GetSharedPreferences,
// kept as Android keeps it: an XML map of typed values (shared_prefs/<name>.xml) in the host's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Android.Content
{
    /// <summary>
    /// Keeps preferences in memory, loaded from the XML map file when one exists and rewritten
    /// whole through a temp file on every commit. An editor gathers puts, removals and a clear,
    /// then Commit applies the clear, the removals and the puts in that order under the values
    /// lock.
    /// </summary>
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
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                var v = (string)e.Attribute("value");
                values[(string)e.Attribute("name")] = e.Name.LocalName switch
                {
                    "boolean" => bool.Parse(v),
                    "int" => int.Parse(v, CultureInfo.InvariantCulture),
                    "long" => long.Parse(v, CultureInfo.InvariantCulture),
                    "float" => float.Parse(v, CultureInfo.InvariantCulture),
                    "set" => e.Elements("string").Select(x => x.Value).ToList(),
                    _ => (object)e.Value,
                };
            }
        }

        void Save()
        {
            var map = new XElement("map");
            foreach (var kv in values)
            {
                var name = new XAttribute("name", kv.Key);
                map.Add(kv.Value switch
                {
                    string s => new XElement("string", name, s),
                    List<string> set => new XElement("set", name, set.Select(x => new XElement("string", x))),
                    bool b => new XElement("boolean", name, new XAttribute("value", b ? "true" : "false")),
                    _ => new XElement(kv.Value switch { int => "int", long => "long", _ => "float" }, name,
                        new XAttribute("value", Convert.ToString(kv.Value, CultureInfo.InvariantCulture))),
                });
            }
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            var tmp = path + ".tmp";
            using (var w = new StreamWriter(tmp, false, new UTF8Encoding(false)))
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(w);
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
            /// <summary>
            /// Writes at once like Commit, whereas Android's apply writes to disk in the
            /// background.
            /// </summary>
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
                // Always true; a failed write throws from Save instead of giving false as Android
                // does.
                return true;
            }
        }
    }
}
