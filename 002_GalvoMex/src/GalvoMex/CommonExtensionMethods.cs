/*
 * Extension helpers for reflection attributes and for walking sequences. The attribute helpers
 * read a member's attributes as a typed sequence or its first item. The ForEach overloads run an
 * action per element: alone, with one shared argument, or paired by position with a second
 * sequence. OfSpecificType keeps only elements whose runtime type is exactly the requested one.
 */
namespace GalvoMex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public static class CommonExtensionMethods
    {
        /// <summary>
        /// Returns null when the member has no attribute of that type, because FirstOrDefault runs
        /// over the sequence built below.
        /// </summary>
        public static TAttribute GetFirstCustomAttribute<TAttribute>(
            this MemberInfo member, bool inherit = false)
            where TAttribute : Attribute
        {
            return member
                .GetCustomAttributes<TAttribute>(inherit)
                .FirstOrDefault();
        }

        public static IEnumerable<TAttribute> GetCustomAttributes<TAttribute>(
            this MemberInfo member, bool inherit = false)
            where TAttribute : Attribute
        {
            return member
                .GetCustomAttributes(typeof(TAttribute), inherit)
                .Cast<TAttribute>();
        }

        /// <summary>
        /// A null sequence is a no-op rather than an error; the enumerator is disposed even if the
        /// action throws.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            if (enumerable == null)
            {
                return;
            }

            using (var e = enumerable.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    action(e.Current);
                }
            }
        }

        /// <summary>
        /// Passes the same argument to every call, for example a shared context object.
        /// </summary>
        public static void ForEach<T1, T2>(
            this IEnumerable<T1> enumerable, Action<T1, T2> action, T2 argument)
        {
            if (enumerable == null)
            {
                return;
            }

            using (var e = enumerable.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    action(e.Current, argument);
                }
            }
        }

        public static void ForEach<T1, T2>(
            this IEnumerable<T1> enumerable, Action<T1, T2> action, IEnumerable<T2> arguments)
        {
            if (enumerable == null)
            {
                return;
            }

            if (arguments == null)
            {
                throw new ArgumentNullException(nameof(arguments));
            }

            // Both inputs are copied first, so each is enumerated only once and the counts can be
            // checked before any action runs.
            var collection = new List<T1>(enumerable);
            var argumentList = new List<T2>(arguments);
            var argumentCount = argumentList.Count;
            var collectionCount = collection.Count();

            // For example, 3 elements and 2 arguments throw with "'arguments' length is 2 where
            // collection length is 3.", and nothing is invoked.
            if (collectionCount != argumentCount)
            {
                throw new ArgumentException(string.Format(
                    "'arguments' length is {0} where collection length is {1}.",
                    argumentCount,
                    collectionCount));
            }

            var i = 0;

            foreach (var element in collection)
            {
                action(element, argumentList[i++]);
            }
        }

        public static IEnumerable<T> OfSpecificType<T>(this IEnumerable enumerable)
        {
            if (enumerable == null)
            {
                return Enumerable.Empty<T>();
            }

            // Matching is by the type's full name, so subclasses are dropped: with T as Stream, a
            // FileStream element is skipped. OfType also drops null elements, and the filter runs
            // only when the result is enumerated.
            var type = typeof(T).FullName;

            var values = enumerable
                .OfType<T>()
                .Where(d => string.Equals(d.GetType().FullName, type, StringComparison.Ordinal));

            return values;
        }
    }
}
