using System.ComponentModel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// One element of a table style in the Table Style dialog's list. Its format is read from the
    /// element of the preview style; <see cref="IsSet"/> marks (in bold) the elements that carry
    /// a format or a stripe size.
    /// </summary>
    internal class TableStyleListViewItem : INotifyPropertyChanged
    {
        private bool _isSet;

        public TableStyleElementType ElementType { get; set; }

        public TableStyleElement TableStyleElement { get; set; }

        /// <summary>
        /// The element's name as the list shows it.
        /// </summary>
        public string Text
        {
            get { return UI.ResourceManagers.TableStyle.GetString(ElementType.ToString()) ?? ElementType.ToString(); }
        }

        public bool IsSet
        {
            get { return _isSet; }
            set
            {
                if (_isSet != value)
                {
                    _isSet = value;
                    OnPropertyChanged("IsSet");
                }
            }
        }

        /// <summary>
        /// The font, fill and border of the element; empty when no element is attached.
        /// </summary>
        public StyleFormat Format
        {
            get
            {
                StyleFormat format = StyleFormat.Empty;
                if (TableStyleElement != null)
                {
                    DifferentialFormat formatting = TableStyleElement.Formatting;
                    format.Font = formatting.Font;
                    format.Fill = formatting.Fill;
                    format.Border = formatting.Border;
                }
                return format;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
