namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Tracks a control's template application: visual states may change only once a template has
    /// been applied in full, not while one is being applied.
    /// </summary>
    internal class TemplateHelper
    {
        private bool _isApplying;
        private bool _isApplied;

        public bool CanChangeVisualState
        {
            get { return _isApplied && !_isApplying; }
        }

        public void BeginTemplateApply()
        {
            _isApplying = true;
        }

        public void EndTemplateApply()
        {
            _isApplying = false;
            _isApplied = true;
        }
    }
}
