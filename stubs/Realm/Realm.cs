// Stand-in for Realms.Realm of the Realm .NET library (not served here): opening a store by
// configuration, queries, primary-key lookup, adding and removing objects, write transactions.
using System;
using System.Linq;

namespace Realms
{
    public class Realm : IDisposable
    {
        private readonly RealmStore _store;
        private Transaction _transaction;
        private bool _disposed;

        internal Realm(RealmStore store)
        {
            _store = store;
        }

        /// <summary>Opens the store at the configuration's path (creating or migrating the file as needed).</summary>
        public static Realm GetInstance(RealmConfigurationBase config)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));
            return new Realm(RealmStore.Open(config));
        }

        /// <summary>A live query over every object of the class; each enumeration sees the current objects.</summary>
        public IQueryable<T> All<T>() where T : RealmObject
        {
            ThrowIfDisposed();
            return new RealmResults<T>(_store.GetTable<T>().Snapshot);
        }

        /// <summary>The object with this primary key, or null.</summary>
        public T Find<T>(long? primaryKey) where T : RealmObject
        {
            ThrowIfDisposed();
            return _store.GetTable<T>().Find(primaryKey);
        }

        /// <summary>
        /// Stores the object (inside a write transaction). Without update an existing primary key
        /// throws; with update the stored object takes the new values and is returned.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            ThrowIfDisposed();
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            return (T)_store.GetTable(obj.GetType()).AddObject(obj, update);
        }

        public void Remove(RealmObject obj)
        {
            ThrowIfDisposed();
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            _store.GetTable(obj.GetType()).Remove(obj);
        }

        public void RemoveAll<T>() where T : RealmObject
        {
            ThrowIfDisposed();
            _store.GetTable<T>().RemoveAll();
        }

        /// <summary>Starts a write transaction; one at a time per Realm instance.</summary>
        public Transaction BeginWrite()
        {
            ThrowIfDisposed();
            if (_transaction != null)
            {
                throw new InvalidOperationException("The Realm is already in a write transaction.");
            }

            _store.BeginWrite();
            _transaction = new Transaction(_store, () => _transaction = null);
            return _transaction;
        }

        /// <summary>Closes the instance; a transaction still open is rolled back.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _transaction?.Dispose();
            _disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (_disposed) throw new ObjectDisposedException(nameof(Realm));
        }
    }
}
