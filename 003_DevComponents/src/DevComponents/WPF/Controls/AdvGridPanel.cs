using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    [DesignTimeVisible(false)]
    public partial class AdvGridPanel : AdvTabularControlPanel
    {
        /// <summary>
        /// Performs horizontal layout calculation but adjusts based on the
        /// mixing of HeaderWidth and Width properties.
        /// </summary>
        /// <param name="availableWidth"></param>
        /// <param name="reset"></param>
        protected override void SetHorizontalScrollDataFromColumns(double availableWidth, bool reset)
        {
            // With row headers shown and a set width, columns get the space left after the header.
            // A NaN width leaves the full width to the columns.
            if (Host is AdvGrid owner && owner.ShowRowHeaders && !double.IsNaN(owner.RowHeaderWidth))
            {
                availableWidth -= owner.RowHeaderWidth;
            }
            base.SetHorizontalScrollDataFromColumns(availableWidth, reset);
        }
    }
}
