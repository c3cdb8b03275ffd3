/*
 * List box control built on GcListBox with its own default style key; its constructor calls
 * SpreadLicenseHelper.CheckLicense, and RegisterEditElement records it in EditElementRegistry
 * under ComboBoxEditElement's type rather than its own.
 */
using GrapeCity.Common;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    internal class ListBoxEditElement : GcListBox
    {
        public ListBoxEditElement()
            : base(null)
        {
            DefaultStyleKey = typeof(ListBoxEditElement);
            SpreadLicenseHelper.CheckLicense(this, GetType());
        }

        internal sealed override void RegisterEditElement()
        {
            EditElementRegistry.Register(this, typeof(ComboBoxEditElement));
        }
    }
}
