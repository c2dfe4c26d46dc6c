/*
 * Reads and writes public instance properties by name at run time, throwing when the named
 * property does not exist.
 */
using System;
using System.Reflection;

namespace WinFormMap
{
    public static class ReflectionHelpers
    {
        public static void SetPropertyValue(object obj, string propName, object value)
        {
            var t = obj.GetType();
            // This lookup is case-sensitive, unlike the getter below, so the exact property name
            // is needed.
            var p = t.GetProperty(propName, BindingFlags.Instance | BindingFlags.Public);
            if (p == null) throw new ArgumentException($"Property '{propName}' not found on type {t.FullName}");
            if (!p.CanWrite) throw new InvalidOperationException($"Property '{propName}' is read-only.");
            p.SetValue(obj, value, null);
        }

        public static object GetPropertyValue(object obj, string propName)
        {
            var t = obj.GetType();
            // IgnoreCase lets "name" match a property declared as Name.
            var p = t.GetProperty(propName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            if (p == null) throw new ArgumentException($"Property '{propName}' not found on type {t.FullName}");
            return p.GetValue(obj, null);
        }
    }
}
