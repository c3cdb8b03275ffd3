using System.Collections.ObjectModel;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The fields of a field set (input fields or display fields), in the order they show.
    /// </summary>
    public class FieldCollection : ObservableCollection<Field>
    {
        public FieldCollection()
        {
        }

        /// <summary>
        /// The first field of the given type, or null.
        /// </summary>
        public T GetField<T>() where T : Field
        {
            foreach (Field field in this)
            {
                T result = field as T;
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public T FindField<T>() where T : Field
        {
            return GetField<T>();
        }

        public bool ContainsField<T>() where T : Field
        {
            return GetField<T>() != null;
        }
    }
}
