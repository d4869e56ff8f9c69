/*
 * Provides a marker attribute and a reflection helper that releases each marked instance property,
 * public or not: disposables are disposed, lists have their disposable items disposed and are then
 * emptied, dictionaries are emptied, and writable properties are then set to null.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Lorlemex.Signature.Common
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DisposablePropertyAttribute : Attribute;

    public static class ProjectUtile
    {
        public static void DisposeAnnotatedProperties(object obj)
        {
            if (obj == null) return; // Guard clause

            var properties = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(prop => prop.IsDefined(typeof(DisposablePropertyAttribute), false));

            foreach (var prop in properties)
            {
                var value = prop.GetValue(obj);
                if (value != null)
                {
                    // Standard IDisposable case
                    if (value is IDisposable disposableSingle)
                    {
                        // IDisposable is tested before IList and IDictionary, so a collection that
                        // is itself disposable is disposed but not cleared.
                        disposableSingle.Dispose();
                    }
                    // IList check
                    else if (value is IList list)
                    {
                        foreach (var item in list.OfType<IDisposable>())
                        {
                            item.Dispose();
                        }
                        list.Clear(); // Now we can safely clear IList
                    }
                    // IDictionary check
                    else if (value is IDictionary dictionary)
                    {
                        // Dictionary values are removed without being disposed.
                        dictionary.Clear();
                    }

                    // Set to null if the property is writable
                    if (prop.CanWrite)
                    {
                        // Runs for any non-null value, including ones of none of the three kinds,
                        // so such properties are still nulled when settable.
                        prop.SetValue(obj, null);
                    }
                }
            }
        }
    }
}
