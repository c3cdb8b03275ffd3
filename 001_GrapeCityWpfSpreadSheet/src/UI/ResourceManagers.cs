/*
 * Supplies the localized resources used by the spreadsheet UI's dialogs and controls. Each static
 * property builds a System.Resources.ResourceManager for one fixed base name the first time it is
 * read, keeps it in a static field, and returns the same instance on every later read. All
 * managers read from the assembly that defines BelnoRex, so each base name has to match a resource
 * embedded in that assembly. The nested Dialogs class caches its manager the same way. Constants
 * reads its string through Strings on each access, so nothing has to be set up before the first
 * read.
 */
using System.Text;
using System.Resources;
namespace GrapeCity.Wpf.SpreadSheet.UI
{
    /// <summary>
    /// Holds one lazily created ResourceManager per dialog or control, each reading a named
    /// resource set from the assembly that defines BelnoRex.
    /// </summary>
    internal static class ResourceManagers
    {
        /// <summary>
        /// These fields back the lazily built properties below. A field stays null until its
        /// property is first read, and nothing in this class sets it back afterwards.
        /// </summary>
        static ResourceManager _dataValidation;
        static ResourceManager _conditionalFormatting;
        static ResourceManager _customAutoFilter;
        static ResourceManager _strings;
        static ResourceManager _filterContextMenu;
        static ResourceManager _customSort;
        static ResourceManager _defineNameControl;
        static ResourceManager _tableStyle;
        static ResourceManager _nameManager;
        static ResourceManager _pageSetup;
        static ResourceManager _resourceStrings;
        static ResourceManager _formatCell;
        static ResourceManager _alignmentView;
        static ResourceManager _borderView;
        static ResourceManager _fillView;
        static ResourceManager _fillControl;
        static ResourceManager _fillEffectsControl;
        static ResourceManager _fontView;
        static ResourceManager _numberFormatView;
        static ResourceManager _protectionView;
        static ResourceManager _spreadContextMenu;
        static ResourceManager _protectStructureControl;
        static ResourceManager _customColorPicker;
        static ResourceManager _colorPickerDropdown;
        static ResourceManager _tabStrip;
        static ResourceManager _resizeTable;
        static ResourceManager _createTable;
        static ResourceManager _chartSelectDataSource;
        static ResourceManager _insertChart;
        static ResourceManager _movechart;

        /// <summary>
        /// Creating a ResourceManager does not open the resources. The base name is first looked up
        /// at GetString or GetObject, so a base name that matches no embedded resource fails only
        /// there, with MissingManifestResourceException.
        /// </summary>
        public static ResourceManager FormatCell
        {
            get
            {
                // The first read creates the manager. Later reads skip this branch and return the
                // cached instance, so every caller shares one manager per property.
                if (_formatCell == null)
                {
                    // Lookups follow the current UI culture's fallback chain: satellite assemblies
                    // of BelnoRex's assembly are tried before its neutral resources.
                    _formatCell = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.FormatCell.FormatCell", typeof(BelnoRex).Assembly);
                }
                return _formatCell;
            }
        }

        /// <summary>
        /// AlignmentView through ProtectionView use base names under Res.Dialogs.FormatCell, next
        /// to FormatCell's own. Each is a separate resource set with its own cached manager.
        /// </summary>
        public static ResourceManager AlignmentView
        {
            get
            {
                if (_alignmentView == null)
                {
                    _alignmentView = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.FormatCell.AlignmentView", typeof(BelnoRex).Assembly);
                }
                return _alignmentView;
            }
        }

        public static ResourceManager BorderView
        {
            get
            {
                if (_borderView == null)
                {
                    _borderView = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.FormatCell.BorderView", typeof(BelnoRex).Assembly);
                }
                return _borderView;
            }
        }

        public static ResourceManager FillView
        {
            get
            {
                if (_fillView == null)
                {
                    _fillView = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.FormatCell.FillView", typeof(BelnoRex).Assembly);
                }
                return _fillView;
            }
        }

        /// <summary>
        /// Unlike FillView and FillEffectsControl, this base name sits directly under Res.Dialogs
        /// rather than under Res.Dialogs.FormatCell.
        /// </summary>
        public static ResourceManager FillControl
        {
            get
            {
                if (_fillControl == null)
                {
                    _fillControl = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.FillControl", typeof(BelnoRex).Assembly);
                }
                return _fillControl;
            }
        }

        public static ResourceManager FillEffectsControl
        {
            get
            {
                if (_fillEffectsControl == null)
                {
                    _fillEffectsControl = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.FormatCell.FillEffectsControl", typeof(BelnoRex).Assembly);
                }
                return _fillEffectsControl;
            }
        }

        public static ResourceManager FontView
        {
            get
            {
                if (_fontView == null)
                {
                    _fontView = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.FormatCell.FontView", typeof(BelnoRex).Assembly);
                }
                return _fontView;
            }
        }

        public static ResourceManager NumberFormatView
        {
            get
            {
                if (_numberFormatView == null)
                {
                    _numberFormatView = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.FormatCell.NumberFormatView", typeof(BelnoRex).Assembly);
                }
                return _numberFormatView;
            }
        }

        public static ResourceManager ProtectionView
        {
            get
            {
                if (_protectionView == null)
                {
                    _protectionView = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.FormatCell.ProtectionView", typeof(BelnoRex).Assembly);
                }
                return _protectionView;
            }
        }

        /// <summary>
        /// The page setup resources sit in their own PageSetup folder under Res.Dialogs, and the
        /// base name repeats the folder name.
        /// </summary>
        public static ResourceManager PageSetup
        {
            get
            {
                if (_pageSetup == null)
                {
                    _pageSetup = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.PageSetup.PageSetup", typeof(BelnoRex).Assembly);
                }
                return _pageSetup;
            }
        }

        /// <summary>
        /// Like PageSetup, the base name repeats its folder name, NameManager.
        /// </summary>
        public static ResourceManager NameManager
        {
            get
            {
                if (_nameManager == null)
                {
                    _nameManager = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.NameManager.NameManager", typeof(BelnoRex).Assembly);
                }
                return _nameManager;
            }
        }

        /// <summary>
        /// Returns the Strings manager. Both properties therefore share the one instance cached in
        /// _strings and read the Res.Strings base name.
        /// </summary>
        public static ResourceManager ResourceStrings
        {
            get
            {
                return Strings;
            }
        }

        /// <summary>
        /// The base name goes through Res.Dialogs.DataValidations (plural), while the resource set
        /// itself is DataValidation (singular). The string given here is what the lookup uses.
        /// </summary>
        public static ResourceManager DataValidation
        {
            get
            {
                if (_dataValidation == null)
                {
                    _dataValidation = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.DataValidations.DataValidation", typeof(BelnoRex).Assembly);
                }
                return _dataValidation;
            }
        }

        public static ResourceManager DefineNameControl
        {
            get
            {
                if (_defineNameControl == null)
                {
                    _defineNameControl = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.DefineNameControl", typeof(BelnoRex).Assembly);
                }
                return _defineNameControl;
            }
        }

        /// <summary>
        /// Conditional formatting resources come from the ConditionalFormat folder, with a set
        /// named ConditionalFormatting.
        /// </summary>
        public static ResourceManager ConditionalFormatting
        {
            get
            {
                if (_conditionalFormatting == null)
                {
                    _conditionalFormatting = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.ConditionalFormat.ConditionalFormatting", typeof(BelnoRex).Assembly);
                }
                return _conditionalFormatting;
            }
        }

        /// <summary>
        /// CustomAutoFilter and FilterContextMenu share the Res.Dialogs.AutoFilter prefix, but each
        /// is a separate manager with its own field.
        /// </summary>
        public static ResourceManager CustomAutoFilter
        {
            get
            {
                if (_customAutoFilter == null)
                {
                    _customAutoFilter = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.AutoFilter.CustomAutoFilter", typeof(BelnoRex).Assembly);
                }
                return _customAutoFilter;
            }
        }

        /// <summary>
        /// The base name ends in CustomSortResource, not in the property name.
        /// </summary>
        public static ResourceManager CustomSort
        {
            get
            {
                if (_customSort == null)
                {
                    _customSort = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.CustomSortResource", typeof(BelnoRex).Assembly);
                }
                return _customSort;
            }
        }

        public static ResourceManager TableStyle
        {
            get
            {
                if (_tableStyle == null)
                {
                    _tableStyle = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.TableStyle", typeof(BelnoRex).Assembly);
                }
                return _tableStyle;
            }
        }

        /// <summary>
        /// The general string table at Res.Strings, outside Res.Dialogs. ResourceStrings and
        /// Constants.DefaultDialogTitle both read through this manager.
        /// </summary>
        public static ResourceManager Strings
        {
            get
            {
                if (_strings == null)
                {
                    _strings = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Strings", typeof(BelnoRex).Assembly);
                }
                return _strings;
            }
        }
        /// <summary>
        /// Shares the AutoFilter folder with CustomAutoFilter but reads its own resource set.
        /// </summary>
        public static ResourceManager FilterContextMenu
        {
            get
            {
                if (_filterContextMenu == null)
                {
                    _filterContextMenu = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.AutoFilter.FilterContextMenu", typeof(BelnoRex).Assembly);
                }
                return _filterContextMenu;
            }
        }

        public static ResourceManager SpreadContextMenu
        {
            get
            {
                if (_spreadContextMenu == null)
                {
                    _spreadContextMenu = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.SpreadContextMenu", typeof(BelnoRex).Assembly);
                }
                return _spreadContextMenu;
            }
        }

        public static ResourceManager ProtectStructureControl
        {
            get
            {
                if (_protectStructureControl == null)
                {
                    _protectStructureControl = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.ProtectStructureControl", typeof(BelnoRex).Assembly);
                }
                return _protectStructureControl;
            }
        }

        public static ResourceManager CustomColorPicker
        {
            get
            {
                if (_customColorPicker == null)
                {
                    _customColorPicker = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.CustomColorPicker", typeof(BelnoRex).Assembly);
                }
                return _customColorPicker;
            }
        }

        /// <summary>
        /// The base name spells ColorPickerDropDown with a capital D, unlike the property and field
        /// names. The string passed here is the name that gets looked up.
        /// </summary>
        public static ResourceManager ColorPickerDropdown
        {
            get
            {
                if (_colorPickerDropdown == null)
                {
                    _colorPickerDropdown = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.ColorPickerDropDown", typeof(BelnoRex).Assembly);
                }
                return _colorPickerDropdown;
            }
        }

        /// <summary>
        /// The only base name here under Res.Controls; the others live under Res.Dialogs or at
        /// Res.Strings.
        /// </summary>
        public static ResourceManager TabStrip
        {
            get
            {
                if (_tabStrip == null)
                {
                    _tabStrip = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Controls.TabStrip", typeof(BelnoRex).Assembly);
                }
                return _tabStrip;
            }
        }
        public static ResourceManager ResizeTable
        {
            get
            {
                if (_resizeTable == null)
                {
                    _resizeTable = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.ResizeTable", typeof(BelnoRex).Assembly);
                }
                return _resizeTable;
            }
        }
        public static ResourceManager CreateTable
        {
            get
            {
                if (_createTable == null)
                {
                    _createTable = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.CreateTable", typeof(BelnoRex).Assembly);
                }
                return _createTable;
            }
        }
        /// <summary>
        /// The three chart managers, ChartSelectDataSource, InsertChart and MoveChart, each read
        /// their own set directly under Res.Dialogs.
        /// </summary>
        public static ResourceManager ChartSelectDataSource
        {
            get
            {
                if (_chartSelectDataSource == null)
                {
                    _chartSelectDataSource = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.ChartSelectDataSource", typeof(BelnoRex).Assembly);
                }
                return _chartSelectDataSource;
            }
        }
        public static ResourceManager InsertChart
        {
            get
            {
                if (_insertChart == null)
                {
                    _insertChart = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.InsertChart", typeof(BelnoRex).Assembly);
                }
                return _insertChart;
            }
        }
        /// <summary>
        /// The backing field is _movechart, with a lower-case c. Only this property reads and
        /// writes it.
        /// </summary>
        public static ResourceManager MoveChart
        {
            get
            {
                if (_movechart == null)
                {
                    _movechart = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.MoveChart", typeof(BelnoRex).Assembly);
                }
                return _movechart;
            }
        }
        /// <summary>
        /// A nested holder reached as ResourceManagers.Dialogs.SheetSelector. Its cache field is
        /// separate from the outer class's fields but follows the same create-on-first-read
        /// pattern.
        /// </summary>
        public static class Dialogs
        {
            static ResourceManager _sheetSelector;
            public static ResourceManager SheetSelector
            {
                get
                {
                    if (_sheetSelector == null)
                    {
                        _sheetSelector = new ResourceManager("GrapeCity.Wpf.SpreadSheet.Res.Dialogs.SheetSelector", typeof(BelnoRex).Assembly);
                    }
                    return _sheetSelector;
                }
            }
        }
        /// <summary>
        /// Values here are looked up again on each access, so a change to the thread's current UI
        /// culture shows up in the next read.
        /// </summary>
        internal static class Constants
        {
            public static string DefaultDialogTitle
            {
                get
                {
                    // GetString returns null when the key DefaultDialogTitle is found in none of
                    // the cultures it looks through.
                    return ResourceManagers.Strings.GetString("DefaultDialogTitle");
                }
            }
        }
    }
}
