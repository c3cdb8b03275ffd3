/*
 * Shows a column set as an ItemsControl whose ItemsSource must be a ColumnDefinitionCollection,
 * creating one ColumnPresenter per column definition and pointing each one back at this presenter.
 * When the template is applied, or when the source changes after loading, Initialize links many of
 * the presenter's dependency properties to the collection's matching properties with two-way
 * bindings. The direction of each binding depends on which side already has a value. The owner is
 * either assigned through Owner or looked up among visual ancestors when the template is applied.
 * Changes to the read-only HeaderHeight raise HeaderHeightChanged for internal listeners.
 */
namespace DevComponents.WPF.Controls
{
    #region Using Directives
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    #endregion

    [DesignTimeVisible(false)]
    public class ColumnsPresenter : ItemsControl
	{
        #region Static Fields

        /// <summary>
        /// These ComponentResourceKey values pair this type with a string id, so theme dictionaries
        /// can supply resources under these keys.
        /// </summary>
        public static readonly ComponentResourceKey HeaderBackgroundKey = new ComponentResourceKey(typeof(ColumnsPresenter), "HeaderBackgroundKey");
        public static readonly ComponentResourceKey BorderBrushKey = new ComponentResourceKey(typeof(ColumnsPresenter), "BorderBrushKey");
        public static readonly ComponentResourceKey PaddingKey = new ComponentResourceKey(typeof(ColumnsPresenter), "PaddingKey");
        public static readonly ComponentResourceKey ContextMenuItemStyleKey = new ComponentResourceKey(typeof(ColumnsPresenter), "ContextMenuItemStyleKey");

        /// <summary>
        /// AddOwner reuses the collection's property identifiers, so BindProperty can pair each
        /// identifier with the same property on this presenter.
        /// </summary>
        public static readonly DependencyProperty AllowColumnReorderProperty = ColumnDefinitionCollection.AllowColumnReorderProperty.AddOwner(typeof(ColumnsPresenter));
        public static readonly DependencyProperty AllowColumnResizeProperty = ColumnDefinitionCollection.AllowColumnResizeProperty.AddOwner(typeof(ColumnsPresenter));
        public static readonly DependencyProperty GridLineBrushProperty = ColumnDefinitionCollection.GridLineBrushProperty.AddOwner(typeof(ColumnsPresenter));
        public static readonly DependencyProperty HeaderBackgroundProperty = ColumnDefinitionCollection.HeaderBackgroundProperty.AddOwner(typeof(ColumnsPresenter));
        public static readonly DependencyProperty HeaderBorderThicknessProperty = DependencyProperty.Register("HeaderBorderThickness", typeof(Thickness), typeof(ColumnsPresenter));
        public static readonly DependencyProperty HeaderClickBehaviorProperty = ColumnDefinitionCollection.HeaderClickBehaviorProperty;
        public static readonly DependencyProperty HeaderClickModeProperty = ColumnDefinitionCollection.HeaderClickModeProperty.AddOwner(typeof(ColumnsPresenter));
        /// <summary>
        /// HeaderHeight can only be set through this key, which stays inside the assembly through
        /// the internal setter. Its callback forwards each change of the effective value to
        /// HeaderHeightChanged.
        /// </summary>
        public static readonly DependencyPropertyKey HeaderHeightPropertyKey = DependencyProperty.RegisterReadOnly("HeaderHeight", typeof(double), typeof(ColumnsPresenter), new PropertyMetadata((d, e) => ((ColumnsPresenter)d).OnHeaderHeightChanged()));
        public static readonly DependencyProperty HeaderHeightProperty = HeaderHeightPropertyKey.DependencyProperty;
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(ColumnsPresenter), new UIPropertyMetadata(null));
        public static readonly DependencyProperty LabelTemplateProperty = DependencyProperty.Register("LabelTemplate", typeof(DataTemplate), typeof(ColumnsPresenter), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ShowGridLinesProperty = ColumnDefinitionCollection.ShowGridLinesProperty.AddOwner(typeof(ColumnsPresenter));
        public static readonly DependencyProperty ShowHeaderProperty = ColumnDefinitionCollection.ShowHeaderProperty.AddOwner(typeof(ColumnsPresenter));
        #endregion

        #region Instance Fields

        /// <summary>
        /// Holds whatever was assigned through Owner. If it is still null when the template is
        /// applied, it is filled from a visual ancestor.
        /// </summary>
        private IColumnsOwner _owner;
        #endregion

        #region Constructors

        static ColumnsPresenter()
        {
            // Makes the default style come from the theme entry keyed by ColumnsPresenter instead
            // of the ItemsControl style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ColumnsPresenter), new FrameworkPropertyMetadata(typeof(ColumnsPresenter)));
        }
        #endregion

        #region Properties

        #region Internal Properties

        /// <summary>
        /// Raised from OnHeaderHeightChanged, which runs only when HeaderHeight's effective value
        /// changes, with an empty EventArgs.
        /// </summary>
        internal event EventHandler HeaderHeightChanged;

        /// <summary>
        /// Returns null while ItemsSource is null. Any other non-collection source is rejected in
        /// OnItemsSourceChanged.
        /// </summary>
        public ColumnDefinitionCollection ColumnDefinitions
        {
            get { return ItemsSource as ColumnDefinitionCollection; }
        }

        /// <summary>
        /// Enumerates lazily in item order and yields only items whose container is currently a
        /// ColumnPresenter. Items without a generated container are skipped, so the count can be
        /// lower than Items.Count.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ColumnPresenter> ColumnPresenters
        {
            get
            {
                foreach (object item in Items)
                {
                    ColumnPresenter cp = ItemContainerGenerator.ContainerFromItem(item) as ColumnPresenter;
                    if (cp != null)
                        yield return cp;
                }
            }
        }



        /// <summary>
        /// Returns null when no owner has been set or found yet.
        /// </summary>
        internal ScrollViewer OwnerScrollViewer
        {
            get
            {
                if (Owner == null)
                    return null;
                return Owner.ScrollViewer;
            }
        }

        internal IColumnsOwner Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Reads the rendered height of the template part named "Label". It returns 0 when the
        /// template is not applied, the part is missing, or the part is not a FrameworkElement.
        /// </summary>
        internal double LabelHeight
        {
            get
            {
                FrameworkElement e = GetTemplateChild("Label") as FrameworkElement;
                if (e != null)
                    return e.ActualHeight;
                return 0;
            }
        }

        #endregion

        #region Public Properties

        public bool AllowColumnReorder
        {
            get { return (bool)GetValue(AllowColumnReorderProperty); }
            set { SetValue(AllowColumnReorderProperty, value); }
        }

        public bool AllowColumnResize
        {
            get { return (bool)GetValue(AllowColumnResizeProperty); }
            // SetCurrentValue changes the value without replacing a binding that Initialize may
            // have placed on this property.
            set { SetCurrentValue(AllowColumnResizeProperty, value); }
        }

        public Brush GridLineBrush
        {
            get { return (Brush)GetValue(GridLineBrushProperty); }
            set { SetCurrentValue(GridLineBrushProperty, value); }
        }

        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        public Thickness HeaderBorderThickness
        {
            get { return (Thickness)GetValue(HeaderBorderThicknessProperty); }
            set { SetCurrentValue(HeaderBorderThicknessProperty, value); }
        }

        public ColumnHeaderClickBehavior HeaderClickBehavior
        {
            get { return (ColumnHeaderClickBehavior)GetValue(HeaderClickBehaviorProperty); }
            set { SetCurrentValue(HeaderClickBehaviorProperty, value); }
        }

        public ClickMode HeaderClickMode
        {
            get { return (ClickMode)GetValue(HeaderClickModeProperty); }
            set { SetCurrentValue(HeaderClickModeProperty, value); }
        }

        public double HeaderHeight
        {
            get { return (double)GetValue(HeaderHeightProperty); }
            // The setter goes through HeaderHeightPropertyKey because the public property is
            // read-only.
            internal set { SetValue(HeaderHeightPropertyKey, value); }
        }

        public object Label
        {
            get { return GetValue(LabelProperty); }
            set { SetCurrentValue(LabelProperty, value); }
        }

        public DataTemplate LabelTemplate
        {
            get { return (DataTemplate)GetValue(LabelTemplateProperty); }
            set { SetCurrentValue(LabelTemplateProperty, value); }
        }

        public bool ShowGridLines
        {
            get { return (bool)GetValue(ShowGridLinesProperty); }
            set { SetValue(ShowGridLinesProperty, value); }
        }

        public bool ShowHeader
        {
            get { return (bool)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }
        #endregion
        #endregion

        #region Base Class Overrides
        /// <summary>
        /// Calling the base method first lets the template parts exist before the owner lookup and
        /// initialization run.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // Only fills the owner when none was assigned. The search uses GetVisualParent for an
            // AdvTabularControl and stores the result as IColumnsOwner.
            if (_owner == null)
                _owner = this.GetVisualParent<AdvTabularControl>(null, true);

            // Runs on every template application, so the bindings are rebuilt each time the
            // template is reapplied.
            if (ColumnDefinitions != null)
                Initialize(ColumnDefinitions);
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            // A null source is allowed and simply clears the items. A non-null source of any other
            // type throws before the base class sees it.
            var cdc = newValue as ColumnDefinitionCollection;
            if (newValue != null && cdc == null)
                throw new InvalidOperationException("ItemsSource for ColumnsPresenter must be an instance of ColumnDefinitionCollection");

            // Before loading, OnApplyTemplate performs the initialization. After loading, a new
            // collection must be bound here, and the items panel is told to swap from the old
            // collection to the new one. The old value may be null.
            if (IsLoaded && cdc != null)
            {
                Initialize(cdc);
                ColumnsPresenterPanel panel = this.GetItemsHost() as ColumnsPresenterPanel;
                if (panel != null)
                    panel.ReplaceColumnDefinitions(oldValue as ColumnDefinitionCollection, cdc);
            }
            
            // The base call comes after the panel swap, so the panel already knows the new
            // collection when the base class resets the items.
            base.OnItemsSourceChanged(oldValue, newValue);
        }
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every item gets a fresh ColumnPresenter as its container.
            return new ColumnPresenter();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ColumnPresenter c = (ColumnPresenter)element;
            // Gives each column container a reference back to this presenter after the base
            // preparation has applied the item and container style.
            c.ParentColumns = this;
        }
        #endregion

        #region Event Handlers

        private void OnHeaderHeightChanged()
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = HeaderHeightChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The presenter's Style and ItemContainerStyle are bound as well, so the collection can
        /// restyle both the presenter and every column container.
        /// </summary>
        private void Initialize(ColumnDefinitionCollection c)
        {
            BindProperty(c, ColumnDefinitionCollection.ColumnsPresenterStyleProperty, StyleProperty);
            BindProperty(c, ColumnDefinitionCollection.ColumnStyleProperty, ItemContainerStyleProperty);

            BindProperty(c, ColumnDefinitionCollection.ShowGridLinesProperty, ShowGridLinesProperty);
            BindProperty(c, ColumnDefinitionCollection.GridLineBrushProperty, GridLineBrushProperty);

            BindProperty(c, ColumnDefinitionCollection.ShowHeaderProperty, ShowHeaderProperty);

            BindProperty(c, ColumnDefinitionCollection.HeaderBackgroundProperty, HeaderBackgroundProperty);
            BindProperty(c, ColumnDefinitionCollection.BorderBrushProperty, BorderBrushProperty);
            BindProperty(c, ColumnDefinitionCollection.BorderThicknessProperty, BorderThicknessProperty);
            BindProperty(c, ColumnDefinitionCollection.PaddingProperty, PaddingProperty);
            BindProperty(c, ColumnDefinitionCollection.MarginProperty, MarginProperty);
            BindProperty(c, ColumnDefinitionCollection.HorizontalContentAlignmentProperty, HorizontalContentAlignmentProperty);
            BindProperty(c, ColumnDefinitionCollection.AllowColumnReorderProperty, AllowColumnReorderProperty);
            BindProperty(c, ColumnDefinitionCollection.AllowColumnResizeProperty, AllowColumnResizeProperty);
            BindProperty(c, ColumnDefinitionCollection.HorizontalAlignmentProperty, HorizontalAlignmentProperty);
            BindProperty(c, ColumnDefinitionCollection.HeaderClickBehaviorProperty, HeaderClickBehaviorProperty);
            BindProperty(c, ColumnDefinitionCollection.HeaderClickModeProperty, HeaderClickModeProperty);
            
            // When no grid line brush came from the collection or elsewhere, it follows this
            // presenter's BorderBrush one way. A brush set later on the collection is not picked
            // up until Initialize runs again.
            if (GridLineBrushProperty.IsUnsetValue(this, true))
                this.Bind(GridLineBrushProperty, this, "BorderBrush", BindingMode.OneWay);
        }

        // Establishes a bi-directional binding between source and target property
        private void BindProperty(ColumnDefinitionCollection source, DependencyProperty sourceProperty, DependencyProperty targetProperty)
        {
            // Removing a binding left from an earlier collection keeps a replaced ItemsSource from
            // still driving this property.
            if (BindingOperations.IsDataBound(this, targetProperty))
                ClearValue(targetProperty);
            // If the collection has its own value, this presenter's property is bound to it.
            // Otherwise the collection's property is bound to this presenter, so a style or
            // default on the presenter flows back. For example, ShowHeader set to true on the
            // collection makes the presenter show the header, while an unset ShowHeader on the
            // collection takes the presenter's value.
            if (!sourceProperty.IsUnsetValue(source, true))
                this.Bind(targetProperty, source, sourceProperty, BindingMode.TwoWay);
            else
                source.Bind(sourceProperty, this, targetProperty, BindingMode.TwoWay);
        }
        #endregion
    }
}
