/*
 * Index-based versions of LINQ Single, Any, Count, Last and FirstOrDefault over IList: they read
 * Count once and index directly instead of going through an enumerator. They keep LINQ's outcomes:
 * Single and Last throw InvalidOperationException when nothing qualifies, and FirstOrDefault
 * returns default(T).
 */
using System;
using System.Collections.Generic;

namespace CalmeTia
{
    public static class FastTLinq
    {
        /// <summary>
        /// Throws as soon as a second match appears, and throws after the loop when there was no
        /// match.
        /// </summary>
        public static T FastSingle<T>(this IList<T> queryTarget, Func<T, bool> query)
        {
            int count = queryTarget.Count;
            int index = -1;
            for (int i = 0; i < count; i++)
            {
                if (query(queryTarget[i]))
                {
                    if (index < 0)
                    {
                        index = i;
                    }
                    else
                    {
                        throw new InvalidOperationException("single failed because multiple found");
                    }
                }
            }
            if (index < 0)
            {
                throw new InvalidOperationException("single failed because none found");
            }
            return queryTarget[index];
        }

        /// <summary>
        /// Works on any IEnumerable. With no predicate, it reports whether there is at least one
        /// element, stopping at the first.
        /// </summary>
        public static bool FastAny<T>(this IEnumerable<T> queryTarget, Func<T, bool> query = null)
        {
            foreach (var item in queryTarget)
            {
                if (query == null || query(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null predicate counts every element, giving the list's Count.
        /// </summary>
        public static int FastCount<T>(this IList<T> queryTarget, Func<T, bool> query = null)
        {
            int count = queryTarget.Count;
            int c = 0;
            for (int i = 0; i < count; i++)
            {
                if (query == null || query(queryTarget[i]))
                {
                    c++;
                }
            }
            return c;
        }

        /// <summary>
        /// Walks from the end, so the first hit is the last match. A null predicate returns the
        /// final element, and an empty list throws.
        /// </summary>
        public static T FastLast<T>(this IList<T> queryTarget, Func<T, bool> query = null)
        {
            int count = queryTarget.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (query == null || query(queryTarget[i]))
                {
                    return queryTarget[i];
                }
            }
            throw new InvalidOperationException();
        }

        public static T FastFirstOrDefault<T>(this IList<T> queryTarget, Func<T, bool> query)
        {
            int count = queryTarget.Count;
            for (int i = 0; i < count; i++)
            {
                if (query(queryTarget[i]))
                {
                    return queryTarget[i];
                }
            }
            return default(T);
        }
    }
}
