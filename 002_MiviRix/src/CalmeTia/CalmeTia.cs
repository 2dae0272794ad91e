/*
 * Eager counterparts of LINQ operators: each one walks its source once at call time and returns a
 * filled List, a single item or a key/value pair, rather than a deferred query. An exception from
 * the query delegate propagates out, and any partly built list is discarded. The min and max
 * helpers share one loop, which negates the values when searching for the minimum.
 */
using System;
using System.Collections.Generic;

namespace CalmeTia
{
    public static class CalmeTia
    {
        public static List<T2> SelectImmediate<T1, T2>(this IEnumerable<T1> queryTarget, Func<T1, T2> query)
        {
            List<T2> result = new List<T2>();
            foreach (var item in queryTarget)
            {
                try
                {
                    result.Add(query(item));
                }
                catch (System.Exception e)
                {
                    throw e;
                }
            }
            return result;
        }

        /// <summary>
        /// Items whose result equals default(T2) are left out, for example null references, 0 or
        /// false.
        /// </summary>
        public static List<T2> SelectImmediateNonDefault<T1, T2>(this IEnumerable<T1> queryTarget, Func<T1, T2> query)
        {
            List<T2> result = new List<T2>();
            foreach (var item in queryTarget)
            {
                try
                {
                    var value = query(item);
                    if (!object.Equals(value, default(T2)))
                        result.Add(value);
                }
                catch (System.Exception e)
                {
                    throw e;
                }
            }
            return result;
        }

        public static List<T1> WhereImmediate<T1>(this IEnumerable<T1> queryTarget, Func<T1, bool> query)
        {
            List<T1> result = new List<T1>();
            foreach (var item in queryTarget)
            {
                try
                {
                    if (query(item))
                        result.Add(item);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            return result;
        }

        /// <summary>
        /// Throws InvalidOperationException when nothing matches, as Enumerable.First does.
        /// </summary>
        public static T1 FirstImmediate<T1>(this IList<T1> queryTarget, Func<T1, bool> query)
        {
            for (int i = 0; i < queryTarget.Count; i++)
            {
                if (query(queryTarget[i]))
                    return queryTarget[i];
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Returns the item with the smallest query value, paired with that value. An empty list
        /// gives default(T1) with float.MaxValue.
        /// </summary>
        public static KeyValuePair<T1, float> ImmediateMinItemOrDefaultKey<T1>(this IList<T1> queryTarget, Func<T1, float> query)
        {
            return MinOrMaxItemOrDefaultKey(queryTarget, query, -1);
        }

        /// <summary>
        /// An empty list gives default(T1) with float.MinValue.
        /// </summary>
        public static KeyValuePair<T1, float> ImmediateMaxItemOrDefaultKey<T1>(this IList<T1> queryTarget, Func<T1, float> query)
        {
            return MinOrMaxItemOrDefaultKey(queryTarget, query, 1);
        }

        /// <summary>
        /// Multiplying by dir turns a minimum search into a maximum search. Values 3, 7, 5 with dir
        /// -1 become -3, -7, -5; the largest is -3, and the final multiply returns that item with
        /// 3.
        /// </summary>
        static KeyValuePair<T1, float> MinOrMaxItemOrDefaultKey<T1>(this IList<T1> queryTarget, Func<T1, float> query, int dir)
        {
            KeyValuePair<T1, float> result = new KeyValuePair<T1, float>(default(T1), float.MinValue);
            for (int i = 0; i < queryTarget.Count; i++)
            {
                try
                {
                    var val = query(queryTarget[i]) * dir;
                    // The comparison is strictly greater, so on ties the earliest item is kept,
                    // and a NaN value is never chosen.
                    if (val > result.Value)
                    {
                        result = new KeyValuePair<T1, float>(queryTarget[i], val);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            // Undoes the sign flip. With no winner, the starting float.MinValue becomes
            // float.MaxValue for the minimum.
            return new KeyValuePair<T1, float>(result.Key, result.Value * dir);
        }
    }
}
