/*
 * Event data for a change to an item's check state: the item's display index and its old and new
 * nullable check values. Each property has a private setter assigned once in the constructor, so
 * handlers receive values that cannot be changed.
 */
using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    public class ItemCheckEventArgs : EventArgs
    {
        private bool? _oldValue;
        private bool? _newValue;
        private int _displayIndex;
        
        public ItemCheckEventArgs(int displayIndex, bool? oldValue, bool? newValue)
        {
            // The arguments are stored unchanged; null is kept as a distinct third state for both
            // check values.
            this.DisplayIndex = displayIndex;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public bool? OldValue
        {
            get
            {
                return _oldValue;
            }
            private set
            {
                _oldValue = value;
            }
        }

        public bool? NewValue
        {
            get
            {
                return _newValue;
            }
            private set
            {
                _newValue = value;
            }
        }

        public int DisplayIndex
        {
            get
            {
                return _displayIndex;
            }
            private set
            {
                _displayIndex = value;
            }
        }
    }
}
