// Stand-in for the query results of the Realm .NET library (IRealmCollection<T>, the IQueryable<T>
// that Realm.All<T>() returns; not served here): LINQ to objects over the current objects of a
// class, re-run on each enumeration, so results stay live as objects are added or removed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Realms
{
    /// <summary>A query result that can also be counted and indexed.</summary>
    public interface IRealmCollection<out T> : IReadOnlyList<T>
    {
    }

    /// <summary>The root of every query: the current objects of one class.</summary>
    internal interface IRealmQueryRoot
    {
        IQueryable CurrentObjects();
    }

    internal sealed class RealmResults<T> : IOrderedQueryable<T>, IRealmCollection<T>, IRealmQueryRoot
    {
        private readonly Func<T[]> _snapshot;
        private IReadOnlyList<T> _lastResult;

        internal RealmResults(Func<T[]> snapshot)
        {
            _snapshot = snapshot;
            Expression = Expression.Constant(this, typeof(IQueryable<T>));
        }

        internal RealmResults(Expression expression)
        {
            Expression = expression;
        }

        public Type ElementType => typeof(T);
        public Expression Expression { get; }
        public IQueryProvider Provider => RealmQueryProvider.Instance;

        /// <summary>Runs the query; indexing afterwards reads this run's result.</summary>
        public int Count => Run().Count;

        public T this[int index] => (_lastResult ?? Run())[index];

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Run()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        IQueryable IRealmQueryRoot.CurrentObjects() => Run().AsQueryable();

        private IReadOnlyList<T> Run()
        {
            var result = _snapshot != null
                ? (IReadOnlyList<T>)_snapshot()
                : RealmQueryCompiler.Run<IEnumerable<T>>(Expression).ToList();
            _lastResult = result;
            return result;
        }
    }

    internal sealed class RealmQueryProvider : IQueryProvider
    {
        internal static readonly RealmQueryProvider Instance = new RealmQueryProvider();

        private static readonly MethodInfo _createQuery = typeof(RealmQueryProvider)
            .GetMethod(nameof(CreateQueryOf), BindingFlags.NonPublic | BindingFlags.Static);

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new RealmResults<TElement>(expression);

        public IQueryable CreateQuery(Expression expression)
        {
            var elementType = expression.Type.GetInterfaces().Append(expression.Type)
                .First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                .GetGenericArguments()[0];
            return (IQueryable)_createQuery.MakeGenericMethod(elementType).Invoke(null, new object[] { expression });
        }

        public TResult Execute<TResult>(Expression expression) => RealmQueryCompiler.Run<TResult>(expression);

        public object Execute(Expression expression) => RealmQueryCompiler.Run(expression);

        private static IQueryable CreateQueryOf<TElement>(Expression expression) => new RealmResults<TElement>(expression);
    }
}
