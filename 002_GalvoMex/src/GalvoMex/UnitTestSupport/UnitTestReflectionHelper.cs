using System;
using System.Reflection;

namespace GalvoMex.UnitTestSupport
{
    /// <summary>
    /// Simple class wrapping a couple of handy methods to help reading and writing 
    /// property and field values.
    /// </summary>
    public static class UnitTestReflectionHelper
    {
        /// <summary>
        /// Read the named property or field.
        /// </summary>
        /// <typeparam name="T">Type of the property/field to read.</typeparam>
        /// <param name="target">Object whose property/field we wish to read</param>
        /// <param name="name">Name of the property/field to read</param>
        /// <returns>Value read from the property/field.</returns>
        public static T GetValue<T>(object target, string name)
        {
            // A null target is rejected up front, since GetType below would otherwise throw a less
            // descriptive NullReferenceException.
            if (target == null)
            {
                throw new ArgumentException("target is null"); // Not localized as this is for internal use only
            }

            // Get the value
            object read = null;
            Type tt = target.GetType();
            // The flags match any access level and both static and instance members, so tests can
            // reach private state. IgnoreCase means "count" also finds "Count"; if two members
            // differ only by case the lookup throws AmbiguousMatchException.
            FieldInfo fieldInfo = tt.GetField(name, BindingFlags.Static
                                                     | BindingFlags.Instance
                                                     | BindingFlags.Public
                                                     | BindingFlags.IgnoreCase
                                                     | BindingFlags.NonPublic
                                                     | BindingFlags.FlattenHierarchy
                                                     | BindingFlags.GetField
                                                     | BindingFlags.GetProperty);
            bool hasProp = false;
            PropertyInfo propertyInfo = tt.GetProperty(name,BindingFlags.Static
                                                     | BindingFlags.Instance
                                                     | BindingFlags.Public
                                                     | BindingFlags.IgnoreCase
                                                     | BindingFlags.NonPublic
                                                     | BindingFlags.FlattenHierarchy
                                                     | BindingFlags.GetField
                                                     | BindingFlags.GetProperty);
            // A property wins over a field of the same name; the field is only read when no
            // property matches.
            hasProp = (propertyInfo != null);
            if ( hasProp )
            {
                read = propertyInfo.GetValue(target, null);
            }
            else
            {
                // If neither a property nor a field matches, read stays null and no error is
                // raised here.
                if ( fieldInfo != null )
                {
                    read = fieldInfo.GetValue(target);
                }
            }
            // An unmatched name yields default only for reference or nullable T; a non-nullable
            // value type such as int throws NullReferenceException on unboxing. A boxed value must
            // also be exactly T, so an int field cannot be read as long.
            return (T)read;
        }

        /// <summary>
        /// Write the named property or field.
        /// </summary>
        /// <typeparam name="T">Parameter type</typeparam>
        /// <param name="target">Target object</param>
        /// <param name="name">Name of the property/field to write</param>
        /// <param name="value">Value of the property/field we wish to write</param>
        public static void SetValue<T>(object target, string name, T value)
        {
            if (target == null)
            {
                throw new ArgumentException("target is null"); // not localized, as it's only used internally.
            }

            // Set the value
            Type tt = target.GetType();
            FieldInfo fieldInfo = tt.GetField(name, BindingFlags.Static
                                                      | BindingFlags.Instance
                                                      | BindingFlags.Public
                                                      | BindingFlags.IgnoreCase
                                                      | BindingFlags.NonPublic
                                                      | BindingFlags.FlattenHierarchy
                                                      | BindingFlags.GetField
                                                      | BindingFlags.GetProperty);
            PropertyInfo propInfo = tt.GetProperty(name, BindingFlags.Static
                                                        | BindingFlags.Instance
                                                        | BindingFlags.Public
                                                        | BindingFlags.IgnoreCase
                                                        | BindingFlags.NonPublic
                                                        | BindingFlags.FlattenHierarchy
                                                        | BindingFlags.GetField
                                                        | BindingFlags.GetProperty);
            bool hasProp = propInfo != null;
            // As with reading, a property takes precedence over a same-named field.
            if ( hasProp )
            {
                // This passes no index, so it only suits non-indexed properties; a property
                // without a setter throws here.
                propInfo.SetValue(target, value, null);
            }
            else
            {
                // A name that matches nothing is silently ignored, so a misspelled name leaves the
                // target unchanged.
                if ( fieldInfo != null )
                {
                    fieldInfo.SetValue(target, value);
                }
            }
        }
    }
}
