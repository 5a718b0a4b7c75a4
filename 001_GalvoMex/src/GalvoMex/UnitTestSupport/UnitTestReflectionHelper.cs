/*
 * Reads or writes a named property or field on any object through reflection, so callers can reach
 * non-public and static members. Both methods look up a property and a field by the same name with
 * case-insensitive binding, and the property wins when both exist.
 */
using System;
using System.Reflection;

namespace GalvoMex.UnitTestSupport
{
    public static class UnitTestReflectionHelper
    {
        public static T GetValue<T>(object target, string name)
        {
            if (target == null)
            {
                throw new ArgumentException("target");
            }

            // Stays null when nothing matches, so a reference-type T gets null and a non-nullable
            // value type T makes the final cast throw.
            object value = null;
            Type t = target.GetType();
            // With IgnoreCase, a name such as "count" also matches a member named "Count".
            PropertyInfo pi = t.GetProperty(name, BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase | BindingFlags.GetProperty | BindingFlags.GetField);
            FieldInfo fi = t.GetField(name, BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase | BindingFlags.GetProperty | BindingFlags.GetField);
            bool isProperty = pi != null;
            if (isProperty)
            {
                value = pi.GetValue(target, null);
            }
            else if (fi != null)
            {
                value = fi.GetValue(target);
            }

            // A member whose value is not a T throws InvalidCastException here.
            return (T)value;
            
        }

        public static void SetValue<T>(object target, string name, T value)
        {
            if (target == null)
            {
                throw new ArgumentException("target");
            }

            Type t = target.GetType();
            PropertyInfo pi = t.GetProperty(name, BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase | BindingFlags.GetProperty | BindingFlags.GetField);
            FieldInfo fi = t.GetField(name, BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase | BindingFlags.GetProperty | BindingFlags.GetField);
            // When neither lookup finds a member, no branch runs and the call returns without
            // error or change.
            bool isProperty = pi != null;
            if (isProperty)
            {
                pi.SetValue(target, value, null);
            }
            else if (fi != null)
            {
                fi.SetValue(target, value);
            }
        }
    }
}
