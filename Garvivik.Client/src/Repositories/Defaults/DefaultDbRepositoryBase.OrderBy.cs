/*
 * Caches the open generic definitions of Queryable.OrderBy and Queryable.OrderByDescending so they
 * can be closed over concrete element and key types. It also declares the sort-direction enum that
 * other parts of the repository base accept.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// <see cref="IDbRepository"/> のデフォルト実装 (realm DB を利用する)。
    /// </summary>
#pragma warning disable CA1724 // 型名が、名前空間名と競合しています。競合を引き起こした型の名前を変更してください。
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IInboundSyncRepositoryImpl
#pragma warning restore CA1724 // 型名が、名前空間名と競合しています。競合を引き起こした型の名前を変更してください。
    {
        #region メソッド呼び出し式

        /// <summary>
        /// Binding the method group to a Func over object selects the two-argument key-selector
        /// overload rather than the comparer overload. GetGenericMethodDefinition then drops the
        /// object type arguments, leaving OrderBy&lt;TSource, TKey&gt; open.
        /// </summary>
        private static readonly MethodInfo _queryableOrderBy = new Func<IQueryable<object>, Expression<Func<object, object>>, IOrderedQueryable<object>>(Queryable.OrderBy)
           .GetMethodInfo().GetGenericMethodDefinition();
        /// <summary>
        /// Same technique for the descending overload.
        /// </summary>
        private static readonly MethodInfo _queryableOrderByDescending = new Func<IQueryable<object>, Expression<Func<object, object>>, IOrderedQueryable<object>>(Queryable.OrderByDescending)
           .GetMethodInfo().GetGenericMethodDefinition();

        /// <summary>
        /// The migrator repository passes Ascending when it enumerates preference and attachment
        /// data.
        /// </summary>
        protected enum OrderMode { Ascending, Descending }

        #endregion
    }
}
