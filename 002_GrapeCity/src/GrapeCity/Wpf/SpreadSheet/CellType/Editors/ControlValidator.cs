using System;
using System.Collections.ObjectModel;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// When a control checks its value against its validators.
    /// </summary>
    public enum ValidationTrigger
    {
        PropertyChanged,
        LostFocus,
    }

    /// <summary>
    /// A rule a control's value is checked against.
    /// </summary>
    public abstract class ControlValidator
    {
    }

    /// <summary>
    /// Checks the value against the control's minimum and maximum and says what happens to a
    /// value outside them.
    /// </summary>
    public class RangeValidator : ControlValidator
    {
        private ValueProcessAction _valueProcessAction = ValueProcessAction.Keep;
        private bool _adjustValueOnFocus;

        public event EventHandler ValueProcessActionChanged;

        public event EventHandler AdjustValueOnFocusChanged;

        // Short names the date editor subscribes through.
        internal event EventHandler _a
        {
            add { ValueProcessActionChanged += value; }
            remove { ValueProcessActionChanged -= value; }
        }

        internal event EventHandler _b
        {
            add { AdjustValueOnFocusChanged += value; }
            remove { AdjustValueOnFocusChanged -= value; }
        }

        public ValueProcessAction ValueProcessAction
        {
            get { return _valueProcessAction; }
            set
            {
                if (_valueProcessAction != value)
                {
                    _valueProcessAction = value;
                    EventHandler handler = ValueProcessActionChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Whether an out-of-range value is handled while the control has the focus, as it is
        /// typed, rather than when the focus leaves.
        /// </summary>
        public bool AdjustValueOnFocus
        {
            get { return _adjustValueOnFocus; }
            set
            {
                if (_adjustValueOnFocus != value)
                {
                    _adjustValueOnFocus = value;
                    EventHandler handler = AdjustValueOnFocusChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }
    }

    public class ControlValidatorCollection : ObservableCollection<ControlValidator>
    {
    }

    /// <summary>
    /// The validators a control holds.
    /// </summary>
    public class ControlValidatorSet
    {
        private readonly ControlValidatorCollection _controlValidators = new ControlValidatorCollection();

        public ControlValidatorCollection ControlValidators
        {
            get { return _controlValidators; }
        }
    }
}
