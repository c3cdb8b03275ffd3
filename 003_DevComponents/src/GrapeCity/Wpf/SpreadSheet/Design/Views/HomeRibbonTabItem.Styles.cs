namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    partial class HomeRibbonTabItem
    {
        /// <summary>
        /// Called after a workbook is loaded: the named-style gallery reloads the new workbook's
        /// styles the next time it opens.
        /// </summary>
        internal void RefreshStyles()
        {
            ResetNamedStyleRefresh();
        }
    }
}
