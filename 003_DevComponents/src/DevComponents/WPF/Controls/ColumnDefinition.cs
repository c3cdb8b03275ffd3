using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
   /// <summary>
   /// Defines column properties, such as header, data, and default cell style.
   /// </summary>
   public class ColumnDefinition : FrameworkContentElement
   {
      #region Events
      /// <summary>
      /// Occurs when the value of any property exposed on the Column Definition changes.
      /// </summary>
      public event DependencyPropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// Forwards property change to subscribers.
      /// </summary>
      /// <param name="e"></param>
      protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
      {
         base.OnPropertyChanged(e);
         // The handler is copied to a local so that an unsubscribe on another thread between the
         // null check and the call cannot leave a null delegate to invoke.
         var pc = this.PropertyChanged;
         if (null != pc)
            pc(this, e);
      }
      #endregion

      #region Public properties

      /// <summary>
      /// An ID for this column, which can be used to refer to it programmatically.
      /// </summary>
      public string Id { get; set; }

      /// <summary>
      /// Gets or sets whether this column should automatically size itself to fit its content.
      /// </summary>
      public bool AutoSizeToFitContent { get; set; }

      /// <summary>
      /// Gets the column collection that contains this instance.
      /// </summary>
      public ColumnDefinitionCollection ParentCollection { get; internal set; }

      /// <summary>
      /// Gets the 0-based index of this column definition within its own column collection.
      /// </summary>
      public int IndexInParent
      {
         get
         {
            // This also needs a parent collection. A column the collection does not hold yields -1
            // from IndexOf.
            return this.ParentCollection.IndexOf(this);
         }
      }

      /// <summary>
      /// Gets or sets an additional padding for a column that is set to AutoSizeToFitContent, that
      /// takes into account the header, cell padding, or other non-measured factors about the
      /// cell content that might have an effect on how wide it should be.
      /// </summary>
      public double AutoSizePadding { get; set; }

      /// <summary>
      /// Gets or sets the binding which is used to bind the grid's
      /// ItemsSource to this column.
      /// </summary>
      public Binding Binding { get; set; }

      /// <summary>
      /// A collection that stores items selected within the current cell selection range in a given column.
      /// </summary>
      public ObservableCollection<object> SelectedCellRowItems
      {
         get
         {
            // The collection is created on first access, and the handler is attached once for its
            // whole life.
            if (null == _SelectedCellRowItems)
            {
               _SelectedCellRowItems = new ObservableCollection<object>();
               _SelectedCellRowItems.CollectionChanged += CellRowItemsCollection_Changed;
            }

            return _SelectedCellRowItems;
         }
      }

      /// <summary>
      /// Gets a command that supports pinning a column to the left or right.
      /// </summary>
      public System.Windows.Input.ICommand PinCommand
      {
         get
         {
            // The command parameter is read by name. Its ToString must give a ColumnPin member
            // name, such as the name of the enum value itself. Enum.Parse throws on any other
            // name.
            if (null == _PinCommand)
               _PinCommand = new RelayCommand(DoTogglePinning, CanDoTogglePinning, null);
            return _PinCommand;
         }
      }

      /// <summary>
      /// Gets or sets the actual width of the column.
      /// </summary>
      internal double ActualWidth
      {
         get { return _ActualWidth; }
         set
         {
            // Unchanged widths, compared as exact doubles, raise nothing. A column not yet added
            // to a collection just stores the value.
            if (value != _ActualWidth)
            {
               _ActualWidth = value;
               if (null != ParentCollection)
                  ParentCollection.RaiseColumnStateChanged(this);
            }
         }
      }

      /// <summary>
      /// Gets or sets an internal flag whose changes are reported to the parent collection.
      /// </summary>
      internal bool IsPinnedInternal
      {
         get { return _IsPinnedInternal; }
         set
         {
            // This assumes the column already belongs to a collection, because ParentCollection is
            // used without a null check.
            if (value != _IsPinnedInternal)
            {
               _IsPinnedInternal = value;
               ParentCollection.RaiseColumnLayoutChanged(this);
            }
         }
      }

      /// <summary>
      /// Gets whether the column width has been fixed by arranging it.
      /// </summary>
      internal bool IsSizeFixed { get; set; }

      /// <summary>
      /// Gets whether the column width is auto and its content still needs to be measured,
      /// either because it auto sizes to fit its content or because an auto-size adjustment
      /// has not been completed yet.
      /// </summary>
      internal bool NeedsContentMeasure
      {
         get
         {
            // "false != flag" is true for both null and true. A column with Auto width therefore
            // still needs measuring until its one-time fit has finished.
            return (Width.IsAuto && (AutoSizeToFitContent || false != _AutoWidthInProgressOrPending));
         }
      }
      #endregion

      #region Dependency and attached properties

      /// <summary>
      /// Gets or sets whether it is allowed to resize the column by dragging the
      /// grid line that borders the column header, and by using a pointer input
      /// device.
      /// </summary>
      public bool AllowColumnResize
      {
         get { return (bool)GetValue(AllowColumnResizeProperty); }
         set { SetValue(AllowColumnResizeProperty, value); }
      }
      /// <summary>
      /// DependencyProperty for <see cref="AllowColumnResize" /> property.
      /// </summary>
      public static readonly DependencyProperty AllowColumnResizeProperty =
         DependencyProperty.Register("AllowColumnResize", typeof(bool), typeof(ColumnDefinition),
         new UIPropertyMetadata(true));

      /// <summary>
      /// Gets or sets a brush that describes the background of a cell. This is a dependency
      /// property.
      /// </summary>
      /// <value>
      /// The brush that specifies the background of a cell.
      /// </value>
      public Brush Background
      {
         get { return (Brush)GetValue(BackgroundProperty); }
         // SetCurrentValue changes the value without replacing a binding, style setter or other
         // expression already on the property. Setters that use SetValue instead override such
         // sources.
         set { SetCurrentValue(BackgroundProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="Background" /> property. This is a dependency property.
      /// </summary>
      public static readonly DependencyProperty BackgroundProperty = System.Windows.Controls.Control.BackgroundProperty.AddOwner(typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets what actions need to occur to trigger an editor for a cell
      /// to begin editing.
      /// </summary>
      public BeginEditTriggerMode BeginEditTriggerMode
      {
         get { return (BeginEditTriggerMode)GetValue(BeginEditTriggerModeProperty); }
         set { SetValue(BeginEditTriggerModeProperty, value); }
      }
      /// <summary>
      /// DependencyProperty for the <see cref="BeginEditTriggerMode" /> property.
      /// </summary>
      public static readonly DependencyProperty BeginEditTriggerModeProperty = DependencyProperty.Register("BeginEditTriggerMode", typeof(BeginEditTriggerMode), typeof(ColumnDefinition),
         new PropertyMetadata(DevComponents.WPF.Controls.BeginEditTriggerMode.DoubleClickOrKeyDown));

      /// <summary>
      /// Gets or sets the path to the logical property in the ItemsSource that a specific
      /// column should bind to when creating a binding. This is used instead of the
      /// Binding property in cases where the data is bound truly as objects where logical
      /// structure information is available, such as in a DataTable. If the Binding property
      /// is specified, this property is ignored entirely.
      /// </summary>
      public string BindingMemberPath
      {
         get { return (string)GetValue(BindingMemberPathProperty); }
         set { SetValue(BindingMemberPathProperty, value); }
      }

      /// <summary>
      /// DependencyProperty for <see cref="BindingMemberPath" /> property.
      /// </summary>
      public static readonly DependencyProperty BindingMemberPathProperty = DependencyProperty.Register("BindingMemberPath", typeof(string), typeof(ColumnDefinition),
         new PropertyMetadata(null, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
         {
            // Binding is a plain CLR property, so clearing it raises no change notification and
            // does not call back into this handler. The member path and an explicit Binding never
            // coexist after this point.
            var colDef = (ColumnDefinition)d;
            // Clear out the actual Binding if we end up setting this, since it would take
            // priority once it has a non-null value.
            if (null != colDef.Binding)
               colDef.Binding = null;
         }));

      /// <summary>
      /// Gets or sets the template that is used to display the content of the column cells.
      /// This is a dependency property.
      /// </summary>
      public DataTemplate CellContentTemplate
      {
         get { return (DataTemplate)GetValue(CellContentTemplateProperty); }
         set { SetValue(CellContentTemplateProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="CellContentTemplate" /> property. This is a
      /// dependency property.
      /// </summary>
      public static readonly DependencyProperty CellContentTemplateProperty = DependencyProperty.Register("CellContentTemplate", typeof(DataTemplate), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets the Style that is used by the cell editor.
      /// </summary>
      public Style CellEditorStyle
      {
         get { return (Style)GetValue(CellEditorStyleProperty); }
         set { SetCurrentValue(CellEditorStyleProperty, value); }
      }
      /// <summary>
      /// DependencyProperty for <see cref="CellEditorStyle" /> property.
      /// </summary>
      public static readonly DependencyProperty CellEditorStyleProperty = DependencyProperty.Register("CellEditorStyle", typeof(Style), typeof(ColumnDefinition),
         new UIPropertyMetadata(null));

      /// <summary>
      /// Gets or sets the template that is used for any cells that enter edit mode.
      /// This is a dependency property.
      /// </summary>
      public ControlTemplate CellEditTemplate
      {
         get { return (ControlTemplate)GetValue(CellEditTemplateProperty); }
         set { SetValue(CellEditTemplateProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="CellEditTemplate" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty CellEditTemplateProperty = DependencyProperty.Register("CellEditTemplate", typeof(ControlTemplate), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets a brush that describes the foreground of a cell. This is a dependency
      /// property.
      /// </summary>
      /// <value>
      /// The brush that specifies the foreground of a cell.
      /// </value>
      public Brush CellForeground
      {
         get { return (Brush)GetValue(CellForegroundProperty); }
         set { SetCurrentValue(CellForegroundProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="CellForeground" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty CellForegroundProperty = DependencyProperty.Register("CellForeground", typeof(Brush), typeof(ColumnDefinition),
         new UIPropertyMetadata(Brushes.Black));

      /// <summary>
      /// Gets or sets the horizontal alignment of the content in the cells. This is a
      /// dependency property.
      /// </summary>
      public HorizontalAlignment CellHorizontalContentAlignment
      {
         get { return (HorizontalAlignment)GetValue(CellHorizontalContentAlignmentProperty); }
         set { SetValue(CellHorizontalContentAlignmentProperty, value); }
      }
      /// <summary>
      /// Identifies the DevComponents.WPF.Controls.ColumnDefinition.CellHorizontalContentAlignment
      /// dependency property.
      /// </summary>
      public static readonly DependencyProperty CellHorizontalContentAlignmentProperty = DependencyProperty.Register("CellHorizontalContentAlignment", typeof(HorizontalAlignment), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets whether the cells of a column can ever be edited at all.
      /// </summary>
      public bool CellIsEditable
      {
         get { return (bool)GetValue(CellIsEditableProperty); }
         set { SetValue(CellIsEditableProperty, value); }
      }
      /// <summary>
      /// DependencyProperty for CellIsEditable property.
      /// </summary>
      public static readonly DependencyProperty CellIsEditableProperty = DependencyProperty.Register("CellIsEditable", typeof(bool), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets whether cells in the column can be selected.
      /// </summary>
      public bool CellIsSelectable
      {
         get { return (bool)GetValue(CellIsSelectableProperty); }
         set { SetValue(CellIsSelectableProperty, value); }
      }
      /// <summary>
      /// DependencyProperty for the CellIsSelectable property.
      /// </summary>
      public static readonly DependencyProperty CellIsSelectableProperty = DependencyProperty.Register("CellIsSelectable", typeof(bool), typeof(ColumnDefinition),
         new UIPropertyMetadata(true));

      /// <summary>
      /// Gets or sets the Padding (the distance between the the cell borders and its internal
      /// content) to apply to the cells of a column.
      /// This is a dependency property.
      /// </summary>
      public Thickness CellPadding
      {
         get { return (Thickness)GetValue(CellPaddingProperty); }
         set { SetCurrentValue(CellPaddingProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="CellPadding" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty CellPaddingProperty = DependencyProperty.Register("CellPadding", typeof(Thickness), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets the style to use for the cells of the column.
      /// </summary>
      public Style CellStyle
      {
         get { return (Style)GetValue(CellStyleProperty); }
         set { SetValue(CellStyleProperty, value); }
      }
      /// <summary>
      /// DependencyProperty for <see cref="CellStyle" /> property.
      /// </summary>
      public static readonly DependencyProperty CellStyleProperty = DependencyProperty.Register("CellStyle", typeof(Style), typeof(ColumnDefinition),
         new UIPropertyMetadata((PropertyChangedCallback)null));

      /// <summary>
      /// Gets or sets the vertical alignment of the content in the cells. This is a
      /// dependency property.
      /// </summary>
      public VerticalAlignment CellVerticalContentAlignment
      {
         get { return (VerticalAlignment)GetValue(CellVerticalContentAlignmentProperty); }
         set { SetValue(CellVerticalContentAlignmentProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="CellVerticalContentAlignment" /> property. This
      /// is a dependency property.
      /// </summary>
      public static readonly DependencyProperty CellVerticalContentAlignmentProperty = DependencyProperty.Register("CellVerticalContentAlignment", typeof(VerticalAlignment), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets whether the grid should sort data rows by a specific value.
      /// ColumnSort.Unsortable indicates that a specific column cannot be
      /// sorted in any direction.
      /// </summary>
      public ColumnSort ColumnSort
      {
         get { return (ColumnSort)GetValue(ColumnSortProperty); }
         set { SetValue(ColumnSortProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="ColumnSort" /> property. This is a dependency property.
      /// </summary>
      public static readonly DependencyProperty ColumnSortProperty = DependencyProperty.Register("ColumnSort", typeof(ColumnSort), typeof(ColumnDefinition),
         new UIPropertyMetadata(DevComponents.WPF.Controls.ColumnSort.None, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
         {
            // Any sort direction resets the level to exactly 1, replacing a higher level the
            // column already had. None and Unsortable both give 0, and the SortPriorityLevel
            // coercion enforces the same rule from the other side.
            ColumnSort cs = (ColumnSort)e.NewValue;
            if (ColumnSort.None == cs || ColumnSort.Unsortable == cs)
            {
               ((ColumnDefinition)d).SortPriorityLevel = 0; // Clear its sort priority level position
            }
            else
            {
               // Ensures it has a place in the column position sort queue.
               ((ColumnDefinition)d).SortPriorityLevel = 1;
            }
         }));

      /// <summary>
      /// Gets or sets the type of built-in editors along with related settings.
      /// </summary>
      public EditorSettings EditorSettings
      {
         get { return (EditorSettings)GetValue(EditorSettingsProperty); }
         set { SetCurrentValue(EditorSettingsProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="EditorSettings" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty EditorSettingsProperty = DependencyProperty.Register("EditorSettings", typeof(EditorSettings), typeof(ColumnDefinition),
         new UIPropertyMetadata(null, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
          {
             ((ColumnDefinition)d).HandleEditorSettingsChanged((EditorSettings)e.OldValue, (EditorSettings)e.NewValue);
          }));

      /// <summary>
      /// Gets or sets the brush that is used to draw grid lines when GridLineVisibility is used to
      /// show them.
      /// </summary>
      public Brush GridLineBrush
      {
         get { return (Brush)GetValue(GridLineBrushProperty); }
         set { SetValue(GridLineBrushProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="GridLineBrush" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty GridLineBrushProperty = DependencyProperty.Register("GridLineBrush", typeof(Brush), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets the width in pixels of the grid lines to draw for a given column.
      /// </summary>
      public double GridLineWidth
      {
         get { return (double)GetValue(GridLineWidthProperty); }
         set { SetValue(GridLineWidthProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="GridLineWidth" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty GridLineWidthProperty = DependencyProperty.Register("GridLineWidth", typeof(double), typeof(ColumnDefinition), new PropertyMetadata(1.0));

      /// <summary>
      /// Gets or sets the visibility of the grid lines of the column. For internal use only.
      /// </summary>
      internal Visibility GridLineVisibility
      {
         get { return (Visibility)GetValue(GridLineVisibilityProperty); }
         set { SetCurrentValue(GridLineVisibilityProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="GridLineVisibility" /> property.
      /// </summary>
      internal static readonly DependencyProperty GridLineVisibilityProperty = DependencyProperty.Register("GridLineVisibility", typeof(Visibility), typeof(ColumnDefinition),
         new UIPropertyMetadata(Visibility.Collapsed));

      /// <summary>
      /// Gets or sets the content for a column header. This is a dependency property.
      /// </summary>
      public object Header
      {
         get { return GetValue(HeaderProperty); }
         set { SetValue(HeaderProperty, value); } 
      }
      /// <summary>
      /// Backing store for the <see cref="Header" /> property. This is a dependency property.
      /// </summary>
      public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets an optional template to apply for a column's header. This is a dependency
      /// property.
      /// </summary>
      public DataTemplate HeaderTemplate
      {
         get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
         set { SetValue(HeaderTemplateProperty, value); } 
      }
      /// <summary>
      /// Backing store for the <see cref="HeaderTemplate" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets a brush that describes the background of a column header. This is a
      /// dependency property.
      /// </summary>
      /// <value>
      /// The brush that specifies the background of a header cell.
      /// </value>
      public Brush HeaderBackground
      {
         get { return (Brush)GetValue(HeaderBackgroundProperty); }
         set { SetValue(HeaderBackgroundProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="HeaderBackground" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty HeaderBackgroundProperty =
         DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(ColumnDefinition),
         new UIPropertyMetadata((PropertyChangedCallback)null));

      /// <summary>
      /// Gets or sets the border thickness of a column header. This is a dependency property.
      /// </summary>
      public Thickness HeaderBorderThickness
      {
         get { return (Thickness)GetValue(HeaderBorderThicknessProperty); }
         set { SetCurrentValue(HeaderBorderThicknessProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="HeaderBorderThickness" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty HeaderBorderThicknessProperty = DependencyProperty.Register("HeaderBorderThickness", typeof(Thickness), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets what automatic behavior, if any, occurs when a user clicks the column header.
      /// </summary>
      public ColumnHeaderClickBehavior HeaderClickBehavior
      {
         get { return (ColumnHeaderClickBehavior)GetValue(HeaderClickBehaviorProperty); }
         set { SetCurrentValue(HeaderClickBehaviorProperty, value); }
      }
      /// <summary>
      /// DependencyProperty for the HeaderClickBehavior property.
      /// </summary>
      public static readonly DependencyProperty HeaderClickBehaviorProperty =
         DependencyProperty.Register("HeaderClickBehavior", typeof(ColumnHeaderClickBehavior), typeof(ColumnDefinition),
         new UIPropertyMetadata(ColumnHeaderClickBehavior.Nothing));

      /// <summary>
      /// Gets or sets the ClickMode (whether to fire on the press event versus the
      /// release event) for header clicking in the given column definition.
      /// </summary>
      public ClickMode HeaderClickMode
      {
         get { return (ClickMode)GetValue(HeaderClickModeProperty); }
         set { SetValue(HeaderClickModeProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="HeaderClickMode" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty HeaderClickModeProperty = DependencyProperty.Register("HeaderClickMode", typeof(ClickMode), typeof(ColumnDefinition),
         new UIPropertyMetadata(ClickMode.Release));

      /// <summary>
      /// Gets or sets the horizontal alignment of the control's content. This is
      /// a dependency property.
      /// </summary>
      public HorizontalAlignment HorizontalContentAlignment
      {
         get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
         set { SetCurrentValue(HorizontalContentAlignmentProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="HorizontalContentAlignment" /> property. This
      /// is a dependency property.
      /// </summary>
      public static readonly DependencyProperty HorizontalContentAlignmentProperty = Control.HorizontalContentAlignmentProperty.AddOwner(typeof(ColumnDefinition));

      /// <summary>
      /// Gets whether any row items of the current column are within the
      /// current selection range.
      /// </summary>
      public bool IsCellSelectedWithin
      {
         get { return (bool)GetValue(IsCellSelectedWithinProperty); }
         private set { SetCurrentValue(IsCellSelectedWithinProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="IsCellSelectedWithin" /> property.
      /// This is a dependency property.
      /// </summary>
      internal static readonly DependencyProperty IsCellSelectedWithinProperty =
         DependencyProperty.Register("IsCellSelectedWithin", typeof(bool), typeof(ColumnDefinition),
         new UIPropertyMetadata(false));

      /// <summary>
      /// Gets or sets whether the column is locked.
      /// </summary>
      public bool IsLocked
      {
         get { return (bool)GetValue(IsLockedProperty); }
         set { SetValue(IsLockedProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="IsLocked" /> property.
      /// This is a dependency property.
      /// </summary>
      public static readonly DependencyProperty IsLockedProperty =
         DependencyProperty.Register("IsLocked", typeof(bool), typeof(ColumnDefinition),
         new UIPropertyMetadata(false));

      /// <summary>
      /// Gets or sets whether the column is selected.
      /// </summary>
      public bool IsSelected
      {
         // Whatever value is requested, the coercion below yields false while IsSelectable is
         // false.
         get { return (bool)GetValue(IsSelectedProperty); }
         set { SetCurrentValue(IsSelectedProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="IsSelected" /> property. This is a dependency property.
      /// </summary>
      public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ColumnDefinition),
         new FrameworkPropertyMetadata(false, null, // No PropertyChangedCallback
            new CoerceValueCallback(
               delegate(DependencyObject d, object basevalue)
               { return ((bool)basevalue && !((ColumnDefinition)d).IsSelectable) ? false : basevalue; }
               )));

      /// <summary>
      /// Gets whether the column is selectable, which determines whether it can ever
      /// be set programmatically or by the end-user to be selected.
      /// </summary>
      public bool IsSelectable
      {
         get { return (bool)GetValue(IsSelectableProperty); }
         set { SetCurrentValue(IsSelectableProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="IsSelectable" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable", typeof(bool), typeof(ColumnDefinition),
         new UIPropertyMetadata(true));

      /// <summary>
      /// Gets or sets whether the column is pinned to the left or right side.
      /// </summary>
      public ColumnPin Pin
      {
         get { return (ColumnPin)GetValue(PinProperty); }
         set { SetCurrentValue(PinProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="Pin" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty PinProperty = DependencyProperty.Register("Pin", typeof(ColumnPin), typeof(ColumnDefinition),
         new UIPropertyMetadata(ColumnPin.NotPinned));

      /// <summary>
      /// Gets or sets the padding. The padding is the distance between the the cell
      /// edges and their internal content. This is a dependency property.
      /// </summary>
      public Thickness Padding
      {
         get { return (Thickness)GetValue(PaddingProperty); }
         set { SetValue(PaddingProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="Padding" /> property. This is a dependency property.
      /// </summary>
      public static readonly DependencyProperty PaddingProperty = Control.PaddingProperty.AddOwner(typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets the style to use for the containing presenter around the cell content.
      /// </summary>
      public Style PresenterStyle
      {
         get { return (Style)GetValue(PresenterStyleProperty); }
         set { SetValue(PresenterStyleProperty, value); }
      }
      /// <summary>
      /// DependencyProperty for <see cref="PresenterStyle" /> property.
      /// </summary>
      public static readonly DependencyProperty PresenterStyleProperty = DependencyProperty.Register("PresenterStyle", typeof(Style), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or set the visibility of a column header. This is a dependency property.
      /// </summary>
      public bool ShowHeader
      {
         get { return (bool)GetValue(ShowHeaderProperty); }
         set { SetValue(ShowHeaderProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="ShowHeader" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty ShowHeaderProperty = DependencyProperty.Register("ShowHeader", typeof(bool), typeof(ColumnDefinition), new PropertyMetadata(true));

      /// <summary>
      /// Gets or sets the priority level of the column in sorting the data by columns.
      /// A column that is not sorted always has a level of zero.
      /// </summary>
      public int SortPriorityLevel
      {
         get { return (int)GetValue(SortPriorityLevelProperty); }
         // Values go through the coercion of the property, so a positive level given to an
         // unsorted column is stored as 0.
         set { SetCurrentValue(SortPriorityLevelProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="SortPriorityLevel" /> property.
      /// </summary>
      public static readonly DependencyProperty SortPriorityLevelProperty = DependencyProperty.Register("SortPriorityLevel", typeof(int), typeof(ColumnDefinition),
         new FrameworkPropertyMetadata(0, new PropertyChangedCallback(
            delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
               // Dropping the level to 0 also clears the direction, unless the column is
               // Unsortable, which must keep that state. The ColumnSort callback then sets the
               // level to 0 again, which is no change, so the two callbacks do not loop.
               var colDef = (ColumnDefinition)d;
               int iValue = (int)e.NewValue;
               if (0 == iValue && ColumnSort.Unsortable != colDef.ColumnSort)
               {
                  ((ColumnDefinition)d).ColumnSort = ColumnSort.None;
               }
            }),
            new CoerceValueCallback(
               delegate(DependencyObject d, object baseValue)
               {
                  // A positive level is only kept while the column sorts in a direction. With None
                  // or Unsortable it is coerced to 0, so "not sorted means level zero" holds
                  // whichever property is set first.
                  var iValue = (int)baseValue;
                  if (0 < iValue)
                  {
                     ColumnSort cs = ((ColumnDefinition)d).ColumnSort;
                     if (ColumnSort.None == cs || ColumnSort.Unsortable == cs)
                     {
                        // It's clearly not a sortable column, so always set it to 0
                        iValue = 0;
                     }
                  }
                  return iValue;
               }
            )));

      /// <summary>
      /// Specifies the format to apply to any text fields in the Column.  For example. "{0:C}" produces
      /// a currency display format, and "{0:00.000}" produces at least 2 digits before, and exactly 3 digits
      /// after the decimal.  It is handed on to editor settings that have no StringFormat of their own.
      /// </summary>
      public string StringFormat
      {
         get { return (string)GetValue(StringFormatProperty); }
         set { SetValue(StringFormatProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="StringFormat" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register("StringFormat", typeof(string), typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets the width of a column. An absolute width is also applied as the
      /// actual width of the column.
      /// </summary>
      public GridLength Width
      {
         get { return (GridLength)GetValue(WidthProperty); }
         set { SetValue(WidthProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="Width" /> property. This is a dependency property.
      /// </summary>
      public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(GridLength), typeof(ColumnDefinition),
         new UIPropertyMetadata(GridLength.Auto, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
          {
             // Only pixel widths are pushed into ActualWidth straight away. Auto and star widths
             // get their actual width from MeasureContent and ArrangeWidth.
             var length = (GridLength)e.NewValue;
             if (length.IsAbsolute)
                ((ColumnDefinition)d).ActualWidth = length.Value;
          }));

      /// <summary>
      /// Gets or sets the vertical alignment of a column header's content. This is a dependency
      /// property.
      /// </summary>
      public HorizontalAlignment VerticalContentAlignment
      {
         get { return (HorizontalAlignment)(int)(VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
         set { SetCurrentValue(VerticalContentAlignmentProperty, (VerticalAlignment)(int)value); }
      }
      /// <summary>
      /// Backing store for the <see cref="VerticalContentAlignment" /> property. This is
      /// a dependency property.
      /// </summary>
      public static readonly DependencyProperty VerticalContentAlignmentProperty = Control.VerticalContentAlignmentProperty.AddOwner(typeof(ColumnDefinition));

      /// <summary>
      /// Gets or sets the visibility of the header and the cells within the current column.
      /// </summary>
      public Visibility Visibility
      {
         get { return (Visibility)GetValue(VisibilityProperty); }
         set { SetValue(VisibilityProperty, value); }
      }
      /// <summary>
      /// Backing store for the <see cref="Visibility" /> property. This is a dependency
      /// property.
      /// </summary>
      public static readonly DependencyProperty VisibilityProperty = UIElement.VisibilityProperty.AddOwner(typeof(ColumnDefinition),
         new UIPropertyMetadata(new PropertyChangedCallback(
            delegate(DependencyObject obj, DependencyPropertyChangedEventArgs e)
            {
               // A visibility change is reported as a width change, since a collapsed column takes
               // no horizontal space. Before the column is added to a collection, nothing is
               // raised.
               var def = (ColumnDefinition)obj;
               if (null != def.ParentCollection)
                  def.ParentCollection.RaiseColumnWidthChanged(def);
            })));

      #endregion // Dependency and Attached properties

      #region Member variables

      /// <summary>
      /// This is created lazily by SelectedCellRowItems. Use the property rather than the field so
      /// the change handler is always attached.
      /// </summary>
      private ObservableCollection<object> _SelectedCellRowItems; // Row items from selected SelectedCellRanges
      private RelayCommand _PinCommand;
      /// <summary>
      /// The width starts at zero until a pixel Width, a measure or an arrange sets it.
      /// MeasureContent only ever grows it from there.
      /// </summary>
      private double _ActualWidth = 0;
      private bool _IsPinnedInternal;
      /// <summary>
      /// Three states drive MeasureContent. Null means no one-time auto-fit has started yet. True
      /// means the fit is in progress and waiting for idle. False means the fit is done and further
      /// content measures are ignored unless AutoSizeToFitContent is set.
      /// </summary>
      bool? _AutoWidthInProgressOrPending = null;

      #endregion

      #region Methods

      /// <summary>
      /// Gets the editor settings to use for an individual column. This can be specified
      /// directly in Xaml via the EditorSettings or can be inferred based on
      /// the properties for type information and the cell content (when bound to a column).
      /// </summary>
      /// <param name="item">Optionally, specify the item being edited.  If omitted, then property type information
      /// must be assigned explicitly in some fashion, either through Binding, or the property type must be specified
      /// via the EditorSettings.</param>
      /// <returns>The editor settings corresponding to the column, if any exist.  If no settings are apparent,
      /// then the return value will be null.</returns>
      internal EditorSettings ResolveEditorSettings(object item)
      {
         // An explicit Binding, an EditorSettings and a known PropertyType together are enough, so
         // no reflection is done. Every other case falls through to resolve the property from the
         // item or the binding source.
         var settings = this.EditorSettings;

         // If we have a valid binding and an editor in place, then we have enough to set this up
         // as an editable column.
         if (null != this.Binding && null != settings && settings.PropertyType != null)
            return settings;

         // If column isn't databound or no editor has been assigned, attempt to determine the edit type from the item's property.
         PropertyInfo p = null;
         // BindingMemberPath is looked up first on the item itself. Only if that finds nothing is
         // the item's DataContext tried, when the item is a FrameworkElement.
         string path = this.BindingMemberPath;
         if (null != item && !string.IsNullOrWhiteSpace(path))
         {
            p = item.GetProperty(path);
            if (null == p)
            {
               var e = item as FrameworkElement;
               if (null != e && null != e.DataContext)
                  p = e.DataContext.GetProperty(path);
            }
         }

         // If we didn't find the property on the item, then see if we can look it up on the binding itself.
         if (null == p && null != Binding && null != Binding.Source && null != Binding.Path)
         {
            // This is only reached when neither the item nor its DataContext gave a property, and
            // the binding names both a Source and a Path.
            p = Binding.Source.GetProperty(Binding.Path.Path);
         }

         // If we don't have a binding in place but rather specified the data item property explicitly,
         // instantiate a binding based on the BindingMemberPath we've been given.
         if (null == Binding && !string.IsNullOrWhiteSpace(path))
         {
            // When no property was found, editability depends only on CellIsEditable. When one was
            // found, it also needs a setter, so a read-only property gives a OneWay binding even
            // on an editable column.
            bool editable = (null != p ? p.CanWrite && this.CellIsEditable : this.CellIsEditable);
            // The Binding is created once, on the first resolve with a member path. After that the
            // early return or the non-null Binding check skips this step. Assigning Binding here
            // does not clear BindingMemberPath, because only the reverse direction is wired.
            // GetBindingPath keeps returning the member path.
            this.Binding = new Binding(path)
            {
               Mode = editable ? BindingMode.TwoWay : BindingMode.OneWay,
               ValidatesOnExceptions = true,
               ValidatesOnDataErrors = true,
               NotifyOnValidationError = true
            };
         }

         // Create our own EditorSettings from the property if none were given.
         if (null != p)
         {
            // Settings built from the property are stored back into EditorSettings. That runs
            // HandleEditorSettingsChanged, which copies StringFormat and adds validation rules to
            // the current Binding before this method adds them again below.
            if (null == settings)
            {
               EditorSettings = settings = SettingsResolver.GetSettings(p);
            }
            // An explicit EditorSettings without a PropertyType takes the type of the resolved
            // property. A type given in XAML is never overwritten.
            if (null == settings.PropertyType)
            {
               settings.PropertyType = p.PropertyType;
            }
         }

         // Make sure to add any validation rules to the binding that we might
         // have collected via xaml.
         if (null != settings && null != Binding)
         {
            // This replaces the binding's rules with those of the settings each time, so repeated
            // resolves do not pile up duplicate rules.
            AddValidationRulesToBinding(Binding, settings.ValidationRules);
         }

         // The result is null when no settings were set and no property could be resolved, for
         // example when there is no item and the binding has no Source.
         return settings; // May be null at this time.
      }

      /// <summary>
      /// Gets the BindingMemberPath or Path property of the ColumnDefinition's Binding if
      /// specified.
      /// </summary>
      /// <returns></returns>
      internal string GetBindingPath()
      {
         // BindingMemberPath wins over Binding.Path even when both are set. Only null falls
         // through, so an empty or whitespace path is returned as it is.
         if (null != this.BindingMemberPath)
            return this.BindingMemberPath;
         Binding bnd = this.Binding;
         if (null != bnd && null != bnd.Path)
            return bnd.Path.Path;

         return null;
      }

      /// <summary>
      /// Sets the actual width of this column.  This method does not force a layout refresh.
      /// </summary>
      /// <param name="width"></param>
      internal void ArrangeWidth(double width)
      {
         // The width is marked as fixed before Width is rewritten. An Auto width becomes a pixel
         // width equal to the arranged width. A star width is rescaled by the ratio of new to old
         // actual width, so its share grows in proportion. For example, 2* with ActualWidth 100
         // arranged to 150 becomes 3*. Because that ratio uses the old ActualWidth, this must run
         // before ActualWidth is updated below.
         this.IsSizeFixed = true;

         // Assign collection value indexed to this column instance
         if (Width.IsAuto)
            this.Width = new GridLength(width, GridUnitType.Pixel);
         else if (Width.IsStar && ActualWidth > 0)
            this.Width = new GridLength(Width.Value * width / ActualWidth, GridUnitType.Star);

         // This is assigned last so the star rescale above sees the previous width. For a pixel
         // width, the Width callback has already set ActualWidth to the same value, so this
         // assignment then raises nothing.
         this.ActualWidth = width;
      }

      /// <summary>
      /// Updates the column width based on an auto-size column width update.
      /// </summary>
      /// <param name="width">The calculated width needed to accommodate the cell content.</param>
      internal void MeasureContent(double width)
      {
         // Do not readjust column if column not in auto-size mode and a one-time adjustment is already done
         if (!AutoSizeToFitContent)
            if (false == _AutoWidthInProgressOrPending)
               return;

         // Snuggly fit content.
         ActualWidth = System.Math.Max(ActualWidth, width + this.AutoSizePadding);

         // Only the first measurement of a column that is not auto-sizing gets here with a null
         // flag. The flag is set to true at once, so later measurements before idle keep widening
         // the column. Once the dispatcher reaches ApplicationIdle the flag becomes false, and the
         // early return above then ignores further measurements. The net effect is one auto-fit
         // pass per column whose width is Auto but which does not set AutoSizeToFitContent.
         if (!this.AutoSizeToFitContent && null == _AutoWidthInProgressOrPending)
         {
            _AutoWidthInProgressOrPending = true;
            // ApplicationIdle runs after pending layout and input work. Every measurement made
            // during the current layout pass therefore still counts toward the single adjustment.
            this.Dispatcher.BeginInvoke(
               new Action(delegate
               {
                  // It was a one-time adjustment of a column that does not always auto size.
                  _AutoWidthInProgressOrPending = false;
               }),
               System.Windows.Threading.DispatcherPriority.ApplicationIdle, null);
         }
      }
      #endregion // Methods

      #region Event Handlers And Overrides

      void DoTogglePinning(Object obj)
      {
         // Parsing is case-sensitive and also accepts a numeric string. A null parameter fails at
         // ToString.
         this.Pin = (ColumnPin)Enum.Parse(typeof(ColumnPin), obj.ToString());
      }

      bool CanDoTogglePinning(Object obj)
      {
         // The command is disabled for the pin the column already has, so the target state is
         // never re-applied.
         return (this.Pin != (ColumnPin)Enum.Parse(typeof(ColumnPin), obj.ToString()));
      }

      void CellRowItemsCollection_Changed(object sender, NotifyCollectionChangedEventArgs e)
      {
         // IsCellSelectedWithin has a private setter and changes only here. It tracks whether the
         // selected row items collection is empty on every add, remove or reset.
         IsCellSelectedWithin = SelectedCellRowItems.Count > 0;
      }

      void HandleEditorSettingsChanged(EditorSettings oldval, EditorSettings newval)
      {
         // Clearing the settings leaves the binding's current validation rules in place.
         if (null == newval)
            return;

         // Ensure we have a StringFormat set on each new value.
         if (null != this.StringFormat && null == newval.StringFormat)
            newval.StringFormat = this.StringFormat;

         // The column's StringFormat only fills a gap; an editor's own StringFormat is kept. Rules
         // are added to the current Binding. When the Binding is still null, they are applied
         // later by ResolveEditorSettings.
         AddValidationRulesToBinding(this.Binding, newval.ValidationRules);
      }

      #region Static Methods
      /// <summary>
      /// The binding's own rules are dropped before the given ones are added. Rules from an earlier
      /// EditorSettings therefore do not survive a change of settings. A null binding is a no-op.
      /// </summary>
      static void AddValidationRulesToBinding(Binding binding, IEnumerable<ValidationRule> validations)
      {
         if (null == binding)
            return;

         // Replace any validation rules the binding already has
         if (binding.ValidationRules.Count > 0)
            binding.ValidationRules.Clear();

         // Rules are added in the order the settings list them, and the binding checks them in
         // that order.
         foreach (var vld in validations)
            binding.ValidationRules.Add(vld);
      }
      #endregion // Static methods

      #endregion // Event Handlers
   }
}
