using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents a single enum value which can be displayed in enum picker controls.
    /// </summary>
    public class EnumPickerValue : INotifyPropertyChanged
    {
        private Enum _Value;
        /// <summary>
        /// Gets or sets enum value this item represents.
        /// </summary>
        public Enum Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
            }
        }
        private string _DisplayName;
        /// <summary>
        /// Gets or sets friendly name for displaying the value.
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                _DisplayName = value;
            }
        }
        /// <summary>
        /// Gets the integer representation of the enum value or null if Value is not set (equals null)
        /// </summary>
        public int? IntegerValue
        {
            get
            {
                // An unset Value gives null rather than throwing.
                if (Value == null)
                    return null;
                // Convert.ChangeType to int throws OverflowException for enum values outside the
                // int range, such as large long or ulong members.
                return (int)Convert.ChangeType(Value, typeof(int));
            }
        }

        private bool _IsSelected;
        /// <summary>
        /// Gets or sets whether this item is selected in the user interface or not.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                // Only IsSelected raises PropertyChanged; Value and DisplayName change silently.
                if (value != _IsSelected)
                {
                    _IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so an unsubscribe between the check and the call
            // cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Occurs when item property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = null;
    }
}
