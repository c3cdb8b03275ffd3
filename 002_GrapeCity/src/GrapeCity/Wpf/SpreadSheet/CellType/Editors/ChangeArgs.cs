using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A value change passed on by an owner to its parts, such as the calendar's display date.
    /// </summary>
    internal class ChangeArgs : EventArgs
    {
        private readonly object _oldValue;
        private readonly object _newValue;

        public ChangeArgs(object oldValue, object newValue)
        {
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public object OldValue
        {
            get
            {
                return _oldValue;
            }
        }

        public object NewValue
        {
            get
            {
                return _newValue;
            }
        }
    }
}
