using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The input method settings of a cell type dialog page: enabled or not, the preferred state,
    /// the input scope and the conversion and sentence mode flags. The page that hosts it reads
    /// and sets the named parts directly. The sentence modes start with None, the only one that is
    /// no flag.
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class ImeManagerDialog : UserControl
    {
        public ImeManagerDialog()
        {
            this.InitializeComponent();
            this.inputScopeCombo.ItemsSource = Enum.GetValues(typeof(InputScopeNameValue));
            foreach (string name in Enum.GetNames(typeof(ImeConversionModeValues)))
            {
                this._cos.Items.Add(new FlagEnumItem(name));
            }
            foreach (string name in Enum.GetNames(typeof(ImeSentenceModeValues)))
            {
                this._cou.Items.Add(new FlagEnumItem(name));
            }
        }
    }
}
