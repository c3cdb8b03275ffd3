using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A set of on/off flags, read and written by flag; the default value has every flag off.
    /// </summary>
    public struct OptionKeys
    {
        /// <summary>
        /// Flags telling what the date editor is in the middle of.
        /// </summary>
        [Flags]
        public enum UpdateFlag
        {
            Updating = 0x01,
            Resetting = 0x02,
        }

        private UpdateFlag _flags;

        public bool this[UpdateFlag flag]
        {
            get
            {
                return (_flags & flag) == flag;
            }
            set
            {
                if (value)
                {
                    _flags |= flag;
                }
                else
                {
                    _flags &= ~flag;
                }
            }
        }
    }
}
