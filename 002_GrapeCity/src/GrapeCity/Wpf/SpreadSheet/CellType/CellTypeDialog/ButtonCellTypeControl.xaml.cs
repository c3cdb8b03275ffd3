using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// ButtonCellTypeControl.xaml 的交互逻辑
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class ButtonCellTypeControl : UserControl, ICellTypeValidateSupportControl
  {
    private ButtonCellType _buttonCellType;

    public ButtonCellTypeControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Localization runs before the cell type's content is copied into the text box.
    /// </summary>
    public ButtonCellTypeControl(ButtonCellType type)
        : this()
    {
      LocalizeButtonCellType();

      _buttonCellType = type;
      ButtonCellTypeToControls();
    }

    #region ICellTypeValidateSupportControl Members

    public object Value
    {
      get 
      {
        return _buttonCellType;
      }
    }

    /// <summary>
    /// Empty text leaves the existing Content as it was, so this never fails.
    /// </summary>
    public bool ValidateValue()
    {
      string text = this.textBox.Text;
      if (!string.IsNullOrEmpty(text))
      {
        _buttonCellType.Content = this.textBox.Text;
      }

      return true;
    }

    #endregion

    /// <summary>
    /// A null Content leaves the text box empty.
    /// </summary>
    private void ButtonCellTypeToControls()
    {
      if (_buttonCellType.Content != null)
      {
        textBox.Text = _buttonCellType.Content.ToString();
      }
    }

    private void LocalizeButtonCellType()
    {
      groupBox.Header = SR.GetString("CellTypeDialog_Button_Content");
    }
  }
}
