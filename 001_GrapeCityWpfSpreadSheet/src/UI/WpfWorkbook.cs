using System;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.Exchangeable;
using GrapeCity.Spreadsheet.UI;
using GrapeCity.Wpf.SpreadSheet.CellType;

#if GC
using MVCategoryAttribute = System.ComponentModel.CategoryAttribute;
using MVDescriptionAttribute = System.ComponentModel.DescriptionAttribute;
#endif

namespace GrapeCity.Wpf.SpreadSheet.UI
{
    internal sealed class WpfWorkbook : Workbook
    {
        UniversalCellType _universalCellType;

        public WpfWorkbook(WorkbookSet workbookSet)
            : base(workbookSet, false)
        {
            CompatibleFeatures.IsModernControl = true;
            ((IExtensibleObject<Workbook>)this).Extensions.Add(new WpfWorkbookExtension(this));
        }

        public BelnoRex Spread { get; set; }

		internal UniversalCellType UniversalCellType
		{
            get { return _universalCellType ?? (_universalCellType = new UniversalCellType(this)); }
        }

		#region event raisers
        protected override void OnWorksheetCreated(Worksheet createdWorksheet, bool init = true, bool createEmptyChart = true)
        {
            base.OnWorksheetCreated(createdWorksheet, init, createEmptyChart);

            createdWorksheet.View.AddSelection(0, 0, 0, 0, false);
            createdWorksheet.View.SetActiveCell(0, 0, false, false);
            
            BelnoRex spread = Spread;
            if(spread is not null)
            {
                if (spread.ActiveSheet == createdWorksheet)
                    spread.Invalidate(false, false);
                else
                    spread.InvalidateTabtrip();
            }
            ((WpfUIManager)WorkbookSet.UIManager)?.OnWorkbookChanged();
        }

		protected override void OnWorksheetMoved(Worksheet movedWorksheet, int newPosition)
		{
			base.OnWorksheetMoved(movedWorksheet, newPosition);
			
            Spread?.InvalidateTabtrip();
        }

        protected override void ShowCopyingUI(Worksheet worksheet, CutCopyMode cutCopyMode)
        {
            var spread = Spread;
            if (cutCopyMode == CutCopyMode.None)
            {
                spread.StopClipboardCopyingWorksheet(true);
            }
            else
            {
                spread.StartClipboardCopyingWorksheet(worksheet, worksheet.View.GetSelection(0), cutCopyMode == CutCopyMode.Cut);
            }
        }
        #endregion


    }
}
