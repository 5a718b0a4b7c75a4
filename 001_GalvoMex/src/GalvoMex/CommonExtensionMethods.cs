namespace GalvoMex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Class containing common extension methods.
    /// </summary>
    public static class CommonExtensionMethods
    {
        /// <summary>
        /// Executes the Action delegate on each element of the enumerable or does nothing if enumerable is null.
        /// </summary>
        /// <typeparam name="T">Generic type parameter.</typeparam>
        /// <param name="enumerable">The enumerable.</param>
        /// <param name="action">The action.</param>
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            if (enumerable != null)
            {
                foreach (var item in enumerable)
                {
                    // An exception thrown by the action stops the loop, and items already
                    // processed stay processed.
                    action(item);
                }
            }
        }

        /// <summary>
        /// Executes the Action delegate with arguments from two enumerables. The enumerables must be the same size.
        /// </summary>
        /// <typeparam name="T1">Generic type parameter.</typeparam>
        /// <typeparam name="T2">Generic type parameter.</typeparam>
        /// <param name="enumerable">An enumerable containing the objects to pass into the delegate as its first argument.</param>
        /// <param name="action">The Action delegate.</param>
        /// <param name="arguments">An enumerable containing the objects to pass into the delegate as its second argument.</param>
        /// <exception cref="ArgumentNullException"><paramref name="arguments"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">The enumerables are not of the same length.</exception>
        public static void ForEach<T1, T2>(this IEnumerable<T1> enumerable, Action<T1, T2> action, IEnumerable<T2> arguments)
        {
            // A null first sequence makes the call do nothing, even when arguments is null too;
            // the null check on arguments only applies once there is something to pair.
            if (enumerable != null)
            {
                if (arguments == null)
                {
                    throw new ArgumentNullException(nameof(arguments));
                }

                // Both sequences are copied into lists first, so each is enumerated exactly once
                // and the lengths can be compared before any action runs; a mismatch therefore
                // leaves no partial side effects.
                var elements = new List<T1>(enumerable);
                var size1 = elements.Count();
                var args = new List<T2>(arguments);
                var size2 = args.Count;

                if (size1 != size2)
                {
                    throw new ArgumentException(string.Format("The enumerables must be of the same length [{0}:{1}]", size1, size2));
                }

                var count = 0;

                foreach (var element in elements)
                {
                    // The lists have equal length here, so count always stays a valid index into
                    // args.
                    action(element, args[count]);
                    ++count;
                }
            }
        }

        /// <summary>
        /// Gets the first custom attribute of a member declared for a given type. Null otherwise.
        /// </summary>
        /// <typeparam name="TAttribute">Type of the attribute to get.</typeparam>
        /// <param name="member">Member on which to get the custom attribute.</param>
        /// <param name="inherit"><c>true</c> to also search this member's inheritance chain to find the attributes; otherwise, <c>false</c>.</param>
        /// <returns>The custom attribute of a member declared for a given type. Null otherwise.</returns>
        public static TAttribute GetFirstCustomAttribute<TAttribute>(this MemberInfo member, bool inherit = false)
            where TAttribute : Attribute
        {
            TAttribute attribute = null;

            // Returns null when the member carries no attribute of this type.
            attribute = GetCustomAttributes<TAttribute>(member, inherit).FirstOrDefault();

            return attribute;
        }

        /// <summary>
        /// Gets the custom attributes of a member declared for a given type. Null otherwise.
        /// </summary>
        /// <typeparam name="TAttribute">Type of the attribute to get.</typeparam>
        /// <param name="member">Member on which to get the custom attribute.</param>
        /// <param name="inherit"><c>true</c> to also search this member's inheritance chain to find the attributes; otherwise, <c>false</c>.</param>
        /// <returns>The custom attribute of a member declared for a given type. Null otherwise.</returns>
        public static IEnumerable<TAttribute> GetCustomAttributes<TAttribute>(this MemberInfo member, bool inherit = false)
            where TAttribute : Attribute
        {
            IEnumerable<TAttribute> attributes = null;

            // Cast succeeds because GetCustomAttributes was filtered by typeof(TAttribute); when
            // nothing matches, the result is empty rather than null.
            attributes = member.GetCustomAttributes(typeof(TAttribute), inherit).Cast<TAttribute>();

            return attributes;
        }

        /// <summary>
        ///  Gets an enumeration of element of the specified type from another enumeration.
        /// </summary>
        /// <typeparam name="T">Generic type parameter.</typeparam>
        /// <param name="enumerable">The enumerable containing the elements.</param>
        /// <returns>An enumeration of element of the specified type from another enumeration. If the enumerable does not contain the specified type, it returns an empty enumeration.</returns>
        public static IEnumerable<T> OfSpecificType<T>(this IEnumerable enumerable)
        {
            // Comparing by full name also treats two distinct types with the same name from
            // different assemblies as a match.
            string _type = typeof(T).FullName;

            if (enumerable == null)
            {
                return Enumerable.Empty<T>();
            }
            else
            {
                // OfType<T> also keeps subclasses of T, so the full-name comparison narrows the
                // result to items whose runtime type is exactly T. A derived item, or T declared
                // as an interface or abstract class, yields nothing.
                var query = from d in enumerable.OfType<T>()
                            where string.Equals(d.GetType().FullName, _type, StringComparison.Ordinal)
                            select d;

                // The query is deferred: the source is read each time the result is enumerated,
                // and changes made in between are seen.
                return query;
            }
        }
    }
}
