using System;
using System.Reflection;

namespace ClassDiagramGen.Classes
{
    /// <summary>
    /// Copies property values between objects by matching public property names.
    /// </summary>
    /// <typeparam name="TSource">The source object type.</typeparam>
    /// <typeparam name="TTarget">The target object type.</typeparam>
    public static class PropertyCopier<TSource, TTarget>
        where TSource : class
        where TTarget : class
    {
        /// <summary>
        /// Copies every readable public instance property of source to the writable public
        /// property of target with the same name whose type accepts the value. Properties
        /// without such a partner are left alone.
        /// </summary>
        public static void Copy(TSource source, TTarget target)
        {
            foreach (PropertyInfo sourceProperty in typeof(TSource).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo targetProperty = typeof(TTarget).GetProperty(sourceProperty.Name, BindingFlags.Public | BindingFlags.Instance);

                if (sourceProperty.GetGetMethod() != null && targetProperty != null && targetProperty.GetSetMethod() != null
                    && targetProperty.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
                {
                    targetProperty.SetValue(target, sourceProperty.GetValue(source, null), null);
                }
            }
        }

        /// <summary>
        /// Copies the properties of source into a new TTarget and returns it.
        /// </summary>
        public static TTarget Copy(TSource source)
        {
            TTarget target = Activator.CreateInstance<TTarget>();
            Copy(source, target);
            return target;
        }
    }
}
