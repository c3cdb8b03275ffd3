using System.Reflection;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Reflection helpers on objects.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// The public instance property at path ("Name" or "Address.City") on obj; null when a part of
        /// the path is not found. Inner parts are followed through their values, or through their
        /// declared types where a value is null.
        /// </summary>
        public static PropertyInfo GetProperty(this object obj, string path)
        {
            if (obj == null || string.IsNullOrEmpty(path))
                return null;
            string[] parts = path.Split('.');
            object current = obj;
            System.Type type = obj.GetType();
            PropertyInfo property = null;
            for (int i = 0; i < parts.Length; i++)
            {
                property = type.GetProperty(parts[i].Trim(), BindingFlags.Public | BindingFlags.Instance);
                if (property == null)
                    return null;
                if (i == parts.Length - 1)
                    break;
                current = current != null && property.GetIndexParameters().Length == 0 ? property.GetValue(current, null) : null;
                type = current != null ? current.GetType() : property.PropertyType;
            }
            return property;
        }
    }
}
