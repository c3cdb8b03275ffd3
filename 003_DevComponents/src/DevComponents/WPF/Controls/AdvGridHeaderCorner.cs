using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents the thumb at the intersection of the column headers and row
    /// headers. 
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class AdvGridHeaderCorner : ToggleButton
    {
        #region Static Constructor
        /// <summary>
        /// Initializes static settings for the <see cref="AdvGridHeaderCorner"/>.
        /// </summary>
        static AdvGridHeaderCorner()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvGridHeaderCorner), new FrameworkPropertyMetadata(typeof(AdvGridHeaderCorner)));
        }
     
        #endregion

        #region Private Members
        private AdvGrid _grid;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AdvGridHeaderCorner"/> class.
        /// </summary>
        public AdvGridHeaderCorner()
        {
            // Listens for Thumb drags bubbling up from the template, because a ToggleButton raises
            // no drag events itself.
            AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Resize));
        }
        #endregion

        #region Internal Implementation

        /// <summary>
        /// Mouse event handler wrapped around on corner to enable width change.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void Resize(object o, DragDeltaEventArgs e)
        {
            if (e.HorizontalChange != 0)
            {
                // Width never drops below MinWidth: with ActualWidth 40, a change of -30 and
                // MinWidth 20, Width becomes 20.
                this.Width = Math.Max(MinWidth, ActualWidth + e.HorizontalChange);
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // _grid stays null until a template is applied, and OnChecked then does nothing.
            base.OnApplyTemplate();

            // Get grid parent.
            _grid = this.GetVisualParent<AdvGrid>(null, true);
        }
       
        /// <summary>
        /// Called before the Checked event occurs.
        /// </summary>
        /// <param name="e">
        /// Event data for the event.
        /// </param>
        protected override void OnChecked(System.Windows.RoutedEventArgs e)
        {
            base.OnChecked(e);
            // In these cases the corner stays checked but AllSelected stays false, so unchecking
            // clears nothing.
            if (e.Handled || _grid == null || _grid.ColumnDefinitions == null)
                return;

            // Subscribing only after SelectAll keeps any change event SelectAll raises from
            // unchecking the corner at once.
            _grid.SelectAll();
            AllSelected = true;
            _grid.SelectionChanged += new System.Windows.RoutedEventHandler(_SelectionChanged);
        }

        /// <summary>
        /// Called before the Unchecked event occurs.
        /// </summary>
        /// <param name="e">
        /// The data for the event.
        /// </param>
        protected override void OnUnchecked(System.Windows.RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            // Columns are cleared only while the selection is the one this corner made.
            if (AllSelected)
            {

                foreach (ColumnDefinition column in _grid.ColumnDefinitions)
                {
                    if (column.IsSelectable == true)
                    {
                        column.IsSelected = false;
                    }
                }
                AllSelected = false;
                // A new delegate over the same target and method compares equal, so this removes
                // the earlier subscription.
                _grid.SelectionChanged -= new System.Windows.RoutedEventHandler(_SelectionChanged);
            }
        }

        void _SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // AllSelected is cleared before IsChecked, so OnUnchecked leaves the user's new
            // selection alone.
            _grid.SelectionChanged -= new System.Windows.RoutedEventHandler(_SelectionChanged);
            AllSelected = false;
            IsChecked = false;
        }
        private bool _allSelected;
        /// <summary>
        /// Gets whether all cells are currently selected.
        /// </summary>
        public bool AllSelected
        {
            get { return _allSelected; }
            private set { _allSelected = value; }
        }
        #endregion
    }
}
