using System.Collections.ObjectModel;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The fields of a mask, in the order they make the text.
    /// </summary>
    public class MaskFieldCollection : ObservableCollection<MaskField>
    {
    }

    /// <summary>
    /// The fields a mask cell type gives its masks: literals, patterns and enumerations, in the
    /// order they make the text.
    /// </summary>
    public class MaskFieldSet
    {
        readonly MaskFieldCollection _fields = new MaskFieldCollection();

        public MaskFieldCollection Fields
        {
            get { return _fields; }
        }

        /// <summary>
        /// Whether the set holds any field (only then is it saved).
        /// </summary>
        internal bool HasFieldCollection
        {
            get { return _fields.Count > 0; }
        }
    }
}
