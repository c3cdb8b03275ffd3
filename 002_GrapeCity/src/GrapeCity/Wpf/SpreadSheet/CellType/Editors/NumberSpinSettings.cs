namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What a spin of a number editor changes: the digit at the caret, the field at the caret by
    /// the field's increment, or the whole value by SpinIncrement.
    /// </summary>
    public enum NumberSpinMode
    {
        Digits,
        Field,
        Value,
    }

    /// <summary>
    /// The spin settings of a number editor.
    /// </summary>
    internal class NumberSpinSettings : SpinBase
    {
        private NumberSpinMode _spinMode = NumberSpinMode.Field;
        private decimal _spinIncrement = 1m;

        public NumberSpinMode SpinMode
        {
            get { return _spinMode; }
            set { _spinMode = value; }
        }

        /// <summary>
        /// The step of a value spin.
        /// </summary>
        public decimal SpinIncrement
        {
            get { return _spinIncrement; }
            set { _spinIncrement = value; }
        }
    }
}
