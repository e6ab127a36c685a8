/*
 * Splits a user's search text into words and tests candidate strings against them. A string list
 * matches when every word occurs, ignoring case, in at least one of the strings. Contains tells
 * whether this query only narrows another one. Equality and hashing use the trimmed text alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Logics
{
    public class SearchQuery : IEquatable<SearchQuery>
    {
        public string Query { get; }

        private IReadOnlyList<string>? _queryFragment;
        public IReadOnlyList<string> QueryFragment => _queryFragment ?? (_queryFragment = Query.Split(new char[] { ' ', '　' }, StringSplitOptions.RemoveEmptyEntries));

        public bool CanSearch { get; }

        public SearchQuery(string query)
        {
            // Null becomes empty. Trimming both kinds of space means a query of spaces alone
            // cannot search.
            Query = (query ?? "").Trim(' ', '　');
            CanSearch = !string.IsNullOrEmpty(Query);
        }

        public bool IsMatch(params string[] values)
        {
            if (!CanSearch) return false;
            if (values == null) return false;
            if (values.Length == 0) return false;

            // AND across words, OR across values. For example, "foo bar" matches ("Foobar")
            // because both words occur in it, but it fails against ("foo", "baz").
            foreach (var q in QueryFragment)
            {
                var found = false;
                foreach (var tv in values)
                {
                    // Null or empty candidates are skipped rather than failing the match.
                    if (string.IsNullOrEmpty(tv)) continue;
                    if (tv.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found) return false;
            }
            return true;
        }

        /// <summary>
        /// True when each word of query is a case-insensitive prefix of the word at the same
        /// position here. For example, "abc d" contains "ab", but "ab" does not contain "abc d".
        /// Two queries that both cannot search count as contained.
        /// </summary>
        public bool Contains(SearchQuery query)
        {
            if (CanSearch != query.CanSearch) return false;
            if (!CanSearch) return true;
            if (QueryFragment.Count < query.QueryFragment.Count) return false;

            // Zip stops at the shorter list, and the check above guarantees that this is query's
            // list.
            return QueryFragment.Zip(query.QueryFragment, (@new, old) => @new.StartsWith(old, StringComparison.OrdinalIgnoreCase)).All(x => x);
        }

        public bool Equals(SearchQuery? other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Ordinal and case-sensitive, which matches the hash below, so "Foo" and "foo" are
            // different keys.
            return string.Equals(Query, other.Query);
        }

        public override bool Equals(object? obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SearchQuery)obj);
        }

        public override int GetHashCode() => Query.GetHashCode();
    }
}
