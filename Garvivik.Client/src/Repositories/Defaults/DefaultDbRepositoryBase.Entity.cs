/*
 * Reads and writes objects through this repository's Realm: lookup by primary key, single-result
 * and list queries, adding, removing and counting. QueryRealm applies every non-null filter in
 * turn and then takes one of two paths. With an order key, it builds the ordered query by hand and
 * breaks ties by id. Without one, it returns the rows as stored if they are already in id order,
 * and otherwise returns a sorted array copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase
    {
        private IEnumerable<TRealmObject> QueryRealm<TRealmObject, TIdValue>(
            IEnumerable<Expression<Func<TRealmObject, bool>>> filters,
            Expression<Func<TRealmObject, object>>? orderBy,
            OrderMode orderMode,
            Expression<Func<TRealmObject, TIdValue>> idSelector
        )
            where TRealmObject : RealmObject, IIdComparable<TRealmObject>
        {
            // An undefined OrderMode throws here, before any query is built.
            var useOrderByAsc = orderMode switch
            {
                OrderMode.Ascending => true,
                OrderMode.Descending => false,
                _ => throw new ArgumentOutOfRangeException(nameof(orderMode))
            };

            IQueryable<TRealmObject> collection = Realm.All<TRealmObject>();
            foreach (var filter in filters)
            {
                // Null entries are skipped, so an empty or all-null filter list queries every
                // object of the type.
                if (filter == null) continue;
                collection = collection.Where(filter);
            }

            if (orderBy != null)
            {
                var expr = orderBy.Body;
                // A key lambda typed to return object wraps value-type keys in a Convert node.
                // Unwrapping it lets the ordering be built on the real key type, for example long
                // instead of object.
                if (expr.NodeType == ExpressionType.Convert)
                {
                    expr = ((UnaryExpression)expr).Operand;
                }

                var method = useOrderByAsc ? _queryableOrderBy : _queryableOrderByDescending;
                // Ties are broken by idSelector in ascending order, even when the main key is
                // descending.
                collection = ((IOrderedQueryable<TRealmObject>)collection.Provider.CreateQuery<TRealmObject>(
                    Expression.Call(
                        null,
                        method.MakeGenericMethod(typeof(TRealmObject), expr.Type),
                        collection.Expression,
                        Expression.Quote(Expression.Lambda(expr, orderBy.Parameters))
                    )
                )).ThenBy(idSelector);

                return collection;
            }

            // The count and indexer used below come from casting the filtered queryable to
            // IRealmCollection.
            var realmCollection = (IRealmCollection<TRealmObject>)collection;

            var count = realmCollection.Count;
            // 要素数が0か1のものはソートしても意味がないので、常にソートすることなくIdリレーション順を保持する
            if (count <= 1) return realmCollection;

            // A single pass finds the first adjacent pair where CompareId is positive. For ids 1,
            // 3, 2 the check at i = 2 compares 3 with 2 and stops.
            var alignedById = true;
            for (var i = 1; i < count; i++)
            {
                if (realmCollection[i - 1].CompareId(realmCollection[i]) > 0)
                {
                    alignedById = false;
                    break;
                }
            }

            // Realmに変更があって、取ったデータの信頼性が失われていたとしても、元データに問題がなければここには到達しない
            // 想定していない失われ方をしていない限りは返り値がソート済みであることを保証する
            if (alignedById) return realmCollection;

            Logger.Info($"{typeof(TRealmObject).Name} がバラバラなのでソートします。");
            // The rows are copied into an array before sorting, so this path returns a detached
            // snapshot instead of the live collection.
            var results = new TRealmObject[count];
            for (var i = 0; i < count; i++)
            {
                results[i] = realmCollection[i];
            }

            Array.Sort(results, (x, y) => x.CompareId(y));
            return results;
        }

        private TRealm? QuerySingleRealm<TRealm>(Expression<Func<TRealm, bool>>?[] filters, bool throwIfNoResult = false)
            where TRealm : RealmObject
        {
            IQueryable<TRealm> collection = Realm.All<TRealm>();
            foreach (var filter in filters)
            {
                if (filter == null) continue;
                collection = collection.Where(filter);
            }

            // Single throws when nothing or more than one object matches. SingleOrDefault returns
            // null when nothing matches but still throws on several matches.
            return throwIfNoResult ? collection.Single() : collection.SingleOrDefault();
        }

        protected void AddRealmObject<TRealm>(TRealm obj)
            where TRealm : RealmObject
        {
            // With update set to false, adding an object whose primary key already exists throws
            // instead of overwriting it.
            Realm.Add(obj, false);
        }

        protected TRealm FindRealmObject<TRealm>(long primaryId)
            where TRealm : RealmObject
        {
            var result = FindRealmObjectOrNull<TRealm>(primaryId);
            if (result == null)
            {
                throw new InvalidOperationException(
                    $"PrimaryKey が {primaryId} の {typeof(TRealm).Name} が見つかりませんでした。");
            }

            return result;
        }

        protected TRealm? FindRealmObjectOrNull<TRealm>(long primaryId)
            where TRealm : RealmObject
        {
            return Realm.Find<TRealm>(primaryId);
        }

        protected void RemoveRealmObject<TRealm>(Expression<Func<TRealm, bool>> filter)
            where TRealm : RealmObject
        {
            // The matches are copied with ToArray first, so the live result set is not changed
            // while it is being iterated.
            foreach (var target in Realm.All<TRealm>().Where(filter).ToArray())
            {
                Realm.Remove(target);
            }
        }

        protected void RemoveAllRealmObjects<TRealm>()
            where TRealm : RealmObject
        {
            Realm.RemoveAll<TRealm>();
        }

        private int CountRealm<T>(Expression<Func<T, bool>>? filter, [NotNull]Expression<Func<T, bool>> deletedAtCheck) where T : RealmObject
        {
            IQueryable<T> collection = Realm.All<T>();
            if (filter != null)
            {
                collection = collection.Where(filter);
            }

            // The deleted-at predicate is applied as the count condition, after the optional
            // filter.
            return collection.Count(deletedAtCheck);
        }
    }
}
