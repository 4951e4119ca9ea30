using System.Reflection;

namespace Esnek.BLL.Utils
{
    public static class DatabaseMappedPropertyBinder
    {
        /// <summary>
        /// Fills every writable property of target whose mapping attribute names a
        /// ReflectedPropertyName with the value of that property of item. Properties without one,
        /// and names item does not have, are left as they are.
        /// </summary>
        public static void DataBindDatabaseMappedProperties(this object target, object item)
        {
            foreach (PropertyInfo property in target.GetType().GetProperties())
            {
                if (!property.CanWrite)
                    continue;

                foreach (IDatabaseMappedProperty mapping in property.GetCustomAttributes(typeof(IDatabaseMappedProperty), true))
                {
                    if (string.IsNullOrEmpty(mapping.ReflectedPropertyName))
                        continue;

                    PropertyInfo source = item.GetType().GetProperty(mapping.ReflectedPropertyName.Trim());
                    if (source != null)
                        property.SetValue(target, source.GetValue(item, null), null);
                }
            }
        }
    }
}
