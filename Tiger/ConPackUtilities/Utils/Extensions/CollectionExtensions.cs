/*
 * LINQ-style extension methods for enumerating, testing, removing duplicates from and comparing
 * sequences, plus a stable in-place sort for lists. AllEqual, SortStable and ScrambledEquals read
 * their whole input eagerly, while DistinctBy is lazy and reads the source only as results are
 * pulled. Both ScrambledEquals overloads share one counting routine and differ only in the
 * dictionary they hand to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Eager and unchecked: a null sequence fails at the foreach, and a null action fails on
        /// the first item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            foreach (T item in sequence)
                action(item);
        }

        /// <summary>
        /// For a List&lt;T&gt; or array both IsEmpty overloads apply, and overload resolution picks
        /// this one because ICollection&lt;T&gt; is more specific. It uses Count instead of
        /// enumerating.
        /// </summary>
        public static bool IsEmpty<T>(this ICollection<T> source)
        {
            return source == null || source.Count == 0;
        }

        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        public static bool AllEqual<T>(this IEnumerable<T> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            // The copy keeps the source from being enumerated twice. For example {2,2,2} gives
            // true, {2,3} gives false and an empty source gives true.
            var list = source.ToList();
            if (!list.Any())
                return true;
            var first = list.First();
            return list.Skip(1).All(x => object.Equals(first, x));
        }

        public static bool AllEqual<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            return source.Select(selector).AllEqual();
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Keeps the first item for each key, in source order. Because of yield, nothing runs
            // until the result is enumerated, so a null source only throws then.
            var known = new HashSet<TKey>();
            foreach (TSource item in source)
            {
                if (known.Add(keySelector(item)))
                    yield return item;
            }
        }

        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }

        public static void SortStable<T>(this List<T> list) where T : class, IComparable<T>
        {
            // List.Sort is unstable, but OrderBy keeps equal elements in their original order.
            // ToList must finish before Clear, because OrderBy reads the list lazily.
            var stabilized = list.OrderBy(x => x, new ComparableComparer<T>()).ToList();
            list.Clear();
            list.AddRange(stabilized);
        }

        /// <summary>
        /// Determines whether two lists contain equal elements when ordering is ignored but duplicates are not.
        /// </summary>
        public static bool ScrambledEquals<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
        {
            return ScrambledEqualsImpl(list1, list2, () => new Dictionary<T, int>());
        }

        /// <summary>
        /// Determines whether two lists contain equal elements when ordering is ignored but duplicates are not, 
        /// using the specified comparer.
        /// </summary>
        public static bool ScrambledEquals<T>(this IEnumerable<T> list1, IEnumerable<T> list2, IEqualityComparer<T> comparer)
        {
            return ScrambledEqualsImpl(list1, list2, () => new Dictionary<T, int>(comparer));
        }

        /// <summary>
        /// Counts each item of list1, then subtracts one for each item of list2 and returns false
        /// as soon as list2 has an item that list1 lacks. For example, {a,a,b} against {a,b,b}
        /// gives counts a=2, b=1, then a=1, b=-1, so the final check returns false.
        /// </summary>
        private static bool ScrambledEqualsImpl<T>(IEnumerable<T> list1, IEnumerable<T> list2, Func<Dictionary<T, int>> countCreator)
        {
            if (list1 == null)
                throw new ArgumentNullException("list1");
            if (list2 == null)
                throw new ArgumentNullException("list2");
            if (countCreator == null)
                throw new ArgumentNullException("countCreator");
            var counts = countCreator();
            if (counts == null)
                throw new ArgumentException("countCreator must return a valid dictionary.");
            foreach (var item1 in list1)
            {
                var count = item1;
                if (counts.ContainsKey(count))
                    counts[count]++;
                else
                    counts.Add(count, 1);
            }
            foreach (var item2 in list2)
            {
                var count = item2;
                if (counts.ContainsKey(count))
                    counts[count]--;
                else
                    return false;
            }
            return counts.Values.All(c => c == 0);
        }

        /// <summary>
        /// Puts nulls before non-null values and treats the same reference as equal without calling
        /// CompareTo.
        /// </summary>
        private class ComparableComparer<T> : Comparer<T> where T : class, IComparable<T>
        {
            public override int Compare(T x, T y)
            {
                if (object.ReferenceEquals(x, y))
                    return 0;
                if (x == null)
                    return -1;
                if (y == null)
                    return 1;
                return x.CompareTo(y);
            }
        }
    }
}
