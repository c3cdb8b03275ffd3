// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Globalization;
using GrapeCity.CalcEngine;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// A group of workbooks that share one culture, one calculation engine and one undo history.
    /// </summary>
    public partial class WorkbookSet
    {
        private readonly Factory _factory;
        private readonly CultureInfo _culture;
        private Workbooks _workbooks;
        private CalculationEngine _calculationEngine;
        private int _updateCount;

        public WorkbookSet(Factory factory, CultureInfo culture)
        {
            _factory = factory ?? Factory.Default;
            _culture = culture ?? CultureInfo.CurrentCulture;
        }

        public Factory Factory
        {
            get { return _factory; }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
        }

        public Workbooks Workbooks
        {
            get { return _workbooks ?? (_workbooks = new Workbooks(this)); }
        }

        public CalculationEngine CalculationEngine
        {
            get
            {
                if (_calculationEngine == null)
                {
                    _calculationEngine = new CalculationEngine(this);
                    if (!DefaultCompatibleCalcFeatures)
                    {
                        _calculationEngine.CalcFeatures |= CalcFeatures.DynamicArray;
                    }
                }
                return _calculationEngine;
            }
        }

        private ColorManager _colorManager;

        public ColorManager ColorManager
        {
            get { return _colorManager ?? (_colorManager = new ColorManager()); }
        }

        #region Clipboard
        internal Worksheet ClipboardSheet { get; private set; }

        internal Reference ClipboardReference { get; private set; }

        internal bool ClipboardIsCut { get; private set; }

        /// <summary>The text the copy put on the system clipboard; null when it put none there.</summary>
        internal string ClipboardText { get; set; }

        internal void SetClipboard(Worksheet sheet, Reference reference, bool cut)
        {
            ClearClipboard();
            ClipboardSheet = sheet;
            ClipboardReference = reference;
            ClipboardIsCut = cut;
            _copyingWorkbook = sheet.Workbook;
            if (sheet.Workbook != null)
            {
                sheet.Workbook.CopyingRanges = new[] { new WorksheetReference(sheet, reference) };
                sheet.Workbook.CopyingUIChanged(sheet, cut ? CutCopyMode.Cut : CutCopyMode.Copy);
            }
        }

        /// <summary>Forgets the copied block; its workbook is told after the set no longer holds it.</summary>
        internal void ClearClipboard()
        {
            Worksheet sheet = ClipboardSheet;
            ClipboardSheet = null;
            ClipboardIsCut = false;
            ClipboardText = null;
            _copyingWorkbook = null;
            if (sheet?.Workbook != null)
            {
                sheet.Workbook.CopyingRanges = null;
                sheet.Workbook.CopyingUIChanged(sheet, CutCopyMode.None);
            }
        }
        #endregion

        private Workbook _copyingWorkbook;

        /// <summary>
        /// The workbook whose worksheet is being copied to the clipboard, if any; set to null, the
        /// copied block is forgotten, so nothing is pasted from it any more.
        /// </summary>
        public Workbook CopyingWorkbook
        {
            get { return _copyingWorkbook; }
            set
            {
                _copyingWorkbook = value;
                if (value == null && ClipboardSheet != null)
                {
                    ClearClipboard();
                }
            }
        }

        public bool IsUpdating
        {
            get { return _updateCount > 0; }
        }

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0)
            {
                _updateCount--;
                if (_updateCount == 0)
                {
                    UIManager?.WakeUp();
                    UIManager?.FlushDataChanges();
                }
            }
        }

        /// <summary>When false, new calculation engines start with the modern features (dynamic arrays) on.</summary>
        protected virtual bool DefaultCompatibleCalcFeatures
        {
            get { return true; }
        }

        protected virtual void OnWorkbookRemoved(Workbook removedWorkbook, bool disposeAssociators)
        {
        }

        protected virtual bool IsSupported(SupportedFeatures feature)
        {
            return false;
        }

        internal void RaiseWorkbookRemoved(Workbook workbook)
        {
            if (CopyingWorkbook == workbook)
            {
                CopyingWorkbook = null;
            }
            OnWorkbookRemoved(workbook, true);
        }
    }
}
