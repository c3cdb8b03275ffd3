using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The scroll bar of one pane row (vertical) or pane column (horizontal). Its value is the view
    /// index of the pane's first row or column; moving it scrolls the pane. Values set by the
    /// control itself (SetValueInternal) do not scroll again.
    /// </summary>
    internal sealed class SpreadScrollBar : ScrollBar
    {
        private readonly BelnoRex _spread;
        private readonly int _paneIndex;
        private bool _settingValue;

        internal SpreadScrollBar(BelnoRex spread, Orientation orientation, int paneIndex)
        {
            _spread = spread;
            _paneIndex = paneIndex;
            Orientation = orientation;
            Minimum = 0;
            SmallChange = 1;
            LargeChange = 10;
        }

        internal void SetValueInternal(int value)
        {
            _settingValue = true;
            try
            {
                if (value > Maximum)
                {
                    Maximum = value;
                }
                Value = Math.Max(Minimum, value);
            }
            finally
            {
                _settingValue = false;
            }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (!_settingValue)
            {
                _spread.Scroll(_paneIndex, (int)Math.Round(newValue), Orientation == Orientation.Horizontal);
            }
        }
    }
}
