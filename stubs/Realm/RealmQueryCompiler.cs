// Part of the stand-in for the query results of the Realm .NET library (not served here): runs a
// LINQ query tree over the current objects as LINQ to objects, compiling each query shape once
// (the values in the tree are passed in at each run), so repeated queries stay cheap.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Realms
{
    internal static class RealmQueryCompiler
    {
        private static readonly ConcurrentDictionary<string, Delegate> _compiled = new ConcurrentDictionary<string, Delegate>(StringComparer.Ordinal);
        private static readonly ConcurrentDictionary<MethodInfo, MethodInfo> _enumerableMethods = new ConcurrentDictionary<MethodInfo, MethodInfo>();
        private static readonly IQueryProvider _linqToObjects = new EnumerableQuery<object>(Array.Empty<object>());
        private static readonly Delegate _notCompilable = new Func<object>(() => null);

        /// <summary>Evaluates the query tree (each query root bound to the current objects of its class).</summary>
        internal static TResult Run<TResult>(Expression expression)
        {
            // Any LINQ to objects operator runs here over the objects held in memory, while Realm
            // translates the query tree to its own query engine and throws NotSupportedException
            // for operators it does not support.
            var values = Expression.Parameter(typeof(object[]), "values");
            var parameterizer = new Parameterizer(values);
            var body = parameterizer.Visit(expression);
            var key = typeof(TResult) + "|" + KeyWriter.Write(body);
            var compiled = _compiled.GetOrAdd(key, _ => TryCompile<TResult>(body, values));
            if (compiled is Func<object[], TResult> run)
            {
                return run(parameterizer.Values.ToArray());
            }

            // A tree the rewriter does not handle runs through LINQ to objects' own (uncached) path.
            return _linqToObjects.Execute<TResult>(new Binder().Visit(expression));
        }

        /// <summary>
        /// This untyped overload also accepts any operator that LINQ to objects supports, which
        /// Realm's query translation does not.
        /// </summary>
        internal static object Run(Expression expression) => _linqToObjects.Execute(new Binder().Visit(expression));

        private static Delegate TryCompile<TResult>(Expression body, ParameterExpression values)
        {
            try
            {
                var rewritten = new QueryableToEnumerable().Visit(body);
                if (rewritten.Type != typeof(TResult)) rewritten = Expression.Convert(rewritten, typeof(TResult));
                return Expression.Lambda<Func<object[], TResult>>(rewritten, values).Compile();
            }
            catch (InvalidOperationException)
            {
                return _notCompilable;
            }
            catch (ArgumentException)
            {
                return _notCompilable;
            }
        }

        /// <summary>Takes every constant out of the tree into Values, leaving values[i] in its place.</summary>
        private sealed class Parameterizer : ExpressionVisitor
        {
            private readonly ParameterExpression _values;

            internal Parameterizer(ParameterExpression values)
            {
                _values = values;
            }

            internal List<object> Values { get; } = new List<object>();

            protected override Expression VisitConstant(ConstantExpression node)
            {
                var value = node.Value is IRealmQueryRoot root ? root.CurrentObjects() : node.Value;
                Values.Add(value);
                return Expression.Convert(
                    Expression.ArrayIndex(_values, Expression.Constant(Values.Count - 1)),
                    node.Type);
            }
        }

        /// <summary>Replaces each query root by the current objects of its class.</summary>
        private sealed class Binder : ExpressionVisitor
        {
            protected override Expression VisitConstant(ConstantExpression node)
            {
                return node.Value is IRealmQueryRoot root
                    ? Expression.Constant(root.CurrentObjects(), node.Type)
                    : node;
            }
        }

        /// <summary>Writes the shape of a tree (node kinds, types, methods, members) as a cache key.</summary>
        private sealed class KeyWriter : ExpressionVisitor
        {
            private readonly StringBuilder _key = new StringBuilder();

            internal static string Write(Expression expression)
            {
                var writer = new KeyWriter();
                writer.Visit(expression);
                return writer._key.ToString();
            }

            public override Expression Visit(Expression node)
            {
                if (node == null)
                {
                    _key.Append('~');
                    return null;
                }

                _key.Append('(').Append(node.NodeType).Append(':').Append(node.Type);
                switch (node)
                {
                    case MethodCallExpression call:
                        _key.Append('|').Append(call.Method.DeclaringType).Append('.').Append(call.Method);
                        break;
                    case MemberExpression member:
                        _key.Append('|').Append(member.Member.DeclaringType).Append('.').Append(member.Member.Name);
                        break;
                    case BinaryExpression binary when binary.Method != null:
                        _key.Append('|').Append(binary.Method.DeclaringType).Append('.').Append(binary.Method);
                        break;
                    case UnaryExpression unary when unary.Method != null:
                        _key.Append('|').Append(unary.Method.DeclaringType).Append('.').Append(unary.Method);
                        break;
                    case ParameterExpression parameter:
                        _key.Append('|').Append(parameter.Name);
                        break;
                    case ConstantExpression constant:
                        _key.Append('|').Append(constant.Value);
                        break;
                    case NewExpression create:
                        _key.Append('|').Append(create.Constructor);
                        break;
                    case TypeBinaryExpression typeBinary:
                        _key.Append('|').Append(typeBinary.TypeOperand);
                        break;
                    case IndexExpression index:
                        _key.Append('|').Append(index.Indexer);
                        break;
                }

                var result = base.Visit(node);
                _key.Append(')');
                return result;
            }

            protected override MemberBinding VisitMemberBinding(MemberBinding node)
            {
                _key.Append("[").Append(node.BindingType).Append(':').Append(node.Member.DeclaringType).Append('.').Append(node.Member.Name).Append(']');
                return base.VisitMemberBinding(node);
            }

            protected override ElementInit VisitElementInit(ElementInit node)
            {
                _key.Append("[").Append(node.AddMethod).Append(']');
                return base.VisitElementInit(node);
            }
        }

        /// <summary>Turns Queryable calls into the matching Enumerable calls (quoted lambdas into delegates).</summary>
        private sealed class QueryableToEnumerable : ExpressionVisitor
        {
            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                if (node.Method.DeclaringType != typeof(Queryable))
                {
                    return base.VisitMethodCall(node);
                }

                var method = _enumerableMethods.GetOrAdd(node.Method, EnumerableEquivalent);
                var parameters = method.GetParameters();
                var arguments = new Expression[node.Arguments.Count];
                for (var i = 0; i < arguments.Length; i++)
                {
                    var argument = node.Arguments[i];
                    while (argument.NodeType == ExpressionType.Quote) argument = ((UnaryExpression)argument).Operand;
                    argument = Visit(argument);
                    arguments[i] = parameters[i].ParameterType.IsAssignableFrom(argument.Type)
                        ? argument
                        : Expression.Convert(argument, parameters[i].ParameterType);
                }

                return Expression.Call(method, arguments);
            }

            private static MethodInfo EnumerableEquivalent(MethodInfo queryable)
            {
                var definition = queryable.IsGenericMethod ? queryable.GetGenericMethodDefinition() : queryable;
                var queryableParameters = definition.GetParameters();
                foreach (var candidate in typeof(Enumerable).GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    if (candidate.Name != definition.Name
                        || candidate.IsGenericMethodDefinition != definition.IsGenericMethodDefinition
                        || (candidate.IsGenericMethodDefinition && candidate.GetGenericArguments().Length != definition.GetGenericArguments().Length))
                    {
                        continue;
                    }

                    var parameters = candidate.GetParameters();
                    if (parameters.Length != queryableParameters.Length) continue;
                    var matches = true;
                    for (var i = 0; i < parameters.Length && matches; i++)
                    {
                        matches = Matches(queryableParameters[i].ParameterType, parameters[i].ParameterType);
                    }

                    if (matches)
                    {
                        return candidate.IsGenericMethodDefinition ? candidate.MakeGenericMethod(queryable.GetGenericArguments()) : candidate;
                    }
                }

                throw new InvalidOperationException($"No LINQ to objects counterpart of Queryable.{queryable.Name}.");
            }

            private static bool Matches(Type queryable, Type enumerable)
            {
                if (queryable.IsGenericParameter)
                {
                    return enumerable.IsGenericParameter && queryable.GenericParameterPosition == enumerable.GenericParameterPosition;
                }

                if (queryable.IsGenericType && queryable.GetGenericTypeDefinition() == typeof(Expression<>))
                {
                    queryable = queryable.GetGenericArguments()[0];
                }

                if (queryable.IsArray)
                {
                    return enumerable.IsArray && Matches(queryable.GetElementType(), enumerable.GetElementType());
                }

                if (queryable.IsGenericType)
                {
                    var definition = queryable.GetGenericTypeDefinition();
                    if (definition == typeof(IQueryable<>)) definition = typeof(IEnumerable<>);
                    else if (definition == typeof(IOrderedQueryable<>)) definition = typeof(IOrderedEnumerable<>);
                    if (!enumerable.IsGenericType || enumerable.GetGenericTypeDefinition() != definition) return false;
                    var queryableArguments = queryable.GetGenericArguments();
                    var enumerableArguments = enumerable.GetGenericArguments();
                    return queryableArguments.Length == enumerableArguments.Length
                           && queryableArguments.Zip(enumerableArguments, Matches).All(x => x);
                }

                if (queryable == typeof(IQueryable)) queryable = typeof(IEnumerable);
                return queryable == enumerable;
            }
        }
    }
}
