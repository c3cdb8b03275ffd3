using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    partial class PrintBackstageTabItem
    {
        /// <summary>
        /// The dictionary named PageResources in the XAML, the first one merged into the control's
        /// resources; a name inside a resource dictionary gets no field of its own.
        /// </summary>
        private ResourceDictionary PageResources
        {
            get { return Resources.MergedDictionaries[0]; }
        }
    }
}
