namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The selection of every editor control, kept by its text editor.
    /// </summary>
    public abstract partial class EditBase
    {
        /// <summary>
        /// Where the selection starts; 0 while the control has no editor.
        /// </summary>
        public int SelectionStart
        {
            get { return _editor == null ? 0 : _editor.SelectionStart; }
            set { Select(value, SelectionLength); }
        }

        public int SelectionLength
        {
            get { return _editor == null ? 0 : _editor.SelectionLength; }
            set { Select(SelectionStart, value); }
        }

        public string SelectedText
        {
            get { return _editor == null ? string.Empty : _editor.SelectedText; }
            set
            {
                if (_editor != null)
                {
                    _editor.SelectedText = value;
                }
            }
        }

        public void Select(int start, int length)
        {
            if (_editor != null)
            {
                _editor.Select(start, length);
            }
        }

        public void SelectAll()
        {
            if (_editor != null)
            {
                _editor.SelectAll();
            }
        }
    }
}
