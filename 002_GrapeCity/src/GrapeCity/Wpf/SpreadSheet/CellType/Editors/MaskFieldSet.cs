using System.Collections.ObjectModel;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The fields a mask cell type gives its masks: literals, patterns and enumerations, in the
    /// order they make the text.
    /// </summary>
    public class MaskFieldSet
    {
        readonly ObservableCollection<MaskField> _fields = new ObservableCollection<MaskField>();

        public ObservableCollection<MaskField> Fields
        {
            get { return _fields; }
        }
    }
}
