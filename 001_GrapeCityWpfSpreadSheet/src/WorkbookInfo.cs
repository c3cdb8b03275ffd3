using System.Collections.ObjectModel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// A worksheet as XAML declares it on the control: its name.
    /// </summary>
    public class SheetInfo
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The sheets declared in XAML. After initialization (RefreshCollection) the workbook gets one
    /// sheet per entry, named as declared, in that order; sheets beyond the list stay.
    /// </summary>
    public class SheetInfoCollection : ObservableCollection<SheetInfo>
    {
        private readonly BelnoRex _spread;

        internal SheetInfoCollection(BelnoRex spread)
        {
            _spread = spread;
        }

        /// <summary>
        /// Makes the workbook's sheets match the declared ones.
        /// </summary>
        public void RefreshCollection()
        {
            Workbook workbook = _spread.WorkbookInternal;
            if (workbook == null || Count == 0)
            {
                return;
            }
            Worksheets sheets = workbook.Worksheets;
            for (int i = 0; i < Count; i++)
            {
                string name = this[i]?.Name;
                Worksheet sheet = i < sheets.Count ? sheets[i] : (Worksheet)sheets.Add();
                if (!string.IsNullOrEmpty(name) && sheet.Name != name)
                {
                    sheet.Name = name;
                }
            }
            _spread.Invalidate(false, true);
        }
    }

    /// <summary>
    /// A named cell style as XAML declares it on the control.
    /// </summary>
    public class CellStyleInfo
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The named cell styles declared in XAML for the control's workbook.
    /// </summary>
    public class CellStyleInfoCollection : ObservableCollection<CellStyleInfo>
    {
        internal CellStyleInfoCollection(BelnoRex spread)
        {
            Spread = spread;
        }

        internal BelnoRex Spread { get; }
    }

    /// <summary>
    /// A defined name as XAML declares it on the control: the name and the formula it stands for.
    /// </summary>
    public class NameInfo
    {
        public string Name { get; set; }

        public string RefersTo { get; set; }
    }

    /// <summary>
    /// The defined names declared in XAML for the control's workbook.
    /// </summary>
    public class NameInfoCollection : ObservableCollection<NameInfo>
    {
        internal NameInfoCollection(BelnoRex spread)
        {
            Spread = spread;
        }

        internal BelnoRex Spread { get; }
    }

    /// <summary>
    /// The workbook features the control's Features property shows: whether formats are applied
    /// automatically from typed values. Setting it on the control writes it to the workbook.
    /// </summary>
    public class FeaturesInfo
    {
        private bool _autoFormatting = true;

        public FeaturesInfo()
        {
        }

        internal FeaturesInfo(BelnoRex spread)
        {
            Spread = spread;
            if (spread?.WorkbookInternal != null)
            {
                _autoFormatting = spread.WorkbookInternal.Features.AutoFormatting;
            }
        }

        /// <summary>
        /// The control the features belong to; writes go through to its workbook.
        /// </summary>
        internal BelnoRex Spread { get; set; }

        public bool AutoFormatting
        {
            get => _autoFormatting;
            set
            {
                _autoFormatting = value;
                if (Spread?.WorkbookInternal != null)
                {
                    Spread.WorkbookInternal.Features.AutoFormatting = value;
                }
            }
        }
    }
}
