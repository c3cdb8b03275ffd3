/*
 * Manages the designer's document life cycle: creating, opening, saving and closing workbooks in
 * the spread held by the application's service context, while tracking the current file, the
 * template file and their extensions. Opening goes through OpenDocument, which asks about unsaved
 * changes and then uses either the open dialog or OpenFile and LoadSpread. Saving goes through
 * SaveDocument or SaveSpread, then SaveAs and the SaveSpread overloads, which write a stream in
 * the format of the extension. Once SyncSpreads has set a host spread, SaveDocument copies the
 * workbook back into that host instead of writing a file. The designer window's dirty flag decides
 * when to prompt; successful opens clear it, and saves clear it as each method describes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;

using GrapeCity.Wpf.SpreadSheet.Design.Views;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows.Input;
using System.Runtime.InteropServices;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Spreadsheet.IO;
using Image = System.Windows.Controls.Image;

/// <summary>
/// Document state lives in the object reached through Instance. Several members read the static
/// instance field directly, so they act on that object whichever instance the call is made on.
/// </summary>
class DocumentManager
{
    /// <summary>
    /// Created on the first read of Instance, or replaced through its setter. SaveDocument and
    /// SyncSpreads read and write the host spread through it.
    /// </summary>
    static DocumentManager instance;
    /// <summary>
    /// Filter strings for the open, save and PDF dialogs are read from resources once, when the
    /// type is first used.
    /// </summary>
    static readonly string OpenFilter = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("File_FileOpenFilter_ExcelOnly", false);
    static readonly string SaveFilter = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("File_FileSaveFilter", false);
    static readonly string PdfFilter = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("File_PDFFileFilter", false);
    /// <summary>
    /// Set by SyncSpreads. While it is set, SaveDocument copies the edited workbook into it instead
    /// of writing a file, and SaveSpread(bool) leaves the dirty flag alone.
    /// </summary>
    BelnoRex hostSpread;
    BelnoRex secondarySpread;

    /// <summary>
    /// Path and extension that a plain Save writes to; a null path sends Save through the Save As
    /// dialog. Extensions come from GetExtension, so they are .xlsx, .xlsm or .csv.
    /// </summary>
    string currentExtension;
    string currentPath;
    /// <summary>
    /// File that template mode saves back to. It is set by the first open in template mode or by a
    /// temp-file open, and cleared when opening that same file fails.
    /// </summary>
    string templateExtension;
    string templatePath;
    /// <summary>
    /// Set by every OpenDocument call; it is true only when the last call merely recorded paths.
    /// </summary>
    bool openedAsTempFile;
    /// <summary>
    /// Icon handles keyed by normalized extension, not by path, so the first file looked up for
    /// .xlsx supplies the icon for every later .xlsx file.
    /// </summary>
    static Dictionary<string, IntPtr> iconCache = new Dictionary<string, IntPtr>();

    internal static string BrowseImageFile()
    {
        // Several files can be picked, but only FileName, the first selection, is returned; a
        // cancelled dialog gives an empty string.
        var dialog = new OpenFileDialog();
        dialog.Multiselect = true;
        dialog.Filter = string.Format(ResourceHelper.GetString("FileType.Filter", false), ResourceHelper.GetString("FileType.ImageFiles", false), ResourceHelper.GetString("FileType.AllFiles", false));
        dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        if (dialog.ShowDialog() == true)
        {
            return dialog.FileName;
        }

        return string.Empty;
    }

    /// <summary>
    /// Static handler list behind Saved, so subscribers are shared by every instance.
    /// </summary>
    static EventHandler savedHandlers;
    internal static event EventHandler Saved
    {
        add
        {
            savedHandlers += value;
        }

        remove
        {
            savedHandlers -= value;
        }
    }

    /// <summary>
    /// Raised only by SaveDocument after it writes a file, with the spread as sender; Save and Save
    /// As do not raise it.
    /// </summary>
    private static void OnSaved(BelnoRex a)
    {
        if (savedHandlers is not null)
            savedHandlers(a, EventArgs.Empty);
    }

    /// <summary>
    /// True once an open, a temp-file record or a Save As has set a path; NewDocument and a failed
    /// open clear it.
    /// </summary>
    public bool HasCurrentFile { get => currentPath is not null; }

    /// <summary>
    /// Takes one of three routes. In template mode with a known template file, it writes that file.
    /// With a host spread, it copies the workbook into the host through an in-memory OpenXML
    /// stream. Otherwise it writes the current file, or falls back to the Save As dialog when there
    /// is none. Returns false when a file write fails or the dialog is cancelled.
    /// </summary>
    internal bool SaveDocument()
    {
        var spread = Spread;
        var context = new ExportContext();
        context.Options |= ExportOptions.KeepLastSelection;

        if (IsTemplateMode && templatePath is not null && templateExtension is not null)
        {
            if (!SaveSpread(templatePath, templateExtension))
            {
                return false;
            }

            OnSaved(spread);
            if (Spread is not null)
            {
                SelectionUtilities.FindDesignerWindow(Spread).IsDirtied = false;
            }
        }
        else
        {
            if (instance.hostSpread is not null)
            { 
                // The stream is rewound after writing so that OpenExcel reads the data from its
                // start rather than from the end.
                MemoryStream stream = new MemoryStream();
                spread.Workbook.SaveAs(stream, FileFormat.OpenXml, encoding: null, context);
                stream.Seek(0, SeekOrigin.Begin);
                // Calculation features are switched off only when the host's set holds a single
                // workbook, so that workbook's formulas are not re-evaluated while it is reopened;
                // the host's own features are put back once it is open.
                var calcEngine = instance.hostSpread.Workbook.WorkbookSet.CalculationEngine;
                var calcFeatures = calcEngine.CalcFeatures;
                bool isSingleWorkbook = instance.hostSpread.Workbook.WorkbookSet.Workbooks.Count == 1;
                if (isSingleWorkbook)
                {
                    calcEngine.CalcFeatures = GrapeCity.Spreadsheet.CalcFeatures.None;
                }
                instance.hostSpread.OpenExcel(stream);
                if (isSingleWorkbook)
                {
                    calcEngine.CalcFeatures = calcFeatures;
                }

                // The host copy raises no Saved event and writes no file; only the designer
                // window's dirty flag is cleared.
                if (Spread is not null)
                {
                    SelectionUtilities.FindDesignerWindow(Spread).IsDirtied = false;
                }
            }

            else if (currentPath is not null)
            {
                if (!SaveSpread(currentPath, currentExtension))
                {
                    return false;
                }

                OnSaved(spread);
                if (Spread is not null)
                {
                    SelectionUtilities.FindDesignerWindow(Spread).IsDirtied = false;
                }
            } else
            {
                // With no file and no host there is nowhere to write, so the Save As dialog
                // decides. Its result is returned directly, and Saved is not raised.
                return SaveWithDialog(true);
            }
        }
        return true;
    }

    /// <summary>
    /// save and close spread designer
    /// </summary>
    internal void SaveAndClose()
    {
        // The window closes whatever SaveDocument returns, including after a failed write or a
        // cancelled Save As dialog.
        SaveDocument();

        var dialog = MainWindow;
        dialog.Close();
    }

    /// <summary>
    /// Stores both spreads on the shared instance, then copies spread1's workbook into the
    /// designer's spread through an OpenXML stream. The name is copied after loading, so the
    /// designer's workbook carries the host's name.
    /// </summary>
    internal void SyncSpreads(BelnoRex spread1, BelnoRex spread2)
    {
        instance.hostSpread = spread1;
        instance.secondarySpread = spread2;

        var curSpread = Spread;

        MemoryStream stream = new MemoryStream();
        var context = new ExportContext();
        context.Options |= ExportOptions.KeepLastSelection;
        spread1.Workbook.SaveAs(stream, FileFormat.OpenXml, encoding: null, context);
        stream.Seek(0, SeekOrigin.Begin);
        curSpread.OpenExcel(stream);

        curSpread.Workbook.Name = spread1.Workbook.Name;
    }

    /// <summary>
    /// Saves as Save As does (its dialog, the format of the extension chosen and its message on
    /// failure) when there is no current path or forceRenew asks for the dialog; otherwise to the
    /// current path in its format.
    /// </summary>
    internal bool SaveWithDialog(bool forceRenew = false)
    {
        // forceRenew is passed on as saveAs, so true always shows the dialog.
        return SaveSpread(forceRenew);
    }

    /// <summary>
    /// Created lazily on the first read. The setter can replace it, and SaveDocument and
    /// SyncSpreads then use the replacement.
    /// </summary>
    public static DocumentManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DocumentManager();
            }
            return instance;
        }
        set { instance = value; }
    }

    /// <summary>
    /// isTempFile only records the template and current paths and returns without loading anything
    /// or prompting about unsaved changes. With useDialog, path is the folder the dialog starts in.
    /// </summary>
    internal void OpenDocument(string path, bool useDialog, bool skipHistory, bool isTempFile = false, bool isTemplateOpen = false)
    {
        // Recorded before the early return, so a normal open resets the flag to false.
        openedAsTempFile = isTempFile;
        if (isTempFile)
        {
            templatePath = path;
            templateExtension = GetExtension(path);
            currentPath = path;

            currentExtension = templateExtension;
            return;
        }
        // canceled ends up true when the open should go ahead: no unsaved changes, a No answer, or
        // a Yes followed by a successful save. Cancel, or a failed save, leaves it false.
        bool canceled = false;
        bool saveFile = false;
        var owner = SelectionUtilities.FindDesignerWindow(Spread);
        // Without a designer window there is nothing to ask about, so the open goes ahead.
        if (owner is not null && owner.IsDirtied)
        {
            var result = MessageBox.Show(ResourceHelper.GetString("Question_SaveDocument", false), ResourceHelper.GetString("Message_Title", false), MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                saveFile = true;
                canceled = true;
            }
            else if (result == MessageBoxResult.No)
            {
                canceled = true;
            }
        }
        else
        {
            canceled = true;
        }

        // In template mode the save goes to the template file or the host; otherwise it goes to
        // the current file or through Save As.
        if (saveFile)
        {
            // A save that fails or whose dialog is cancelled keeps the workbook.
            canceled = IsTemplateMode ? SaveDocument() : SaveSpread();
        }

        if (canceled)
        {
            // With useDialog, the path is only the dialog's starting folder; OpenWithDialog loads
            // the chosen file itself.
            if (useDialog)
            {
                OpenWithDialog(path);
            }
            else
            {
                OpenFile(path, skipHistory, isTemplateOpen);
            }
            // As after File → Open: the name box, the ribbon, the Table tab's styles and the contextual
            // tabs follow the loaded workbook, its table styles, tables and charts.
            owner?.UpdateWorkbookToWindow();
            // These refreshes run whether the open succeeded, failed or its dialog was cancelled,
            // and are skipped when no designer window was found.
            owner?.ribbonView.tableTabItem.RefreshTableStyles();
            owner?.ribbonView.UpdateContextualTabs(owner.MainSpread);

        }
    }
    /// <summary>
    /// Runs while the window is closing. Cancel keeps it open; Yes saves through SaveDocument and
    /// keeps it open if that save fails; No, or a document without changes, lets it close.
    /// </summary>
    internal void ConfirmClose(System.ComponentModel.CancelEventArgs e)
    {
        var owner = SelectionUtilities.FindDesignerWindow(Spread);
        if (owner.IsDirtied)
        {
            var saveConfirmDialogResult = MessageBox.Show(ResourceHelper.GetString("Question_SaveDocument", false), ResourceHelper.GetString("Message_Title", false),
               MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            switch (saveConfirmDialogResult)
            {
                case MessageBoxResult.Cancel:
                    e.Cancel = true;
                    return;
                case MessageBoxResult.Yes:
                    if (!Instance.SaveDocument())
                    {
                        e.Cancel = true;
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Opens a file picked in the open dialog started in a recent place's folder, asking about
    /// unsaved changes first, as Open does.
    /// </summary>
    internal void OpenFromDialog(string path, bool isTemplateOpen)
    {
        // Always goes through the open dialog, with the recent list updated.
        OpenDocument(path, true, false);
    }
    /// <summary>
    /// Template mode follows the toggle command in the service context; ResetSpread and OpenPath
    /// reset that command.
    /// </summary>
    private bool IsTemplateMode
    {
        get { return AppServices.Services.CommandContext.GetCommand<IToggleable>().IsActive; }
    }

    /// <summary>
    /// Maps any path to the format used for it. .xlsm and .csv are kept, e.g. "Book.XLSM" gives
    /// ".xlsm". Any other extension, or none as in "Book", gives ".xlsx". A null path gives null.
    /// </summary>
    private static string GetExtension(string path)
    {
        switch (Path.GetExtension(path)?.ToLower())
        {
            case ".xlsm":
            case ".csv":
               return Path.GetExtension(path)?.ToLower();
            case null:
               return null;
            default:
               return ".xlsx";
        }
    }

    /// <summary>
    /// Only Excel workbooks open from a path. A .csv file, although GetExtension keeps its
    /// extension, is refused here with the not-supported message.
    /// </summary>
    bool IsSupported(string path)
    {
        var extension = Path.GetExtension(path)?.ToLower();
        switch (extension)
        {
            case ".xlsx":
            case ".xlsm":
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// Adds .xlsx when the name has another extension or none: "Report" becomes "Report.xlsx" and
    /// "Data.txt" becomes "Data.txt.xlsx". The three saved formats pass through unchanged.
    /// </summary>
    private static string EnsureExtension(string path)
    {
        switch (Path.GetExtension(path)?.ToLower())
        {
            case ".xlsx":
            case ".xlsm":
            case ".csv":
                return path;
            case null:
                return null;
            default:
                return path + ".xlsx";
        }
    }
    /// <summary>
    /// GetExtension turns any unknown extension into .xlsx, so every path except a .csv path or
    /// null gets the associated icon; those two get the application's own image.
    /// </summary>
    public static Image GetFileIcon(string path)
    {
        var ext = GetExtension(path);
        switch (ext)
        {
            case ".xlsx":
            case ".xlsm":
                {
                    return GetAssociatedIcon(path);
                }
        }
        return URI2Image("pack://application:,,,/SpreadsheetDesigner;component\\Images\\Spd32.png");
    }

    /// <summary>
    /// NoCacheNoStore makes each call load the image afresh rather than from the request cache.
    /// </summary>
    static Image URI2Image(string path)
    {
        Image result = new Image();
        result.Stretch = System.Windows.Media.Stretch.Uniform;
        result.Source = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute), new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore));
        return result;
    }

    /// <summary>
    /// Tries the shell icon (cached per extension), then the icon associated with the file, then a
    /// packaged Excel image. A missing file goes straight to the image.
    /// </summary>
    private static Image GetAssociatedIcon(string path)
    {
        var ext = GetExtension(path);
        IntPtr icon = IntPtr.Zero;
        BitmapSource bitmap;
        if (File.Exists(path))
        {
            // A shell call that returns no icon caches a zero handle, so later files of that
            // extension go on to ExtractAssociatedIcon each time.
            if (!iconCache.TryGetValue(ext, out icon))
            {
                try
                {
                    var shinf = new ShellFileInfo();
                    // With the icon flag, the shell writes a handle to the file's icon into hIcon;
                    // the function's return value is not used.
                    IntPtr hIcon = ShellInterop.SHGetFileInfo(path, 0, ref shinf, (uint)Marshal.SizeOf(shinf), ShellInterop.ShgfiIcon);
                    icon = shinf.hIcon;
                    iconCache.Add(ext, icon);
                }
                catch
                {
                }
            }
            // Also reached for a cached zero handle; icons found on this path are not cached.
            if (icon == IntPtr.Zero)
            {
                try
                {
                    var fileIcon = System.Drawing.Icon.ExtractAssociatedIcon(path);
                    if (fileIcon is not null)
                    {
                        icon = fileIcon.Handle;
                    }
                }
                catch
                {
                }
            }
        }

        if (icon == IntPtr.Zero)
        {
            bitmap = new BitmapImage(new Uri("pack://application:,,,/SpreadsheetDesigner;component\\Images\\Excel32.png"));
        }
        else
        {
            // Int32Rect.Empty takes the whole icon, and the empty size options keep the icon's own
            // size.
            bitmap = Imaging.CreateBitmapSourceFromHIcon(icon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        Image result = new Image();
        result.Stretch = System.Windows.Media.Stretch.Uniform;
        result.Source = bitmap;
        return result;
    }

    /// <summary>
    /// Checks run in this order: a null path returns silently; a missing file is reported and
    /// dropped from the recent and pinned lists; an unsupported extension is reported; a file that
    /// cannot be opened is reported. Only then does the load run under a wait cursor.
    /// </summary>
    private void OpenFile(string path, bool skipHistory, bool isTemplateOpen = false)
    {
        if (path == null) return;
        var fileExist = File.Exists(path);
        if (!fileExist)
        {
            MessageBox.Show(string.Format(ResourceHelper.GetString("File_NotFound", false), path), ResourceHelper.GetString("SpreadMessageBox_Caption", false), MessageBoxButton.OK, MessageBoxImage.Warning);
            RecentLists.RemoveFile(path);
            RecentLists.RemovePinnedFile(path);
            return;
        }

        if (!IsSupported(path))
        {
            MessageBox.Show(ResourceHelper.GetString("File_NotSupported", false), ResourceHelper.GetString("File_CanNotOpenFile", false), MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var extension = GetExtension(path);
        Stream stream = null;
        try
        {
            // ReadWrite sharing lets a file that another program holds open for writing still be
            // opened. IO and access errors here end the open with the can't-open message before
            // any load begins.
            stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
        catch (Exception ioex) when (ioex is IOException || ioex is UnauthorizedAccessException)
        {
            MessageBox.Show($"{ResourceHelper.GetString("File_OpenError", false)}{Environment.NewLine}{ioex.Message}", ResourceHelper.GetString("File_CanNotOpenFile", false), MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        using (stream)
        {
            bool loaded;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                loaded = LoadSpread(Spread, stream, extension, path);
            }
            catch (OperationCanceledException)
            {
                // A cancelled load shows no message and leaves paths and title unchanged; the
                // finally block still restores the cursor and ends the load.
                return;
            }
            catch (Exception stex)
            {
                Mouse.OverrideCursor = null;
                if (isTemplateOpen)
                {
                    // For a template open, the caller gets the exception instead of the message,
                    // and the template paths are not cleared.
                    throw;
                }
                OpenFailed(path, stex.Message);
                return;
            }
            finally
            {
                Mouse.OverrideCursor = null;
                // A load that threw never reached its EndLoad; without it no later change would
                // mark the document dirty. After a load that ended, this does nothing.
                MainSpread.EndLoad();
            }

            if (!loaded)
            {
                OpenFailed(path);
                return;
            }
            // A workbook just opened has no changes.
            SelectionUtilities.FindDesignerWindow(Spread).IsDirtied = false;

            // In template mode only the first successful open records the file, so later opens
            // keep saving back to the template file.
            if (!IsTemplateMode)
            {
                currentExtension = extension;
                currentPath = path;
            }
            else
            {
                if (templatePath == null)
                {
                    templateExtension = extension;
                    templatePath = path;
                    currentExtension = extension;
                    currentPath = path;
                }
            }

            // skipHistory leaves the recent list unchanged; the title is updated either way.
            if (!skipHistory)
            {
                RecentLists.AddFile(path);
            }
            UpdateTitle(path);
        }
    }

    /// <summary>
    /// False when nothing was read: the engine could not read the file (a blank workbook took its
    /// place) or the extension is not one that is loaded.
    /// </summary>
    private bool LoadSpread(BelnoRex spread, Stream stream, string extension, string path)
    {
        // BeginLoad and EndLoad bracket the read. Only .xlsx and .xlsm are read, and OpenExcel
        // reads from the path.
        var mainSpread = AppServices.Services.SpreadContext.GetValue<SpreadService>();
        mainSpread.BeginLoad();
        bool loaded = false;
        switch (extension)
        {
            case ".xlsx":
            case ".xlsm":
                {
                    loaded = spread.OpenExcel(path, ImportOptions.UseInfinityFormula);
                    break;
                }
        }

        // Called on the normal path; OpenFile calls EndLoad again in its finally block.
        mainSpread.EndLoad();
        // Ribbon controls will get changed as styles associated with loaded spreadsheet is applied
        MainWindow owner = MainWindow as MainWindow;
        if (owner != null)
        {
            owner.ribbonView.homeTabItem.RefreshStyles();
            owner.RefreshRibbon();
        }
        return loaded;
    }

    /// <summary>
    /// After a file the engine could not read, or whose read threw (detail is its message): the
    /// blank workbook put in its place stays untitled, so Save asks for a name instead of writing
    /// over a file; in template mode, that file is no longer the one saving writes back to.
    /// </summary>
    private void OpenFailed(string path, string detail = null)
    {
        // Compared with ==, so only an exact string match clears the template file.
        if (path == templatePath)
        {
            templatePath = null;
            templateExtension = null;
        }
        string message = ResourceHelper.GetString("File_OpenError", false);
        MessageBox.Show(detail == null ? message : $"{message}{Environment.NewLine}{detail}", ResourceHelper.GetString("File_CanNotOpenFile", false), MessageBoxButton.OK, MessageBoxImage.Warning);
        currentPath = null;
        currentExtension = null;
        UpdateTitle(null);
    }

    /// <summary>
    /// For "C:\Work\Book1.xlsx", "Book1.xlsx - " is placed into the title's format; a null or empty
    /// path leaves only the base title.
    /// </summary>
    private void UpdateTitle(string path)
    {
        string subTitle = string.Empty;
        if (!string.IsNullOrEmpty(path))
        {
            FileInfo info = new FileInfo(path);
            if(!(info == null))
            {
                subTitle = info.Name + $" - ";
            }
        }

        MainWindow.Title = string.Format(ResourceHelper.GetString("File_GcDesigner", false), subTitle);
    }

    /// <summary>
    /// Uses the same prompt as OpenDocument; here canceled being true means the reset goes ahead. A
    /// Yes answer saves through SaveSpread.
    /// </summary>
    internal void NewDocument()
    {
        var saveFile = false;
        var canceled = false;
        if (SelectionUtilities.FindDesignerWindow(Spread).IsDirtied)
        {
            var result = MessageBox.Show(ResourceHelper.GetString("Question_SaveDocument", false), ResourceHelper.GetString("Message_Title", false), MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                saveFile = true;
                canceled = true;
            }
            else if (result == MessageBoxResult.No)
            {
                canceled = true;
            }
        }
        else
        {
            canceled = true;
        }

        if (saveFile)
        {
            // A save that fails or whose dialog is cancelled keeps the workbook.
            canceled = SaveSpread();
        }

        if (canceled)
        {
            ResetSpread(Spread);
            UpdateTitle(null);
            // Clearing the path makes the next Save go through Save As; the current extension and
            // the template file are left as they were.
            currentPath = null;
        }
    }

    /// <summary>
    /// After Reset the document counts as changed, so closing or opening another file will prompt
    /// to save the blank workbook.
    /// </summary>
    private static void ResetSpread(BelnoRex spread)
    {
        spread.Reset();
        spread.Focus();
        var owner = SelectionUtilities.FindDesignerWindow(spread);
        owner.ResetStyles();
        AppServices.Services.CommandContext.GetCommand<IToggleable>().Reset();
        owner.RefreshRibbon();
        owner.IsDirtied = true;
    }

    /// <summary>
    /// The toggle command is reset before opening. A null path shows the open dialog with no
    /// starting folder set.
    /// </summary>
    internal void OpenPath(string path, bool isTemplateOpen = false)
    {
        AppServices.Services.CommandContext.GetCommand<IToggleable>().Reset();
        if (path != null)
        {
            OpenDocument(path, false, isTemplateOpen, false, false);
        }
        else
        {
            OpenDocument(null, true, false, false, false);
        }
    }

    /// <summary>
    /// save, if no path, it will trigge saveas
    /// </summary>
    internal void Save(bool saveAs = false)
    {
        // The bool result is dropped; callers see failures only through the messages already
        // shown.
        this.SaveSpread(saveAs);
    }

    private bool SaveSpread(bool saveAs = false)
    {
        var result = false;
        // The non-short-circuit | gives the same result as || here, since both operands are free
        // of side effects.
        if (string.IsNullOrEmpty(currentPath) | saveAs)
        {
            result = SaveAs();
        }
        else
        {
            result = SaveSpread(currentPath, currentExtension);
        }

        // The dirty flag is left alone in template mode and when a host spread is set;
        // SaveDocument clears it in those cases.
        if (result && !IsTemplateMode && instance.hostSpread is null)
        {
            SelectionUtilities.FindDesignerWindow(Spread).IsDirtied = false;
        }

        return result;
    }

    private bool SaveAs()
    {
        bool result = true;
        // In template mode the dialog suggests only the template file's name; otherwise it
        // suggests the full current path.
        string tempPath = currentPath;
        if (IsTemplateMode)
        {
            tempPath = templatePath;
            if(tempPath != null)
            {
                tempPath = Path.GetFileName(tempPath);
            }
        }
        var dialog = new SaveFileDialog();
        dialog.FileName = tempPath;
        dialog.Filter = SaveFilter;

        // Picks the filter whose pattern matches the end of the suggested name. With patterns
        // "*.xlsx" and "*.csv", a name ending in ".csv" matches the second, giving FilterIndex 2,
        // because the dialog counts from 1. The match is case-sensitive, and with no match the
        // dialog keeps its default filter.
        if (!string.IsNullOrEmpty(tempPath))
        {
            var _filters = ParseFilterPatterns(SaveFilter);
            bool _isFound = false;
            for (int i = 0; i < _filters.Count; i++)
            {
                var filter = _filters[i];
                if (!string.IsNullOrEmpty(filter))
                {
                    string[] _extensions = filter.Split(';');
                    foreach (var extension in _extensions)
                    {
                        // Substring(1) drops the leading "*", so "*.xlsx" is tested as ".xlsx".
                        string tempExtension = extension.Substring(1);
                        if (tempPath.EndsWith(tempExtension))
                        {
                            dialog.FilterIndex = i + 1;
                            _isFound = true;
                            break;
                        }
                    }

                    if (_isFound)
                    {
                        break;
                    }
                }
            }
        }


        if (dialog.ShowDialog(MainWindow) == true)
        {
            // A typed name gets .xlsx when its extension is not one of the saved formats, and the
            // format then follows from that extension.
            var _path = EnsureExtension(dialog.FileName);
            var fileExtension = GetExtension(_path);
            result = SaveSpread(_path, fileExtension);

            // A failed save leaves the document's file, and the recent list, as they were.
            if (result && !IsTemplateMode)
            {
                currentExtension = fileExtension;
                currentPath = _path;
            }

            // The saved file is added to the recent list in both modes.
            if (result)
            {
                RecentLists.AddFile(_path);
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Writes the designer's spread to path. Any exception, whether from creating the file or from
    /// saving, shows the save-failed message and returns false.
    /// </summary>
    private bool SaveSpread(string path, string a)
    {
        var result = false;
        try
        {
            if (string.IsNullOrEmpty(a))
            {
                // With no stored extension, the format follows the path's extension in any case
                // (.xlsx for any other), so the file emptied below is always written.
                a = GetExtension(path);
            }

            // File.Create replaces the contents of any existing file at this path before the
            // workbook is written.
            using (var stream = File.Create(path))
            {
                result = SaveSpread(Spread, stream, a);
            }
            if (!IsTemplateMode)
            {
                UpdateTitle(path);
            }
        }
        catch(Exception)
        {
            result = false;
            MessageBox.Show(string.Format(ResourceHelper.GetString("File_SaveFailed", false), path), ResourceHelper.GetString("Message_Title", false), MessageBoxButton.OK, MessageBoxImage.Warning);             
        }
        return result;
    }

    /// <summary>
    /// Reads the window's dirty flag before writing and restores it afterwards, so writing leaves
    /// it as it was; callers clear it themselves when needed. An extension outside the three
    /// formats writes nothing and returns false.
    /// </summary>
    private static bool SaveSpread(BelnoRex spread, Stream stream, string extension)
    {
        bool result = false;
        bool isDirtied = false;
        var mainWindow = Window.GetWindow(spread) as MainWindow;
        if (mainWindow != null)
        {
            isDirtied = mainWindow.IsDirtied;
        }
        switch (extension)
        {
            case ".xlsx":
                {
                    var context = new ExportContext();
                    context.Options = ExportOptions.KeepLastSelection;
                    result = spread.Workbook.SaveAs(stream, FileFormat.OpenXml, encoding:null, context);
                    break;
                }
            case ".xlsm":
                {
                    var context = new ExportContext();
                    context.Options = ExportOptions.KeepLastSelection;
                    result = spread.Workbook.SaveAs(stream, FileFormat.OpenXmlMacroEnabled, encoding: null, context);
                    break;
                }
            case ".csv":
                {
                    // CSV is written with the library's default options and no export context.
                    result = spread.Workbook.SaveAs(stream, FileFormat.Csv);
                    break;
                }
        }
        // Disposed here even though the caller owns the stream; the Dispose at the end of the
        // caller's using block then has no further effect.
        stream.Dispose();
        if (mainWindow != null)
        {
            mainWindow.IsDirtied = isDirtied;
        }
        return result;
    }

    /// <summary>
    /// Dialog filters alternate label and pattern, and the odd-indexed parts are the patterns:
    /// "Book|*.xlsx|Text|*.csv;*.txt" gives "*.xlsx" and "*.csv;*.txt". An odd number of parts
    /// gives an empty list.
    /// </summary>
    private IList<string> ParseFilterPatterns(string filter)
    {
        List<string> _list = new List<string>();
        if (!string.IsNullOrEmpty(filter))
        {
            string[] _strs = filter.Split('|');
            if (_strs.Length % 2 == 0)
            {
                for (int i = 1; i < _strs.Length; i += 2)
                {
                    _list.Add(_strs[i]);
                }
            }
        }
        return _list;
    }

    /// <summary>
    /// 开启文件
    /// </summary>
    private void OpenWithDialog(string initialDirectory)
    {
        // Loads directly with OpenExcel, without LoadSpread's BeginLoad/EndLoad bracket or
        // OpenFile's existence and type checks, and leaves the template paths unchanged. A
        // cancelled dialog changes nothing.
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Filter = OpenFilter;
        dialog.InitialDirectory = initialDirectory;
        if (dialog.ShowDialog(MainWindow) == true)
        {
            var pathTemp = dialog.FileName;
            var spread = Spread;
            bool loaded;
            try
            {
                loaded = spread.OpenExcel(pathTemp, ImportOptions.UseInfinityFormula);
            }
            catch (Exception ex)
            {
                OpenFailed(pathTemp, ex.Message);
                return;
            }
            if (!loaded)
            {
                OpenFailed(pathTemp);
                return;
            }
            currentPath = pathTemp;
            currentExtension = GetExtension(pathTemp);
            UpdateTitle(pathTemp);
            // A workbook just opened has no changes.
            SelectionUtilities.FindDesignerWindow(Spread).IsDirtied = false;

            // The file is added to the recent list only if no recent entry has exactly this path.
            var items = AppServices.Services.SpreadContext.GetValue<PinnedFilesBinding>().Source.RecentFiles;
            bool isExist = false;
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (item.FilePath == pathTemp)
                {
                    isExist = true;
                    break;
                }
            }
            if (!isExist)
            {
                RecentLists.AddFile(pathTemp);
            }
            var mainWindow = MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.ribbonView.homeTabItem.RefreshStyles();
                mainWindow.RefreshRibbon();
            }
        }
    }


    /// <summary>
    /// Looked up from the service context on each access, so it follows whatever spread or window
    /// the context currently holds.
    /// </summary>
    BelnoRex Spread
    {
        get
        {
            return AppServices.Services.SpreadContext.GetValue<SpreadService>().Spread;
        }
    }

    SpreadService MainSpread
    {
        get
        {
            return AppServices.Services.SpreadContext.GetValue<SpreadService>();
        }
    }

    Fluent.RibbonWindow MainWindow
    {
        get
        {
            return AppServices.Services.SpreadContext.GetValue<ApplicationInstance>().MainWindow;
        }
    }
}

/// <summary>
/// P/Invoke wrapper that GetAssociatedIcon uses to ask the shell for a file's icon.
/// </summary>
class ShellInterop
{
    [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
    public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref ShellFileInfo psfi, uint cbFileInfo, uint uFlags);

    public const uint ShgfiIcon = 0x00000100;     // get icon 
    public const uint NoFileAttributes = 0x00000000;
    public const uint ShgfiSmallIcon = 0x00000001;    // get small icon  
}
