using System.Reflection;
using System.Linq.Expressions;
using System;
using System.Collections.Generic;

namespace ClassDiagramGen.Classes
{
    /// <summary>
    /// Utilities to facilitate access to an object's properties.
    /// </summary>
    public static class PropertyUtils<TInstance>
        where TInstance : class, new()
    {
        /// <summary>
        /// Looks up a public property of the object's runtime type by exact, case-sensitive name
        /// and returns its value. Returns null when no property matches, so a missing property and
        /// one that holds null look the same. A null containingObject throws at GetType.
        /// </summary>
        public static object GetPropertyValue(object containingObject, string propertyName)
        {
            Type type = containingObject.GetType();

            foreach (PropertyInfo prop in type.GetProperties())
            {
                if (prop.Name == propertyName)
                {
                    // Passes no index arguments, so a matching indexer would throw here.
                    return prop.GetValue(containingObject, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Copies all readable properties from the source object to the 
        /// destination object.
        /// </summary>
        /// <typeparam name="TSource">The source object type.</typeparam>
        /// <typeparam name="TTarget">Thet target object type.</typeparam>
        /// <param name="source">The object to read property values from.</param>
        /// <param name="target">The object to copy property values to.</param>
        public static void Copy<TSource, TTarget>(TSource source, TTarget target)
            where TSource : class
            where TTarget : class
        {
            PropertyCopier<TSource, TTarget>.Copy(source, target);
        }

        /// <summary>
        /// Copies all readable properties from the source object to a new
        /// instance of TTarget.
        /// </summary>
        /// <typeparam name="TSource">The source object type</typeparam>
        /// <param name="source">The source object to copy from</param>
        /// <returns>A new TTarget object</returns>
        public static TInstance CopyFrom<TSource>(TSource source)
            where TSource : class
        {
            return PropertyCopier<TSource, TInstance>.Copy(source);
        }
    }
}
