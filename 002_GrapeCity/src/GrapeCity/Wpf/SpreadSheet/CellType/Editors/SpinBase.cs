using System;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The spin settings of a fields editor: whether the value spins, by how much, whether it
    /// wraps at the range ends, and whether the mouse wheel spins it.
    /// </summary>
    internal abstract class SpinBase
    {
        private bool _allowSpin = true;
        private bool _wrap;
        private int _increment = 1;
        private bool _spinOnWheel = true;

        public event EventHandler SpinUp;

        public event EventHandler SpinDown;

        public bool AllowSpin
        {
            get { return _allowSpin; }
            set { _allowSpin = value; }
        }

        public bool Wrap
        {
            get { return _wrap; }
            set { _wrap = value; }
        }

        public int Increment
        {
            get { return _increment; }
            set { _increment = value; }
        }

        public bool SpinOnWheel
        {
            get { return _spinOnWheel; }
            set { _spinOnWheel = value; }
        }

        /// <summary>
        /// The spin keys and commands act only while spinning is allowed.
        /// </summary>
        public virtual bool IsCommandAllowed
        {
            get { return _allowSpin; }
        }

        internal void RaiseSpinUp(FieldsEditor editor, EventArgs e)
        {
            EventHandler handler = SpinUp;
            if (handler != null)
            {
                handler(editor, e);
            }
        }

        internal void RaiseSpinDown(FieldsEditor editor, EventArgs e)
        {
            EventHandler handler = SpinDown;
            if (handler != null)
            {
                handler(editor, e);
            }
        }
    }
}
