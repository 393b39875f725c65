using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Performs the specified action on each element of list.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sequence"></param>
        /// <param name="action"></param>
        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            foreach (T item in sequence)
            {
                action(item);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns>
        ///   <c>true</c> if this instance is empty collection; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEmpty<T>(this ICollection<T> source)
        {
            if (source == null)
            {
                return true;
            }

            return source.Count == 0;
        }

        /// <summary>
        /// A null source counts as empty. Any() enumerates at most one element, but a lazy sequence
        /// is still started.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            if (source == null)
            {
                return true;
            }

            return !source.Any();
        }

        /// <summary>
        /// An empty sequence returns true. Elements are compared with the first one's Equals, so a
        /// null first element throws NullReferenceException when there are two or more elements.
        /// </summary>
        public static bool AllEqual<T>(this IEnumerable<T> source)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Materialising the sequence first means a lazy source is enumerated only once.
            List<T> list = source.ToList();

            if(!list.Any())
            {
                return true;
            }

            T first = list.First();

            return list.Skip(1).All(v => first.Equals(v));
        }

        /// <summary>
        /// Returns whether or not all the selected elements of <paramref name="source"/> 
        /// are equal to the first selected element.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="selector"></param>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <returns>True if all the selected elements of <paramref name="source"/> 
        /// are equal to the first selected element, or if there are no elements in <paramref name="source"/>;
        /// otherwise, false.</returns>
        public static bool AllEqual<T, TResult>(this IEnumerable<T> source, Func<T,TResult> selector)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return source.Select(selector).AllEqual();
        }

        /// <summary>
        /// Returns a sequence that selects elements with unique keys.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="keySelector">The key selector.</param>
        /// <returns></returns>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source,
                                                                     Func<TSource, TKey> keySelector)
        {
            // The first element with each key wins; later duplicates are dropped. Keys use the
            // default equality comparer, and the source is read lazily as the result is
            // enumerated.
            HashSet<TKey> knownKeys = new HashSet<TKey>();

            foreach (TSource element in source)
            {
                if (knownKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }

        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }

        /// <summary>
        /// Sorts in place and keeps equal elements in their original order, which List.Sort does
        /// not guarantee. Null entries sort first.
        /// </summary>
        public static void SortStable<T>(this List<T> list) where T : class, IComparable<T>
        {
            List<T> sorted = list.OrderBy(x => x, new ComparableComparer<T>()).ToList(); // OrderBy is a stable sort

            list.Clear();
            list.AddRange(sorted);
        }

        /// <summary>
        /// Multiset equality: the same items with the same counts in any order. For example {1,1,2}
        /// equals {2,1,1} but not {1,2,2}.
        /// </summary>
        public static bool ScrambledEquals<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
        {
            return ScrambledEqualsImpl(list1, list2, () => new Dictionary<T, int>());
        }

        /// <summary>
        /// Equivalent to Assert.That(new HashSet&lt;T&gt;(list1, comparer).SetEquals(new HashSet&lt;T&gt;(list2, comparer)))
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list1"></param>
        /// <param name="list2"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        public static bool ScrambledEquals<T>(this IEnumerable<T> list1, IEnumerable<T> list2, IEqualityComparer<T> comparer)
        {
            return ScrambledEqualsImpl(list1, list2, () => new Dictionary<T, int>(comparer));
        }

        /// <summary>
        /// Counts up over list1 and down over list2. An item found only in list2 fails at once; a
        /// leftover nonzero count means list1 held extra copies.
        /// </summary>
        private static bool ScrambledEqualsImpl<T>(IEnumerable<T> list1, IEnumerable<T> list2, Func<Dictionary<T, int>> countCreator)
        {
            // Checking the arguments is done here rather than in the public overloads, so both
            // overloads report the same parameter names.
            if (list1 == null)
            {
                throw new ArgumentNullException("list1");
            }
            if (list2 == null)
            {
                throw new ArgumentNullException("list2");
            }
            if (countCreator == null)
            {
                throw new ArgumentNullException("countCreator");
            }

            Dictionary<T, int> itemCounts = countCreator();
            if (itemCounts == null)
            {
                throw new ArgumentException("countCreator must return a valid dictionary.");
            }

            foreach (T item in list1)
            {
                if (itemCounts.ContainsKey(item))
                {
                    ++itemCounts[item];
                }
                else
                {
                    itemCounts.Add(item, 1);
                }
            }

            foreach (T item in list2)
            {
                if (itemCounts.ContainsKey(item))
                {
                    --itemCounts[item];
                }
                else
                {
                    return false;
                }
            }

            return itemCounts.Values.All(c => c == 0);
        }

        /// <summary>
        /// Wraps CompareTo so that nulls can be ordered without calling a method on a null
        /// reference.
        /// </summary>
        private class ComparableComparer<T> : Comparer<T> where T : class, IComparable<T>
        {
            public override int Compare(T x, T y)
            {
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }
                if (x == null)
                {
                    return -1;
                }
                if (y == null)
                {
                    return 1;
                }
                return x.CompareTo(y);
            }
        }
    }
}
