using System;

namespace ElrovikSyntaticSugars
{
    public static class SyntaticSugars
    {
        /// <summary>
        /// Runs action on the object and returns the same object, for chaining.
        /// </summary>
        public static T FApply<T>(this T obj, Action<T> action)
        {
            action(obj);
            return obj;
        }
    }
}
