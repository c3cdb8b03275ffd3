using System.Windows.Automation.Peers;

namespace GrapeCity.Wpf.SpreadSheet.Automation
{
    /// <summary>
    /// Shows the spreadsheet control to UI automation (screen readers, UI tests) as a data grid
    /// named after its workbook's active sheet.
    /// </summary>
    public class BelnoRexAutomationPeer : FrameworkElementAutomationPeer
    {
        public BelnoRexAutomationPeer(BelnoRex owner)
            : base(owner)
        {
        }

        private BelnoRex Spread
        {
            get { return (BelnoRex)Owner; }
        }

        protected override string GetClassNameCore()
        {
            return "BelnoRex";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.DataGrid;
        }

        /// <summary>
        /// The name set on the control, else the name of the active sheet.
        /// </summary>
        protected override string GetNameCore()
        {
            string name = base.GetNameCore();
            if (string.IsNullOrEmpty(name) && Spread.Workbook != null && Spread.Workbook.ActiveSheet != null)
            {
                name = Spread.Workbook.ActiveSheet.Name;
            }
            return name;
        }

        protected override bool IsContentElementCore()
        {
            return true;
        }

        protected override bool IsKeyboardFocusableCore()
        {
            return true;
        }
    }
}
