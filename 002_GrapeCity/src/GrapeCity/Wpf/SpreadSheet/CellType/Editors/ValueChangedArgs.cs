using System;
using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A typed property change passed on by an owner to its parts, such as a style the calendar
    /// hands to its items.
    /// </summary>
    internal class ValueChangedArgs<T> : EventArgs
    {
        private readonly DependencyProperty _property;
        private readonly T _newValue;

        public ValueChangedArgs(DependencyProperty property, T newValue)
        {
            _property = property;
            _newValue = newValue;
        }

        public DependencyProperty Property
        {
            get
            {
                return _property;
            }
        }

        public T NewValue
        {
            get
            {
                return _newValue;
            }
        }
    }
}
