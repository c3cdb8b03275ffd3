using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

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
            this.inputMethodGroup.Header = SR.GetString("CellTypeDialog_Ime_InputMethod");
            this.InputMethodEnableButton.Content = SR.GetString("CellTypeDialog_Ime_Enabled");
            this.InputMehtodDisableButton.Content = SR.GetString("CellTypeDialog_Ime_Disabled");
            this.stateGroup.Header = SR.GetString("CellTypeDialog_Ime_State");
            this.ImeStateDoNotCareButton.Content = SR.GetString("CellTypeDialog_Ime_DoNotCare");
            this.ImeStateOnButton.Content = SR.GetString("CellTypeDialog_Ime_On");
            this.ImeStateOffButton.Content = SR.GetString("CellTypeDialog_Ime_Off");
            this.inputScopeGroup.Header = SR.GetString("CellTypeDialog_Ime_InputScope");
            this.conversionModeGroup.Header = SR.GetString("CellTypeDialog_Ime_ConversionMode");
            this.sentenceModeGroup.Header = SR.GetString("CellTypeDialog_Ime_SentenceMode");
            this.inputScopeCombo.ItemsSource = Enum.GetValues(typeof(InputScopeNameValue));
            foreach (string name in Enum.GetNames(typeof(ImeConversionModeValues)))
            {
                this.conversionModeList.Items.Add(new FlagEnumItem(name));
            }
            foreach (string name in Enum.GetNames(typeof(ImeSentenceModeValues)))
            {
                this.sentenceModeList.Items.Add(new FlagEnumItem(name));
            }
        }
    }
}
