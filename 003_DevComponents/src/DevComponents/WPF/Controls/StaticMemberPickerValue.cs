/*
 * Pairs an object value with a display name and a name for use as a selectable entry. Only
 * IsSelected raises PropertyChanged, so bindings see selection changes but not later edits to
 * Value, DisplayName or Name.
 */
using System.ComponentModel;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents pair of object and its string representation.
    /// </summary>
    public class StaticMemberPickerValue : INotifyPropertyChanged
    {
        #region Properties
        public object Value
        {
            get { return this._value; }
            set { this._value = value; }
        }
        public string DisplayName
        {
            get { return this._displayName; }
            set { this._displayName = value; }
        }
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        public bool IsSelected
        {
            get { return this._issel; }
            set
            {
                // Notifying only on an actual change means setting the same selection state again
                // raises no event.
                if(value != this._issel)
                {
                    this._issel = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private void OnPropertyChanged(string name)
        {
            // The event is null while nobody is subscribed, so it is checked before raising.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Private Variables
        private object _value = null;
        private string _displayName;
        private string _name;
        private bool _issel = false;
        #endregion
    }
}
