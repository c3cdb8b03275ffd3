using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System.Windows.Input;


namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// CellTypeControl.xaml 的交互逻辑
    /// </summary>
    public partial class CellTypeControl : UserControl, ICellTypeDesignerDialogControl, ICellTypeValidateSupportControl
  {
    private BelnoRex _spread;
    private GrapeCity.Spreadsheet.IRange _selectedRange;
    private GrapeCity.Spreadsheet.ICellType _curCellType;

    /// <summary>
    /// Opens the collection dialog over the page's window on a collection the page edits: the
    /// collection's owner, the collection, the item types it offers to add and the property's
    /// name. The collection dialog is built by the designer, which sets this.
    /// </summary>
    internal static Action<Window, object, System.Collections.IList, Type[], string> ShowCollectionDialog;

    private bool _isButton;
    /// <summary>
    /// Cell type preselected when the dialog is opened for a button; used in place of the
    /// selection's own type.
    /// </summary>
    private CellType? _celltypeForButton;

    /// <summary>
    /// Mapping the ComboBox and CellType control
    /// </summary>
    private enum CellType
    {
      /// <summary>
      /// Starts at 1 so that null, not zero, means "no cell type"; the combo box lists the values
      /// in this order.
      /// </summary>
      Button = 1,
      CheckBox = 2,
      Image = 3,
      Text = 4,
      DateTime = 5,
      ComboBox = 6,
      Mask = 7,
      Number = 8
    }

    /// <summary>
    /// Cell type selected in the combo box
    /// </summary>
    private CellType? _cellType
    {
      get
      {
        CellType? celltype = (CellType?)cellTypeCombo.SelectedItem;
        return celltype;
      }
    }

    /// <summary>
    /// Throws if isButton is true and cellTypeForButtonCase is null, because Type2CellType calls
    /// Equals on it.
    /// </summary>
    public CellTypeControl(BelnoRex spread, bool isButton = false, Type cellTypeForButtonCase = null)
    {
      InitializeComponent();

      _spread = spread;
      _selectedRange = spread.Workbook.ActiveSheet.Selection;

      _isButton = isButton;
      if (_isButton)
      {
        _celltypeForButton = Type2CellType(cellTypeForButtonCase);
      }

      // Subscribed before the items are added, so selecting the initial item in COMBOBOXItemInit
      // already builds the editor panel.
      this.cellTypeCombo.SelectionChanged += new SelectionChangedEventHandler(celltypeChangedHandller);

      COMBOBOXItemInit();
      this.typeLabel.Text = SR.GetString("CellTypeDialog_Label");
    }

    /// <summary>
    /// Add the enum to the ComboBox items
    /// </summary>
    private void COMBOBOXItemInit()
    {
      CellType? curType = _isButton ? _celltypeForButton : GetCellType();
      foreach (object ct in Enum.GetValues(typeof(CellType)))
      {
          this.cellTypeCombo.Items.Add(ct);
      }

      this.cellTypeCombo.SelectedItem = curType;

      // A null selection raises no SelectionChanged, so the panel is cleared and sized by hand.
      if (!curType.HasValue)
      {
        CelltypeChanged();
      }
    }

    /// <summary>
    /// Get the editor celltype of current selected range
    /// </summary>
    /// <returns>current cell type</returns>
    private CellType? GetCellType()
    {
      // Order matters only if a cell type derives from another listed type: the first match wins.
      if (_selectedRange.CellType != null)
      {
        ICellType cellType = _selectedRange.CellType;
        if (cellType is ButtonCellType)
        {
          return CellType.Button;
        }
        else if (cellType is CheckBoxCellType)
        {
          return CellType.CheckBox;
        }
        else if (cellType is TextCellType)
        {
          return CellType.Text;
        }
        else if (cellType is DateTimeCellType)
        {
          return CellType.DateTime;
        }
        else if (cellType is ComboBoxCellType)
        {
          return CellType.ComboBox;
        }
        else if (cellType is MaskCellType)
        {
          return CellType.Mask;
        }
        else if (cellType is NumberCellType)
        {
          return CellType.Number;
        }
        else if (cellType is ImageCellType)
        {
          return CellType.Image;
        }
      }

      return null;
    }

    private ICellType CelltypeFactory(CellType type)
    {
      switch (type)
      {
        case CellType.Button:
          return new ButtonCellType();
        case CellType.CheckBox:
          return new CheckBoxCellType();
        case CellType.Text:
          return new TextCellType();
        case CellType.DateTime:
          return new DateTimeCellType();
        case CellType.ComboBox:
          return new ComboBoxCellType();
        case CellType.Mask:
          return new MaskCellType();
        case CellType.Number:
          return new NumberCellType();
        case CellType.Image:
          return new ImageCellType();
        default:
          return null;
      }
    }

    /// <summary>
    /// Types not listed here give null, which leaves no item selected.
    /// </summary>
    private CellType? Type2CellType(Type type)
    {
      if (type.Equals(typeof(ButtonCellType)))
      {
        return CellType.Button;
      }
      else if (type.Equals(typeof(CheckBoxCellType)))
      {
        return CellType.CheckBox;
      }
      else if (type.Equals(typeof(TextCellType)))
      {
        return CellType.Text;
      }
      else if (type.Equals(typeof(DateTimeCellType)))
      {
        return CellType.DateTime;
      }
      else if (type.Equals(typeof(ComboBoxCellType)))
      {
        return CellType.ComboBox;
      }
      else if (type.Equals(typeof(MaskCellType)))
      {
        return CellType.Mask;
      }
      else if (type.Equals(typeof(NumberCellType)))
      {
        return CellType.Number;
      }
      else if (type.Equals(typeof(ImageCellType)))
      {
        return CellType.Image;
      }

      return null;
    }

    /// <summary>
    /// When celltype changed, update the ui
    /// </summary>
    private void celltypeChangedHandller(object sender, SelectionChangedEventArgs e)
    {
      this.CelltypeChanged();
    }

    /// <summary>
    /// Update the control when the selected celltype is changed
    /// </summary>
    private void CelltypeChanged()
    {
      // Placeholder note text; the short one goes with the low layout and the long one with the
      // high layout.
      string lowNoteText = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzABCD";
      string highNoteText = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTU";

      // Dialog heights in device-independent pixels: 394 for button, check box and no type, 504
      // for every other type.
      double lowHeight = 394;
      double highHeight = 504;

      CellType? cellTypeNow = this._isButton ? this._celltypeForButton : this.GetCellType();
      CellType? cellTypeToChange = this._cellType;

      // A different type from the one already in use always starts from a fresh default instance.
      if (cellTypeNow != cellTypeToChange)
      {
        if (cellTypeToChange != null)
        {
          _curCellType = CelltypeFactory(cellTypeToChange.Value);
        }
        else
        {
          _curCellType = null;
        }
      }
      else
      {
        if (_isButton)
        {
          // The selection is cloned only if it already has the same type as the button case;
          // otherwise a new default is built.
          if (cellTypeToChange == null)
          {
            _curCellType = null;
          }
          else if (_celltypeForButton.Equals(GetCellType()))
          {
            // A clone is edited so that Cancel leaves the selection's cell type untouched until
            // ValidateValue assigns it.
            _curCellType = ((GrapeCity.CalcEngine.ICloneable<ICellType>)_selectedRange.CellType).Clone();
          }
          else
          {
            _curCellType = CelltypeFactory(cellTypeToChange.Value);
          }
        }
        else
        {
          // With no cell type on the selection and nothing chosen, _curCellType keeps its earlier
          // value.
          if (_selectedRange.CellType != null)
          {
            _curCellType = ((GrapeCity.CalcEngine.ICloneable<ICellType>)_selectedRange.CellType).Clone();
          }
        }
      }

      if (cellTypeToChange != null)
      {
        switch (cellTypeToChange.Value)
        {
          case CellType.Button:
            ButtonCellTypeControl buttonUC = new ButtonCellTypeControl(_curCellType as ButtonCellType);
            this.cellTypeGrid.Children.Clear();
            this.cellTypeGrid.Children.Add(buttonUC);
            this.descriptionText.Text = lowNoteText;
            this.Height = lowHeight;
            break;
          case CellType.CheckBox:
            CheckBoxCellTypeControl checkBoxUC = new CheckBoxCellTypeControl(_curCellType as CheckBoxCellType);
            this.cellTypeGrid.Children.Clear();
            this.cellTypeGrid.Children.Add(checkBoxUC);
            this.descriptionText.Text = lowNoteText;
            this.Height = lowHeight;
            break;
          case CellType.ComboBox:
            ComboBoxCellTypeControl comboBoxUC = new ComboBoxCellTypeControl(_curCellType as ComboBoxCellType);
            this.cellTypeGrid.Children.Clear();
            this.cellTypeGrid.Children.Add(comboBoxUC);
            this.descriptionText.Text = highNoteText;
            this.Height = highHeight;
            break;
          case CellType.DateTime:
            DateTimeCellTypeControl dateTimeUC = new DateTimeCellTypeControl(_curCellType as DateTimeCellType);
            this.cellTypeGrid.Children.Clear();
            this.cellTypeGrid.Children.Add(dateTimeUC);
            this.descriptionText.Text = highNoteText;
            this.Height = highHeight;
            break;
          case CellType.Mask:
            MaskCellTypeControl maskUC = new MaskCellTypeControl(_curCellType as MaskCellType);
            this.cellTypeGrid.Children.Clear();
            this.cellTypeGrid.Children.Add(maskUC);
            this.descriptionText.Text = highNoteText;
            this.Height = highHeight;
            break;
          case CellType.Number:
            NumberCellTypeControl numberUC = new NumberCellTypeControl(_curCellType as NumberCellType);
            this.cellTypeGrid.Children.Clear();
            this.cellTypeGrid.Children.Add(numberUC);
            this.descriptionText.Text = highNoteText;
            this.Height = highHeight;
            break;
          case CellType.Text:
            TextCellTypeControl textUC = new TextCellTypeControl(_curCellType as TextCellType);
            this.cellTypeGrid.Children.Clear();
            this.cellTypeGrid.Children.Add(textUC);
            this.descriptionText.Text = highNoteText;
            this.Height = highHeight;
            break;
          case CellType.Image:
            ImageCellTypeControl imageUC = new ImageCellTypeControl(_curCellType as ImageCellType);
            this.cellTypeGrid.Children.Clear();
            this.cellTypeGrid.Children.Add(imageUC);
            this.descriptionText.Text = highNoteText;
            this.Height = highHeight;
            break;
          default:
            break;
        }
      }
      else
      {
        this.cellTypeGrid.Children.Clear();
        this.descriptionText.Text = lowNoteText;
        this.Height = lowHeight;
      }

      // Height has changed, so layout is measured again.
      this.InvalidateMeasure();//ForceRefresh the control to update the origal size.
    }

    #region ICellTypeDesignerDialogControl Members

    /// <summary>
    /// Always null: this control applies the cell type itself in ValidateValue, not through
    /// Command.
    /// </summary>
    public object Value
    {
      get
      {
        return null;
      }
    }

      public ICommand Command { get; set; }

      /// <summary>
      /// Every sub-control must pass before anything is written; only then is the edited cell type
      /// put on the selection, which may be null to clear it. A sheet that refuses it (a protected
      /// one) shows its reason and nothing is written; otherwise the control tells its host that
      /// the workbook changed.
      /// </summary>
      public bool ValidateValue()
      {
          //validate all sub-controls
          foreach (var item in this.cellTypeGrid.Children)
          {
              var subControl = item as ICellTypeValidateSupportControl;
              if ((subControl != null) && !subControl.ValidateValue())
              {
                  return false;
              }
          }

          try
          {
              _selectedRange.CellType = _curCellType;
          }
          catch (InvalidOperationException e)
          {
              BuiltInCommands.ShowRefusal(e.Message);
              return false;
          }
          _spread.OnWorkbookChanged();
          return true;
      }
    #endregion
  }
}
