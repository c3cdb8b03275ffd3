/*
 * Declares the spreadsheet designer's command identities as shared static objects. A RoutedCommand
 * has no handler of its own: executing one raises routed events from the target element up the
 * element tree, until an element whose CommandBindings include that exact instance handles them.
 * Most fields are parameterless commands. A few carry a name, an owner type and key gestures, and
 * a group of alias fields copy another field's instance when the type initializes. Three fields
 * are typed as ICommand rather than RoutedCommand, two of them holding host command objects, and
 * two properties stay null until assigned.
 */
using System.Windows;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet;
namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// Internal, so only this assembly can reach the members even though they are public; none is
    /// readonly, so code in the assembly can replace an instance, after which bindings made against
    /// the old object no longer match.
    /// </summary>
    internal class DesignerCommands
    {
        /// <summary>
        /// Settable static ICommand slot, null until some caller assigns it; because it is static,
        /// one value is shared by every window in the process.
        /// </summary>
        public static ICommand PrimaryCommand { get; set; }
        /// <summary>
        /// Same kind of shared slot as PrimaryCommand, also null until assigned, and unrelated to
        /// the SecondCustomCommand field below.
        /// </summary>
        public static ICommand SecondaryCommand { get; set; }

        /// <summary>
        /// Built with the parameterless constructor, so it has no name, owner type or input
        /// gestures; it runs only when invoked from code, a command source or an InputBinding that
        /// names it.
        /// </summary>
        public static RoutedCommand InsertCells = new RoutedCommand();
        public static RoutedCommand InsertSheet = new RoutedCommand();

        public static RoutedCommand InsertTable = new RoutedCommand();
        public static RoutedCommand DeleteTable = new RoutedCommand();
        public static RoutedCommand DeleteColumn = new RoutedCommand();
        public static RoutedCommand DeleteSheet = new RoutedCommand();
        /// <summary>
        /// Commands match by instance, not by name, so this is distinct from InsertCells, InsertRow
        /// and GroupController.Insert, and a binding for one never handles the others.
        /// </summary>
        public static RoutedCommand Insert = new RoutedCommand();
        public static RoutedCommand InsertRow = new RoutedCommand();
        public static RoutedCommand ResizeRows = new RoutedCommand();
        /// <summary>
        /// Separate from DeleteCell, DeleteRow and the other Delete commands in this program; each
        /// needs its own binding.
        /// </summary>
        public static RoutedCommand Delete = new RoutedCommand();
        public static RoutedCommand DeleteCell = new RoutedCommand();
        public static RoutedCommand DeleteRow = new RoutedCommand();
        public static RoutedCommand ResizeColumns = new RoutedCommand();
        public static RoutedCommand AddRow = new RoutedCommand();

        public static RoutedCommand AddColumn = new RoutedCommand();
        public static RoutedCommand SaveAsPDF = new RoutedCommand();
        public static RoutedCommand Format = new RoutedCommand();
        public static RoutedCommand SaveAsImage = new RoutedCommand();
        public static RoutedCommand SortAscending = new RoutedCommand();
        public static RoutedCommand SortDescending = new RoutedCommand();
        public static RoutedCommand ProtectSheet = new RoutedCommand();
        public static RoutedCommand FilterRows = new RoutedCommand();
        public static RoutedCommand Freeze = new RoutedCommand();
        /// <summary>
        /// ShowGridLines and HideGridLines are two commands rather than one toggle, so each side
        /// needs its own CommandBinding.
        /// </summary>
        public static RoutedCommand ShowGridLines = new RoutedCommand();
        public static RoutedCommand HideGridLines = new RoutedCommand();
        public static RoutedCommand SetRowHeight = new RoutedCommand();
        public static RoutedCommand SetColumnWidth = new RoutedCommand();
        public static RoutedCommand AutoFitRows = new RoutedCommand();
        public static RoutedCommand AutoFitColumns = new RoutedCommand();
        public static RoutedCommand ZoomIn = new RoutedCommand();
        public static RoutedCommand ZoomOut = new RoutedCommand();
        public static RoutedCommand SetZoom = new RoutedCommand();
        public static RoutedCommand ChangeFontSize = new RoutedCommand();
        public static RoutedCommand IncreaseIndent = new RoutedCommand();
        public static RoutedCommand DecreaseIndent = new RoutedCommand();
        public static RoutedCommand WrapText = new RoutedCommand();

        public static RoutedCommand FontColor = new RoutedCommand();
        public static RoutedCommand FillColor = new RoutedCommand();
        public static RoutedCommand AlignLeft = new RoutedCommand();
        public static RoutedCommand AlignRight = new RoutedCommand();
        /// <summary>
        /// Ctrl+B sits in the command's InputGestures; WPF matches those gestures only while key
        /// input travels through an element whose CommandBindings include this command, so the
        /// shortcut does nothing elsewhere.
        /// </summary>
        public static RoutedCommand ToggleBold = new RoutedCommand("ToggleBold", typeof(DesignerCommands), 
            new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.B, ModifierKeys.Control) }));
        public static RoutedCommand ToggleItalic = new RoutedCommand("ToggleItalic", typeof(DesignerCommands),
            new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.I, ModifierKeys.Control) }));
        public static RoutedCommand ToggleUnderLine = new RoutedCommand("ToggleUnderLine", typeof(DesignerCommands),
            new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.U, ModifierKeys.Control) }));
        /// <summary>
        /// Unlike the three toggles above, strikethrough gets no name, owner type or gesture.
        /// </summary>
        public static RoutedCommand ToggleStrikethrough = new RoutedCommand();
        public static RoutedCommand HorizontalAlign = new RoutedCommand();
        public static RoutedCommand VerticalAlign = new RoutedCommand();
        public static RoutedCommand WrapCellText = new RoutedCommand();
        public static RoutedCommand MergeCenter = new RoutedCommand();
        public static RoutedCommand ShrinkToFit = new RoutedCommand();
        public static RoutedCommand ChangeNumberFormat = new RoutedCommand();
        public static RoutedCommand SetPercentFormat = new RoutedCommand();
        public static RoutedCommand Border = new RoutedCommand();
        public static RoutedCommand ClearFilter = new RoutedCommand();
        public static RoutedCommand ClearBorders = new RoutedCommand();




        public static RoutedCommand GroupDesigner = new RoutedCommand();
        public static RoutedCommand SortRange = new RoutedCommand();
        public static RoutedCommand FreezeRows = new RoutedCommand();
        public static RoutedCommand FreezeColumns = new RoutedCommand();
        public static RoutedCommand HeaderDesigner = new RoutedCommand();
        public static RoutedCommand MergeAll = new RoutedCommand();
        public static RoutedCommand SplitCells = new RoutedCommand();
        public static RoutedCommand UnmergeCells = new RoutedCommand();
        public static RoutedCommand Apply = new RoutedCommand();

        public static RoutedCommand BorderOutline = new RoutedCommand();
        /// <summary>
        /// A separate instance from SetPagePrintMargins and its aliases further down, so a binding
        /// for those never reacts to this one; SetPageOrientation and SetPageSize likewise differ
        /// from their SetPagePrint counterparts.
        /// </summary>
        public static RoutedCommand SetPageMargins = new RoutedCommand();
        public static RoutedCommand SetPageOrientation = new RoutedCommand();
        public static RoutedCommand SetPageSize = new RoutedCommand();
        public static RoutedCommand SetRowHeaderOptions = new RoutedCommand();
        public static RoutedCommand SetColumnHeaderOptions = new RoutedCommand();
        /// <summary>
        /// SetPrintArea and SetPageArea further down are different objects and need separate
        /// bindings.
        /// </summary>
        public static RoutedCommand SetPrintArea = new RoutedCommand();
        public static RoutedCommand ClearPrintArea = new RoutedCommand();
        public static RoutedCommand FormatCells = new RoutedCommand();
        public static RoutedCommand FormatPainter = new RoutedCommand();
        public static RoutedCommand ConditionalFormat = new RoutedCommand();
        public static RoutedCommand ApplyStyle = new RoutedCommand();

        public static RoutedCommand ApplyTheme = new RoutedCommand();
        public static RoutedCommand NewRule = new RoutedCommand();
        public static RoutedCommand ManageRules = new RoutedCommand();
        public static RoutedCommand ResetFormats = new RoutedCommand();
        public static RoutedCommand ClearRules = new RoutedCommand();
        /// <summary>
        /// Typed as ICommand and holding host command objects rather than routed ones; these fields
        /// are separate from the PrimaryCommand and SecondaryCommand properties.
        /// </summary>
        public static ICommand FirstCustomCommand = new PrimaryHostCommand();
        public static ICommand SecondCustomCommand = new SecondaryHostCommand();
        public static RoutedCommand Clear = new RoutedCommand();
        public static RoutedCommand ClearAll = new RoutedCommand();
        public static RoutedCommand ClearFormats = new RoutedCommand();
        /// <summary>
        /// Has a name and owner type but no gesture collection, so no key reaches it through this
        /// declaration alone.
        /// </summary>
        public static RoutedCommand ClearContents = new RoutedCommand("ClearContents", typeof(DesignerCommands));
        public static RoutedCommand ClearHyperlinks = new RoutedCommand();
        public static RoutedCommand ClearComments = new RoutedCommand();
        public static RoutedCommand RemoveDuplicates = new RoutedCommand();
        public static RoutedCommand TextToColumns = new RoutedCommand();
        public static RoutedCommand SetValidation = new RoutedCommand();
        public static RoutedCommand CircleInvalid = new RoutedCommand();
        public static RoutedCommand ClearCircles = new RoutedCommand();
        /// <summary>
        /// Carries Ctrl+X like ApplicationCommands.Cut but is a different instance, so bindings for
        /// the built-in command do not handle it; Copy mirrors this with Ctrl+C.
        /// </summary>
        public static RoutedCommand Cut = new RoutedCommand("Cut", typeof(DesignerCommands), 
            new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.X, ModifierKeys.Control) }));
        public static RoutedCommand Copy = new RoutedCommand("Copy", typeof(DesignerCommands),
            new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.C, ModifierKeys.Control) }));
        /// <summary>
        /// Declared without a gesture, so Ctrl+V reaches this command only if an InputBinding adds
        /// it.
        /// </summary>
        public static RoutedCommand Paste = new RoutedCommand();
        /// <summary>
        /// Declared as ICommand though it holds a RoutedCommand, so callers that need RoutedCommand
        /// members such as Execute with a target must cast it.
        /// </summary>
        public static ICommand FormatasTable = new RoutedCommand();
        public static RoutedCommand PasteValues = new RoutedCommand();
        public static RoutedCommand PageSetup = new RoutedCommand();
        /// <summary>
        /// These named page commands must stay above the alias fields: static initializers run in
        /// textual order, so an alias declared earlier would copy null.
        /// </summary>
        public static RoutedCommand SetPagePrintMargins = new RoutedCommand("SetPagePrintMargins", typeof(DesignerCommands));
        public static RoutedCommand SetPagePrintOrientation = new RoutedCommand("SetPagePrintOrientation", typeof(DesignerCommands));
        public static RoutedCommand SetPagePrintSize = new RoutedCommand("SetPagePrintSize", typeof(DesignerCommands));
        public static RoutedCommand SetPagePrintRowHeaderOptions = new RoutedCommand("SetPagePrintRowHeaderOptions", typeof(DesignerCommands));
        public static RoutedCommand SetPagePrintColumnHeaderOptions = new RoutedCommand("SetPagePrintColumnHeaderOptions", typeof(DesignerCommands));
        public static RoutedCommand SetPageArea = new RoutedCommand("SetPageArea", typeof(DesignerCommands));
        public static RoutedCommand SetPageBreak = new RoutedCommand("SetPageBreak", typeof(DesignerCommands));
        public static RoutedCommand SetPageBackground = new RoutedCommand("SetPageBackground", typeof(DesignerCommands));
        public static RoutedCommand SetSheetOptions = new RoutedCommand("SetSheetOptions", typeof(DesignerCommands));
        public static RoutedCommand PrintGridLine = new RoutedCommand("PrintGridLine", typeof(DesignerCommands));
        public static RoutedCommand ShowPrintDialog = new RoutedCommand("ShowPrintDialog", typeof(DesignerCommands));
        /// <summary>
        /// The Name string, PrintWidthAndHeight, differs from the field name, as does SetPrintScale
        /// on the next line; anything that looks commands up by Name must use these strings.
        /// </summary>
        public static RoutedCommand SetPrintHeight = new RoutedCommand("PrintWidthAndHeight", typeof(DesignerCommands));
        public static RoutedCommand SetPagePrintScale = new RoutedCommand("SetPrintScale", typeof(DesignerCommands));

        /// <summary>
        /// The print settings bindings and the view model name the page commands above under these
        /// names; each is the same instance, so a gallery pick reaches its binding.
        /// </summary>
        public static RoutedCommand SetHeaderFooterStyleCommand = SetPagePrintMargins;
        public static RoutedCommand SetPageOrientationCommand = SetPagePrintOrientation;
        public static RoutedCommand SetPaperSize = SetPagePrintSize;
        /// <summary>
        /// A third field for the SetPagePrintMargins instance, alongside
        /// SetHeaderFooterStyleCommand; the reference is copied once at type initialization, so
        /// assigning a new command to SetPagePrintMargins later would leave every alias on the old
        /// object.
        /// </summary>
        public static RoutedCommand PageMargins = SetPagePrintMargins;
        public static RoutedCommand PageOrientation = SetPagePrintOrientation;
        public static RoutedCommand PaperSize = SetPagePrintSize;
        /// <summary>
        /// Its own instance rather than an alias of ShowPrintDialog, so the two are bound
        /// separately.
        /// </summary>
        public static RoutedCommand Print = new RoutedCommand("Print", typeof(DesignerCommands));

        public static RoutedCommand EditRule = new RoutedCommand();
        public static RoutedCommand FreezePanes = new RoutedCommand();
        public static RoutedCommand HideRow = new RoutedCommand();
        public static RoutedCommand HideColumn = new RoutedCommand();
        public static RoutedCommand Hyperlink = new RoutedCommand();
        public static RoutedCommand InsertChart = new RoutedCommand();
        public static RoutedCommand InsertPicture = new RoutedCommand();
        public static RoutedCommand InsertShape = new RoutedCommand();
        public static RoutedCommand InsertSymbol = new RoutedCommand();
        public static RoutedCommand InsertTextBox = new RoutedCommand();
        public static RoutedCommand ProtectWorkbook = new RoutedCommand();
        /// <summary>
        /// Protection is also split into two commands, so locking and unlocking the workbook each
        /// need their own CommandBinding.
        /// </summary>
        public static RoutedCommand UnprotectWorkbook = new RoutedCommand();
    }
}
