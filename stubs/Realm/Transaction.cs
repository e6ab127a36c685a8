// Stand-in for Realms.Transaction of the Realm .NET library (not served here): Commit writes the
// store to its file; Dispose without Commit puts the objects back to the last commit.
using System;

namespace Realms
{
    public class Transaction : IDisposable
    {
        private RealmStore _store;
        private readonly Action _onFinished;

        internal Transaction(RealmStore store, Action onFinished)
        {
            _store = store;
            _onFinished = onFinished;
        }

        public void Commit()
        {
            if (_store == null) throw new InvalidOperationException("The transaction has already been committed or disposed.");
            var store = _store;
            _store = null;
            try
            {
                store.Commit();
            }
            finally
            {
                _onFinished?.Invoke();
            }
        }

        public void Dispose()
        {
            if (_store == null) return;
            var store = _store;
            _store = null;
            try
            {
                store.Rollback();
            }
            finally
            {
                _onFinished?.Invoke();
            }
        }
    }
}
