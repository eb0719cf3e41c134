using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace LorroTix.Reflection
{
    /// <summary>
    /// Contains many utility methods for reflection.
    /// </summary>
    public static class ReflectionUtilities
    {
        /// <summary>
        /// Returns the property value for the specified instance.
        /// </summary>
        /// <param name="propertyPath">The propery path: propertyname[.propertyname] </param>
        /// <param name="instance">The isntance.</param>
        /// <returns></returns>
        public static object GetPropertyValue(string propertyPath, object instance)
        {
            // Uses TypeDescriptor, so custom type descriptors and their properties are honored. A
            // blank path returns null, not the instance.
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            if (string.IsNullOrWhiteSpace(propertyPath))
            {
                return null;
            }

            int index = 0;
            string[] paths = propertyPath.Split('.');

            if (paths.Length == 0)
            {
                // Return the instance if no property name was contained.
                return instance;
            }
            else if (paths.Length == 1)
            {
                // Only one path: return the given property.
                PropertyDescriptor pi = TypeDescriptor.GetProperties(instance)[paths[0]];
                // An unknown name returns null, the same result as a property whose value is null.
                if (pi == null)
                {
                    return null;
                }

                return pi.GetValue(instance);
            }

            // "Unwrap" the path from a property to another property until no more property name is left.
            object current = instance;
            // Resolves one segment per recursive call. A null anywhere stops the walk and returns
            // null. Example: "Address.City" reads Address, then its City. An empty segment, as in
            // "A..B", also yields null.
            while (index < paths.Length && current != null)
            {
                current = GetPropertyValue(paths[index++], current);
            }

            return current;
        }

        /// <summary>
        /// Resolves the property path in the given type.
        /// </summary>
        /// <param name="propertyPath">The property path in format 'PropertyName1[.PropertyName2. ...]'</param>
        /// <param name="ownerType">The type to resolve the property path for.</param>
        /// <returns>Returns the property at the end of the path, or null if the path cannot be resolved.</returns>
        public static PropertyInfo ResolvePropertyPath(string propertyPath, Type ownerType)
        {
            if (string.IsNullOrWhiteSpace(propertyPath))
            {
                throw new ArgumentException("The argument cannot be null or empty.", "propertyPath");
            }

            if (ownerType == null)
            {
                throw new ArgumentNullException("ownerType");
            }

            // "Unwrap" the path from a property to another property until no more property name is left.
            int index = 0;
            Type t = ownerType;
            PropertyInfo pi = null;
            string[] paths = propertyPath.Split('.');

            if (paths.Length == 0)
            {
                paths = new string[] { propertyPath };
            }

            while (index < paths.Length)
            {
                // Type.GetProperty sees public properties only. It throws AmbiguousMatchException
                // when more than one property has the name.
                pi = t.GetProperty(paths[index]);
                if (pi == null)
                {
                    return null;
                }

                // The next segment is looked up on the declared property type, so properties that
                // exist only on a derived runtime type are not found.
                t = pi.PropertyType;
                index++;
            }

            return pi;
        }
    }
}
