using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Provides a way to display and edit properties of an object using predefined editors for each property type.
    /// </summary>
    [DesignTimeVisible(false)]
    public class DataForm : ItemsControl
    {
        /// <summary>
        /// Identifies the CommitChanges dependency property.
        /// </summary>
        public static readonly DependencyProperty CommitChangesProperty;
        /// <summary>
        /// Identifies the Data dependency property.
        /// </summary>
        public static readonly DependencyProperty DataProperty;
        /// <summary>
        /// Identifies the DataType dependency property.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty;
        /// <summary>
        /// Identifies the HeaderColumnWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderColumnWidthProperty;

        /// <summary>
        /// Initializes class level data.
        /// </summary>
        static DataForm()
        {
            CommitChangesProperty = DependencyProperty.Register("CommitChanges", typeof(bool), typeof(DataForm), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            // A change to Data goes to the instance handler, which currently does nothing.
            DataProperty = DependencyProperty.Register("Data", typeof(object), typeof(DataForm), new UIPropertyMetadata(null, (d, e) => ((DataForm)d)._OnDataParameterChanged(e.OldValue, e.NewValue)));
            DataTypeProperty = DependencyProperty.Register("DataType", typeof(Type), typeof(DataForm), new UIPropertyMetadata(null));
            // NaN means the header column width has not been set yet, and the first measure then
            // works it out from the headers.
            HeaderColumnWidthProperty = DependencyProperty.Register("HeaderColumnWidth", typeof(double), typeof(DataForm), new UIPropertyMetadata(double.NaN));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataForm), new FrameworkPropertyMetadata(typeof(DataForm)));
        }

        /// <summary>
        /// Gets or sets whether changes made to items get committed to the underlying data source. This is a dependency property.
        /// </summary>
        [Category("Behavior"), Browsable(true), Description("Determines whether changes are committed to the underlying data source.")]
        public bool CommitChanges
        {
            get { return (bool)GetValue(CommitChangesProperty); }
            // SetCurrentValue keeps bindings and styles on these properties in place instead of
            // replacing them with a local value.
            set { SetCurrentValue(CommitChangesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data object whos properties to bind the form to. This is a dependency property.
        /// </summary>
        [Category("Common"), Browsable(true), Description("The object who's properties are to be edited.")]
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetCurrentValue(DataProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type to automatically create based on type properties. This is a dependency property.
        /// </summary>
        [Category("Common"), Browsable(true), Description("The Type of the data to edit.")]
        public Type DataType
        {
            get { return (Type)GetValue(DataTypeProperty); }
            set { SetCurrentValue(DataTypeProperty, value); }
        }

        /// <summary>
        /// Gets the width of the left column represeting the field names. This is a dependency property.
        /// </summary>
        [Category("Behavior"), Browsable(true), Description("The width of the left column.")]
        public double HeaderColumnWidth
        {
            get { return (double)GetValue(HeaderColumnWidthProperty); }
            set { SetCurrentValue(HeaderColumnWidthProperty, value); }
        }

        /// <summary>
        /// Resets the form to the hard data object. Form usually resets automaticcaly.
        /// </summary>
        public void Reset()
        {
            foreach (var field in GetFields())
            {
                field.ClearPendingChanges();
            }
        }

        /// <summary>
        /// Gets and enumerates the data fields as a sequence.
        /// </summary>
        /// <returns>The data fields.</returns>
        public IEnumerable<DataFormField> GetFields()
        {
            foreach (var item in this.Items)
            {
                // Only items whose container has already been generated are returned, so
                // virtualized or not-yet-generated items are left out.
                var itemContainer = ItemContainerGenerator.ContainerFromItem(item) as DataFormField;
                if (itemContainer != null)
                {
                    yield return itemContainer;
                }
            }
        }

        /// <summary>
        /// Overridden. Handles visual template application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (DataType == null && this.Data != null)
            {
                // DataType is taken from Data only when it was not set, so an explicit DataType
                // always wins.
                DataType = Data.GetType();
            }

            // The Loaded handler builds the default fields. It is subscribed on every template
            // application, so applying the template again adds another subscription.
            this.Loaded += _DataForm_Loaded;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size desiredSize = base.MeasureOverride(constraint);
            // Runs after the base measure so the field containers exist and their header widths
            // can be read.
            _DetermineHeaderColumnWidth(desiredSize);
            return desiredSize;
        }

        /// <summary>
        /// Overridden. Handles key presses to direct keyboard focus when navigating via keyboard.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                // The navigation mode is passed on but MoveFocus ignores it; arrow keys always
                // step one field and stop at the ends.
                e.Handled = MoveFocus(NavigationDirection.Down, KeyboardNavigation.GetDirectionalNavigation(this));
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                e.Handled = MoveFocus(NavigationDirection.Up, KeyboardNavigation.GetDirectionalNavigation(this));
            }
            else if (e.Key == Key.Tab)
            {
                if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    e.Handled = MoveFocus(NavigationDirection.Down, KeyboardNavigation.GetTabNavigation(this));
                }
                else if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    e.Handled = MoveFocus(NavigationDirection.Up, KeyboardNavigation.GetTabNavigation(this));
                }
            }
        }

        internal bool MoveFocus(NavigationDirection direction, KeyboardNavigationMode navMode)
        {
            var focused = Keyboard.FocusedElement as UIElement;
            if (focused == null)
            {
                return false;
            }

            // Works out which field contains the focused element. Focus outside any field leaves
            // the key unhandled.
            var fieldContainer = ContainerFromElement(this, focused);
            if (fieldContainer == null)
            {
                return false;
            }

            int ix = ItemContainerGenerator.IndexFromContainer(fieldContainer);

            if (direction == NavigationDirection.Down)
            {
                ix++;
            }
            else if (direction == NavigationDirection.Up)
            {
                ix--;
            }

            // The key counts as handled whenever the target index is in range, even if its
            // container has not been generated.
            if (ix >= 0 && ix < this.Items.Count)
            {
                var nextContainer = this.ItemContainerGenerator.ContainerFromIndex(ix) as DataFormField;
                if (nextContainer != null)
                {
                    nextContainer.BeginEdit(null);
                }

                return true;
            }

            return false;
        }

        private void _DetermineHeaderColumnWidth(Size desiredSize)
        {
            // The width is only computed while it is still NaN; once it is set, later measures
            // keep it even if headers change.
            if (Items.Count > 0 && double.IsNaN(HeaderColumnWidth))
            {
                double maxWidth = 0.0;
                foreach (var field in GetFields())
                {
                    double width = field.GetHeaderWidth();
                    if (!double.IsNaN(width))
                    {
                        maxWidth = Math.Max(maxWidth, width);
                    }
                }

                if (maxWidth > 0)
                {
                    HeaderColumnWidth = maxWidth;
                }
                else
                {
                    // Fall back to some decent default.
                    HeaderColumnWidth = desiredSize.Width / 4.0;
                }
            }
        }

        /// <summary>
        /// Overridden. Determines whether the target object is it's own item container.
        /// </summary>
        /// <param name="item">The target object.</param>
        /// <returns>True if the object is it's own container, otherwise False.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // A DataFormField placed directly in Items serves as its own container.
            return (item is DataFormField);
        }

        /// <summary>
        /// Overridden. Gets the visual element used as the container for items.
        /// </summary>
        /// <returns>The conatiner.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataFormField();
        }

        /// <summary>
        /// Overridden. Prepares the visual element used as the conatine for items.
        /// </summary>
        /// <param name="element">The visual container being used to render the items.</param>
        /// <param name="item">The item that will be rendered by the container.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var field = (DataFormField)element;

            // Bind the commit changes property within the individual DataFormFields.
            if (DependencyExtensions.IsUnsetValue(DataFormField.CommitChangesProperty, field, true))
            {
                field.SetBinding(DataFormField.CommitChangesProperty, new Binding("CommitChanges") { Source = this, Mode = BindingMode.OneWay });
            }

            var descriptor = item as DataFormFieldDescriptor;
            if (descriptor == null)
            {
                return;
            }

            // The binding goes through this form's Data, so a new Data object re-targets every
            // field. Explicit update means edits only reach the source when the field pushes them.
            var binding = new Binding("Data." + descriptor.PropertyName)
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit
            };

            field.SetBinding(DataFormField.ContentProperty, binding);
            
            field.Header = descriptor.DisplayName;

            if (descriptor.EditorSettings == null)
            {
                var propertyType = descriptor.PropertyType;

                // A descriptor without a type gets one from the live Data object's property of
                // that name. The resolved settings are cached on the descriptor.
                if (propertyType == null && Data != null)
                {
                    // Determine if ghosted property type can be resolved.
                    var propInfo = Data.GetProperty(descriptor.PropertyName);
                    if (propInfo != null)
                    {
                        propertyType = propInfo.PropertyType;
                    }
                }

                if (propertyType != null)
                {
                    descriptor.EditorSettings = SettingsResolver.GetSettings(propertyType);
                }
            }

            if (descriptor.EditorSettings != null)
            {
                field.EditorSettings = descriptor.EditorSettings;

                // Create the editor style immediately so the layout will factor in the
                // available width required for editing content.
                field.EditorStyle = descriptor.EditorSettings.GetEditorStyle(this);
            }
        }

        private void _OnDataParameterChanged(object oldValue, object newValue)
        {
        }

        private static List<DataFormFieldDescriptor> GetDefaultFieldDescriptors(object d)
        {
            var items = new List<DataFormFieldDescriptor>();
            // Read-only properties are skipped, so the form only lists properties it can write
            // back.
            foreach (PropertyDescriptor pd in _GetProperties(d))
            {
                if (!pd.IsReadOnly)
                {
                    items.Add(new DataFormFieldDescriptor()
                    {
                        DisplayName = pd.DisplayName,
                        PropertyName = pd.Name,
                        PropertyType = pd.PropertyType,
                        EditorSettings = SettingsResolver.GetSettings(pd.PropertyType)
                    });
                }
            }
            return items;
        }

        private static PropertyDescriptorCollection _GetProperties(object d)
        {
            // A converter that supplies properties takes precedence over plain TypeDescriptor
            // properties.
            var tc = TypeDescriptor.GetConverter(d);
            if (tc != null && tc.GetPropertiesSupported())
            {
                return tc.GetProperties(null, d);
            }

            return TypeDescriptor.GetProperties(d);
        }

        /// <summary>
        /// Creates a new instance of a <see cref="DataForm"/>.
        /// </summary>
        public DataForm()
        {
        }

        private void _DataForm_Loaded(object sender, RoutedEventArgs e)
        {
            if (Data == null)
            {
                if (DataType != null)
                {
                    // Only types with a public parameterless constructor get an instance created;
                    // otherwise Data stays null and no fields are generated.
                    var ctor = DataType.GetConstructor(Type.EmptyTypes);
                    if (ctor != null)
                    {
                        Data = ctor.Invoke(null);
                    }
                }
            }

            if (Data != null)
            {
                // Default fields are only generated when there are no explicit items and no
                // non-empty ItemsSource, so fields supplied by the caller are never replaced.
                if (Items.Count == 0)
                {
                    if (ItemsSource == null || ItemsSource.HasItems() == false)
                    {
                        ItemsSource = GetDefaultFieldDescriptors(Data);
                    }
                }
            }
        }
    }
}
