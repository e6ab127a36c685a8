// Stand-in for the storage engine behind Realms.Realm of the Realm .NET library (not served here):
// one in-memory object store per database file, shared by every Realm opened on that path, kept
// in the file as JSON (one array per class) and written whole on each commit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace Realms
{
    internal sealed class RealmStore
    {
        private static readonly Dictionary<string, RealmStore> _stores = new Dictionary<string, RealmStore>(StringComparer.Ordinal);

        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IgnoreReadOnlyProperties = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        };

        private static readonly Regex _generationPattern = new Regex("^\\{\"generation\":\"([0-9a-f]{32})\"");

        private readonly Dictionary<string, JsonElement> _committed = new Dictionary<string, JsonElement>(StringComparer.Ordinal);
        private readonly Dictionary<Type, IRealmTable> _tables = new Dictionary<Type, IRealmTable>();
        private int _writeDepth;

        private RealmStore(string path)
        {
            FilePath = path;
        }

        internal object Sync { get; } = new object();
        internal string FilePath { get; }
        internal string Generation { get; private set; }
        internal ulong SchemaVersion { get; set; }
        internal bool IsInTransaction => _writeDepth > 0;

        /// <summary>
        /// Returns the store of the configured file, loading it when it is not loaded yet or when
        /// the file was replaced since (moved away, restored from a backup), creating the file when
        /// missing, and running the migration callback when the file's schema version is older.
        /// </summary>
        internal static RealmStore Open(RealmConfigurationBase config)
        {
            RealmStore store;
            lock (_stores)
            {
                var path = config.DatabasePath;
                if (!_stores.TryGetValue(path, out store) || !store.IsCurrent())
                {
                    store = Load(path, config.SchemaVersion);
                    _stores[path] = store;
                }
            }

            store.EnsureSchema(config);
            return store;
        }

        private static RealmStore Load(string path, ulong newFileSchemaVersion)
        {
            var store = new RealmStore(path);
            if (!File.Exists(path))
            {
                store.SchemaVersion = newFileSchemaVersion;
                store.Save();
                return store;
            }

            using (var document = JsonDocument.Parse(File.ReadAllBytes(path)))
            {
                var root = document.RootElement;
                if (root.ValueKind != JsonValueKind.Object
                    || !root.TryGetProperty("generation", out var generation)
                    || !root.TryGetProperty("schemaVersion", out var schemaVersion)
                    || !root.TryGetProperty("tables", out var tables)
                    || tables.ValueKind != JsonValueKind.Object)
                {
                    throw new InvalidDataException($"{path} is not a database file.");
                }

                store.Generation = generation.GetString();
                store.SchemaVersion = schemaVersion.GetUInt64();
                foreach (var table in tables.EnumerateObject())
                {
                    if (table.Value.ValueKind != JsonValueKind.Array)
                    {
                        throw new InvalidDataException($"{path}: table {table.Name} is not an array.");
                    }

                    store._committed[table.Name] = table.Value.Clone();
                }
            }

            return store;
        }

        /// <summary>True when the file on disk is still the one this store last read or wrote.</summary>
        private bool IsCurrent()
        {
            try
            {
                if (!File.Exists(FilePath)) return false;
                var head = new byte[64];
                int read;
                using (var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    read = stream.Read(head, 0, head.Length);
                }

                var match = _generationPattern.Match(Encoding.ASCII.GetString(head, 0, read));
                return match.Success && match.Groups[1].Value == Generation;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private void EnsureSchema(RealmConfigurationBase config)
        {
            lock (Sync)
            {
                if (SchemaVersion == config.SchemaVersion) return;
                if (SchemaVersion > config.SchemaVersion)
                {
                    throw new InvalidOperationException(
                        $"{FilePath} has schema version {SchemaVersion}, newer than the configured {config.SchemaVersion}.");
                }

                var oldVersion = SchemaVersion;
                var oldStore = Load(FilePath, oldVersion);
                BeginWrite();
                var committed = false;
                try
                {
                    var callback = (config as RealmConfiguration)?.MigrationCallback;
                    callback?.Invoke(new Migration(new Realm(oldStore), new Realm(this)), oldVersion);
                    SchemaVersion = config.SchemaVersion;
                    Commit();
                    committed = true;
                }
                finally
                {
                    if (!committed)
                    {
                        SchemaVersion = oldVersion;
                        Rollback();
                    }
                }
            }
        }

        internal RealmTable<T> GetTable<T>() where T : RealmObject
        {
            return (RealmTable<T>)GetTable(typeof(T));
        }

        internal IRealmTable GetTable(Type type)
        {
            lock (Sync)
            {
                if (!_tables.TryGetValue(type, out var table))
                {
                    table = (IRealmTable)Activator.CreateInstance(typeof(RealmTable<>).MakeGenericType(type), this);
                    if (_committed.TryGetValue(table.Name, out var rows))
                    {
                        table.Restore(rows);
                    }

                    _tables[type] = table;
                }

                return table;
            }
        }

        internal void EnsureWritable()
        {
            if (!IsInTransaction)
            {
                throw new InvalidOperationException("Cannot modify managed objects outside of a write transaction.");
            }
        }

        /// <summary>
        /// Here a nested call only raises the depth, and the matching Commit or Rollback lowers it
        /// again, whereas Realm refuses to begin a write transaction on a Realm that is already in
        /// one.
        /// </summary>
        internal void BeginWrite()
        {
            lock (Sync)
            {
                _writeDepth++;
            }
        }

        /// <summary>Writes the store; when the write fails the objects go back to the last commit.</summary>
        internal void Commit()
        {
            lock (Sync)
            {
                try
                {
                    Save();
                }
                catch
                {
                    RestoreCommitted();
                    throw;
                }
                finally
                {
                    _writeDepth--;
                }
            }
        }

        /// <summary>Puts every loaded class back to its last committed rows, reusing the instances.</summary>
        internal void Rollback()
        {
            lock (Sync)
            {
                try
                {
                    RestoreCommitted();
                }
                finally
                {
                    _writeDepth--;
                }
            }
        }

        private void RestoreCommitted()
        {
            foreach (var table in _tables.Values)
            {
                table.Restore(_committed.TryGetValue(table.Name, out var rows) ? rows : (JsonElement?)null);
            }
        }

        /// <summary>Writes every class to the file (through a temporary file, then a move).</summary>
        private void Save()
        {
            // Each commit writes the whole store as one JSON document, one array per class, unlike
            // Realm, whose file is in its own binary format.
            var tables = new Dictionary<string, JsonElement>(_committed, StringComparer.Ordinal);
            foreach (var table in _tables.Values)
            {
                tables[table.Name] = table.Serialize();
            }

            var generation = Guid.NewGuid().ToString("N");
            var directory = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            var temporary = FilePath + ".writing";
            using (var stream = new FileStream(temporary, FileMode.Create, FileAccess.Write, FileShare.None))
            using (var writer = new Utf8JsonWriter(stream))
            {
                writer.WriteStartObject();
                writer.WriteString("generation", generation);
                writer.WriteNumber("schemaVersion", SchemaVersion);
                writer.WriteStartObject("tables");
                foreach (var pair in tables.OrderBy(x => x.Key, StringComparer.Ordinal))
                {
                    writer.WritePropertyName(pair.Key);
                    pair.Value.WriteTo(writer);
                }

                writer.WriteEndObject();
                writer.WriteEndObject();
            }

            File.Move(temporary, FilePath, true);
            Generation = generation;
            foreach (var pair in tables)
            {
                _committed[pair.Key] = pair.Value;
            }
        }
    }

    internal interface IRealmTable
    {
        string Name { get; }
        JsonElement Serialize();
        void Restore(JsonElement? rows);
        RealmObject AddObject(RealmObject obj, bool update);
        void Remove(RealmObject obj);
    }

    /// <summary>The objects of one class, in insertion order, indexed by primary key when it has one.</summary>
    internal sealed class RealmTable<T> : IRealmTable where T : RealmObject
    {
        private static readonly object NullKey = new object();
        private static readonly PropertyInfo _primaryKey = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null);
        /// <summary>
        /// Every public property with a public setter and no index parameters counts as stored
        /// here, even one marked with Realm's Ignored attribute, which Realm leaves out of the
        /// schema.
        /// </summary>
        private static readonly PropertyInfo[] _stored = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0)
            .ToArray();

        private readonly RealmStore _store;
        private readonly List<T> _items = new List<T>();
        private readonly Dictionary<object, T> _byKey = new Dictionary<object, T>();

        public RealmTable(RealmStore store)
        {
            _store = store;
        }

        /// <summary>
        /// The table is always named after the class here, while Realm stores a class under the
        /// name given by a MapTo attribute when it has one.
        /// </summary>
        public string Name => typeof(T).Name;
        internal RealmStore Store => _store;

        internal static object KeyOf(object value)
        {
            switch (value)
            {
                case null: return NullKey;
                case sbyte or byte or short or ushort or int or uint or long: return Convert.ToInt64(value);
                default: return value;
            }
        }

        internal T[] Snapshot()
        {
            lock (_store.Sync)
            {
                return _items.ToArray();
            }
        }

        internal T Find(object primaryKey)
        {
            if (_primaryKey == null) throw new InvalidOperationException($"{Name} has no primary key.");
            lock (_store.Sync)
            {
                return _byKey.TryGetValue(KeyOf(primaryKey), out var found) ? found : null;
            }
        }

        internal T Add(T obj, bool update)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            lock (_store.Sync)
            {
                _store.EnsureWritable();
                if (_primaryKey == null)
                {
                    if (!_items.Contains(obj)) _items.Add(obj);
                    return obj;
                }

                var key = KeyOf(_primaryKey.GetValue(obj));
                if (_byKey.TryGetValue(key, out var existing))
                {
                    if (ReferenceEquals(existing, obj)) return obj;
                    if (!update)
                    {
                        throw new InvalidOperationException(
                            $"An object of class {Name} with primary key {_primaryKey.GetValue(obj)} already exists.");
                    }

                    // The stored instance stays the live one; it takes the given object's values.
                    CopyValues(obj, existing);
                    return existing;
                }

                _items.Add(obj);
                _byKey[key] = obj;
                return obj;
            }
        }

        public RealmObject AddObject(RealmObject obj, bool update) => Add((T)obj, update);

        public void Remove(RealmObject obj)
        {
            lock (_store.Sync)
            {
                _store.EnsureWritable();
                var item = (T)obj;
                if (_items.Remove(item) && _primaryKey != null)
                {
                    _byKey.Remove(KeyOf(_primaryKey.GetValue(item)));
                }
            }
        }

        internal void RemoveAll()
        {
            lock (_store.Sync)
            {
                _store.EnsureWritable();
                _items.Clear();
                _byKey.Clear();
            }
        }

        public JsonElement Serialize()
        {
            return JsonSerializer.SerializeToElement(_items, RealmStore.JsonOptions);
        }

        public void Restore(JsonElement? rows)
        {
            var restored = new List<T>();
            var previous = new Dictionary<object, T>(_byKey);
            if (rows != null)
            {
                foreach (var row in rows.Value.EnumerateArray())
                {
                    var fresh = row.Deserialize<T>(RealmStore.JsonOptions);
                    if (_primaryKey != null && previous.TryGetValue(KeyOf(_primaryKey.GetValue(fresh)), out var live))
                    {
                        CopyValues(fresh, live);
                        restored.Add(live);
                    }
                    else
                    {
                        restored.Add(fresh);
                    }
                }
            }

            _items.Clear();
            _byKey.Clear();
            foreach (var item in restored)
            {
                _items.Add(item);
                if (_primaryKey != null) _byKey[KeyOf(_primaryKey.GetValue(item))] = item;
            }
        }

        private static void CopyValues(T from, T to)
        {
            foreach (var property in _stored)
            {
                property.SetValue(to, property.GetValue(from));
            }
        }
    }
}
